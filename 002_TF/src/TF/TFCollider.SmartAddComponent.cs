using UnityEngine;

namespace TF {
[RequireComponent( typeof(TFSurfaceParameters))]
#if UNITY_EDITOR
[ExecuteInEditMode]
#endif
public partial class TFCollider : MonoBehaviour {
    void SmartAddComponent<Type2>(GameObject go) where Type2 : Component {
        if (go.GetComponent<Type2>() == null) // do not add more than one component of the same type and same gameObject
            go.AddComponent<Type2>();
    }

}
}
