/*
 * Fits a child skinned mesh to the capsule collider and tints it with sleepingColor while the
 * attached rigidbody sleeps. Awake caches the mesh's shared colour. UpdateSize scales the mesh to
 * the capsule diameter and sets two blend shapes from the height. Update picks the cached or the
 * sleeping colour each frame.
 */
using UnityEngine;

namespace TF {

[RequireComponent(typeof(CapsuleCollider))]
public class CapsuleHelper : MonoBehaviour {

	public Color sleepingColor = new Color32(128, 128, 128, 255);
	private Color originalColor = Color.black;

	// Use this for initialization
	void Awake () {
		SkinnedMeshRenderer skin = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if(skin != null) {
			originalColor = skin.sharedMaterial.color;
		}
	}
	

	public void UpdateSize() {

		CapsuleCollider cap = gameObject.GetComponent<CapsuleCollider>();

		float r0 = cap.radius;
		float r = r0 * 2;
		SkinnedMeshRenderer skin = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if(skin != null) {
			skin.transform.localScale = new Vector3(r, r, r);
			// Example: radius 0.5 and height 3 give r = 1 and weight (3 - 1) / 2 = 1.
			skin.SetBlendShapeWeight(0, ((cap.height - r) / (r * 2)));
			skin.SetBlendShapeWeight(1, ((cap.height - r ) / (r * 2)));
		}

	}

    void Update() {
        SkinnedMeshRenderer skin = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skin != null) {
            Rigidbody r = gameObject.GetComponent<Collider>().attachedRigidbody;
            if (r != null) {
                if (!r.IsSleeping()) {
                    skin.material.color = originalColor;
                } else {
                    skin.material.color = sleepingColor;
                }
            }
        }
    }


}

}
