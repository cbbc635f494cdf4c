using UnityEngine;
using TF;

// rigidbody torque
[RequireComponent(typeof(TFRigidbody))]
public class testrbody : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Runs once per rendered frame, not per fixed physics step.
		gameObject.GetComponent<TFRigidbody>().AddRelativeTorque(torque);
	}

	/// <summary>
	/// Torque applied on every Update while this component is enabled.
	/// </summary>
	public Vector3 torque;
}
