using UnityEngine;

namespace TF {
public static class QuaternionExtension {


	/// <summary>
	/// Adds h times dq to q. Quaternion is a struct, so q is taken by reference for the change to
	/// reach the caller.
	/// </summary>
	public static void MultiplyAdd(ref this Quaternion q, Quaternion dq, float h) {
		q.w += h * dq.w;
		q.x += h * dq.x;
		q.y += h * dq.y;
		q.z += h * dq.z;
	}


	/// <summary>
	/// Normalize the specified quaternion, stored as: { w, x, y, z }.
	/// </summary>
	/// <param name="a">The alpha component.</param>
	public static void Normalize(ref this Quaternion a) {
		// A zero-length quaternion becomes the identity rather than being divided by zero.
		float l = a.w*a.w + a.x*a.x + a.y*a.y + a.z*a.z;
		if (l > 0) {
			l = 1f / Mathf.Sqrt (l);
			a.w *= l;
			a.x *= l;
			a.y *= l;
			a.z *= l;
		}
		else {
			a.w = 1f;
			a.x = 0f;
			a.y = 0f;
			a.z = 0f;
		}
	}


	/// <summary>
	/// Returns the Vector3 containing the x, y, and z components of the quaternion.
	/// </summary>
	/// <value>The xyz.</value>
	public static Vector3 xyz(this Quaternion q) {
		return new Vector3(q.x, q.y, q.z);
	}


	/// <summary>
	/// Sets the x, y and z components of q.
	/// </summary>
	public static void set_xyz(ref this Quaternion q, Vector3 v) {
		q.x = v.x;
		q.y = v.y;
		q.z = v.z;
	}

	
	/// <summary>
	/// Negates the x, y and z components of q.
	/// </summary>
	public static void invert_xyz(ref this Quaternion q) {
		q.x *= -1f;
		q.y *= -1f;
		q.z *= -1f;
	}
	
	
	/// <summary>
	/// Transpose q. This is the same as inverting a quaternion.
	/// </summary>
	/// <returns>The transpose.</returns>
	/// <param name="q">The quaternion.</param>
	public static Quaternion transpose(this Quaternion q) {
		// The conjugate equals the inverse only for a unit quaternion.
		return new Quaternion(-q.x, -q.y, -q.z, q.w);
	}
}

}
