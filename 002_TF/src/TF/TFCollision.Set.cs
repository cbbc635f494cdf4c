/*
 * Binds a collision record to the pair of colliders it tests.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TF {
public partial class TFCollision {
    public List<TFCollider> referenceColliders = new List<TFCollider>();
    public TFContactGeomAndBodies cgb = new TFContactGeomAndBodies();

    public void Set(TFCollider collider0, TFCollider collider1) {
        col0 = collider0;
        col1 = collider1;
        // Clearing first lets a pooled record be reused, leaving exactly collider0 then collider1.
        referenceColliders.Clear();
        referenceColliders.Add(collider0);
        referenceColliders.Add(collider1);
    }
}
}
