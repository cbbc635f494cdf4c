using UnityEngine;

namespace TF {
public static class Vector3Extension {
	/// <summary>
	/// 1/sqrt(2); above this |n.z| is the largest part, so the y-z plane gives a non-zero a.
	/// </summary>
	public const float M_SQRT1_2 = 0.707107f;

	/// <summary>
	/// Draw a small plus at the location.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="size">Size.</param>
	/// <param name="color">Color.</param>
	public static void Draw(this Vector3 point, float size, Color color) {
		Debug.DrawLine(point - new Vector3(size, 0f, 0f), point + new Vector3(size, 0f, 0f), color);
		Debug.DrawLine(point - new Vector3(0f, size, 0f), point + new Vector3(0f, size, 0f), color);
		Debug.DrawLine(point - new Vector3(0f, 0f, size), point + new Vector3(0f, 0f, size), color);
	}




	/// <summary>
	/// Takes in a unit vector and gives two orthonormal vectors relative to that normal.
	/// Useful for computing tangent frame in contacts and joints.
	/// Implimented using H. Moeller, J.F. HUGHES "Efficiently Building a Matrix to Rotate One Vector to Another"
	/// </summary>
	/// <param name="n">N.</param>
	/// <param name="p">P.</param>
	/// <param name="q">Q.</param>
	public static void PlaneSpace(this Vector3 n, out Vector3 p, out Vector3 q) {
		p = new Vector3();
		q = new Vector3();

		if (Mathf.Abs(n.z) > M_SQRT1_2) {
			// choose p in y-z plane
			float a = n.y*n.y + n.z*n.z;
			// a is at least 0.5 for a unit n in this branch, so the root never gets near zero.
			float k = 1f / Mathf.Sqrt (a);
			p.x = 0; 
			p.y = -n.z*k;
			p.z = n.y*k;
			// set q = n x p
			q.x = a*k;
			q.y = -n.x*p.z;
			q.z = n.x*p.y;
		}
		else {
			// choose p in x-y plane
			float a = n.x*n.x + n.y*n.y;
			float k = 1f / Mathf.Sqrt (a);
			p.x = -n.y*k;
			p.y = n.x*k;
			p.z = 0; 
			// set q = n x p
			q.x = -n.z*p.y;
			q.y = n.z*p.x;
			q.z = a*k;
		}
	}

	/// <summary>
	/// Gets the derivative of the Quaternion based on this angular velocity vector and the passed in quaternion.
	/// </summary>
	/// <returns>The QF from w.</returns>
	/// <param name="w">The width.</param>
	/// <param name="q">The black component.</param>
	public static Quaternion DQfromW(this Vector3 w, Quaternion q) {
		Quaternion r = new Quaternion();
		// This is 0.5 * (0, w) * q, the time derivative of q under angular velocity w.
		r.w = 0.5f * (-w.x*q.x - w.y*q.y - w.z*q.z);
		r.x = 0.5f * ( w.x*q.w + w.y*q.z - w.z*q.y);
		r.y = 0.5f * (-w.x*q.z + w.y*q.w + w.z*q.x);
		r.z = 0.5f * ( w.x*q.y - w.y*q.x + w.z*q.w);
		return r;
	}


	public static bool IsValid(this Vector3 v) {
		// Only NaN is tested; infinities pass as valid.
		if (float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z))
			return false;
		return true;
	}


	/// <summary>
	/// Returns true if any component differs from 1 by more than epsilon.
	/// </summary>
	/// <param name="v">The scale vector.</param>
	/// <param name="epsilon">Tolerance.</param>
	public static bool HasScale(this Vector3 v, float epsilon = TFMath.Epsilon) {
		// The test is two-sided, so a scale of 0.5 or 2 counts as scaled with a small epsilon.
		if (v.x < 1f - epsilon || v.y < 1f - epsilon || v.z < 1f - epsilon)
			return true;
		if (v.x > 1f + epsilon || v.y > 1f + epsilon || v.z > 1f + epsilon)
			return true;
		return false;
	}

}

}
