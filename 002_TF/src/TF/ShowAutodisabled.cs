/*
 * Colours an object by its layer each frame: its child mesh takes disabledColor while on the
 * static layer and gets its starting colour back on the dynamic layer.
 */
using UnityEngine;

namespace TF {
[RequireComponent (typeof(TFCollider))]
public class ShowAutodisabled : MonoBehaviour {
    public Color disabledColor = new Color32(255, 255, 64, 255);
    Color originalColor = Color.black;

    // Use this for initialization
    void Awake () {
        // Read from sharedMaterial once, before Update's use of material gives this renderer its
        // own copy.
        originalColor = gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterial.color;
    }
    
    // Update is called once per frame
    void Update () {
        // Any other layer leaves the colour as it is.
        if (gameObject.layer == TFEngine.Instance.LAYER_DYNAMIC) {
            gameObject.GetComponentInChildren<MeshRenderer>().material.color = originalColor;
        } else if (gameObject.layer == TFEngine.Instance.LAYER_STATIC) {
            gameObject.GetComponentInChildren<MeshRenderer>().material.color = disabledColor;
        }
    }
}
}
