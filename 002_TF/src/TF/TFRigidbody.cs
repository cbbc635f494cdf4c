using UnityEngine;
using System;

namespace TF {
public partial class TFRigidbody : IComparable {

    /// <summary>
    /// Registering also queues the body for SetMass and forces a re-sort.
    /// </summary>
    void OnEnable() {
        TFEngine.Instance.RegisterRigidbody(this);
    }

    void OnDisable() {
        TFEngine.Instance.UnregisterRigidbody(this);
    }

}
}
