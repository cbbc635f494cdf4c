using UnityEngine;
using System;

namespace TF {
/// <summary>
/// Put this script on a game object and its child elements will reset their scale to (1,1,1). The local scale will then be used to compute a scaling
/// matrix that will be multiplied with the collision detection structures. This method should always be called once after the process of stocking objects
/// are done, and only once ever. 
/// </summary>
[AddComponentMenu("TF/Reset Scale")]
#if UNITY_EDITOR
[ExecuteInEditMode]
#endif
public partial class TFResetScale : MonoBehaviour, IComparable {
    bool disabled = false;

	void SmartAddComponent<Type2>(GameObject go) where Type2 : Component{
        if (go.GetComponent<Type2>() == null) // do not add more than one component of the same type and same gameObject
		    go.AddComponent<Type2>();
	}

    public int CompareTo(object other) {
        return CompareTo((TFResetScale)other);
    }

}
}
