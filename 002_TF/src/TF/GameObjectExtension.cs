using UnityEngine;

namespace TF {
public static class GameObjectExtension {

    public static void MakeVisibleInInspector<T>(this GameObject go, bool visible) where T : UnityEngine.Object {
        // Without a component of type T nothing changes.
        UnityEngine.Object t = go.GetComponent<T>();
        if (t != null) {
            if (visible)
                t.hideFlags &= ~HideFlags.HideInInspector;
            else
                t.hideFlags |= HideFlags.HideInInspector;
        }
    }

	/// <summary>
	/// Returns a full path name of where on in the scene GameObject go lies.
	/// </summary>
	/// <param name="go">Go.</param>
	public static string FullPath(this GameObject go) {
		Transform t = go.transform;
		string name = t.name;
		t = t.parent;
		// Ancestors are added in front, e.g. Root/Arm/Hand.
		for(; t != null; t = t.parent) {
			name = t.name + "/" + name; 
		}
		
		return name;
	}

}

}
