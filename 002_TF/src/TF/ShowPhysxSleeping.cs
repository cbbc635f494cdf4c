/*
 * Tints this object's mesh with sleepingColor while the rigidbody attached to its collider sleeps
 * in Unity's built-in physics, and restores the starting color when it is awake or when there is
 * no rigidbody.
 */
using UnityEngine;

namespace TF
{
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(Collider))]
	public class ShowPhysxSleeping : MonoBehaviour
	{
		public Color sleepingColor = new Color32(128, 128, 128, 255);
		private Color originalColor = Color.black;
		private void Awake()
		{
			// Reads sharedMaterial once, before Update starts writing through .material, so the
			// saved color is the starting one.
			originalColor = gameObject.GetComponent<MeshRenderer>().sharedMaterial.color;
		}

		private void Update()
		{
			// A collider with no rigidbody has nothing to sleep and keeps its own color.
			Rigidbody body = gameObject.GetComponent<Collider>().attachedRigidbody;
			if (body == null || !body.IsSleeping())
			{
				gameObject.GetComponent<MeshRenderer>().material.color = originalColor;
			}
			else
			{
				gameObject.GetComponent<MeshRenderer>().material.color = sleepingColor;
			}
		}
	}
}
