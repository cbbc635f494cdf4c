using UnityEngine;

namespace TF {
public static class Matrix4x4Extension {

    public static Vector3 GetColumn3(this Matrix4x4 _this, int i) {
        // The fourth row is ignored, so only the 3x3 part is read.
        return new Vector3(_this[0, i], _this[1, i], _this[2, i]);
    }

	/// <summary>
	/// Gets the column transpose, the transpose of a 3x3 matrix multiplied by a vector.
	/// </summary>
	/// <returns>The column transpose.</returns>
	/// <param name="_this">This.</param>
	/// <param name="v">The void.</param>
	public static Vector3 MultiplyVectorByTranspose(this Matrix4x4 _this, Vector3 v) {
		Vector3 r;
		// This is the transpose of the upper 3x3 part times v; for a rotation it applies the
		// inverse rotation.
		r.x = _this.m00 * v.x + _this.m10 * v.y + _this.m20 * v.z;
		r.y = _this.m01 * v.x + _this.m11 * v.y + _this.m21 * v.z;
		r.z = _this.m02 * v.x + _this.m12 * v.y + _this.m22 * v.z;
		return r;
	}


	/// <summary>
	/// PLUS
	/// adR
	/// adR =		[ 0 -z y ]
	/// 		[ z 0 -x ]
	/// 		[ -y x 0 ]
	/// </summary>
	/// <returns>The cross matrix plus.</returns>
	/// <param name="a">The alpha component.</param>
    public static Matrix4x4 SetCrossMatrixPlus(Vector3 a) {
		// Gives the matrix form of a x v, so the result times v equals Cross(a, v).
		float x = a.x;
		float y = a.y;
		float z = a.z;
		Matrix4x4 r = new Matrix4x4();
		r.m01 = -z; r.m02 =  y;
		r.m10 =  z; r.m12 = -x;
		r.m20 = -y; r.m21 =  x;
		return r;
	}


	/// <summary>
	/// MINUS
	/// adR
	/// adR =		[ 0 -z y ]
	/// 		[ z 0 -x ]
	/// 		[ -y x 0 ]
	/// </summary>
	/// <returns>The cross matrix minus.</returns>
	/// <param name="a">The alpha component.</param>
    public static Matrix4x4 SetCrossMatrixMinus(Vector3 a) {
		// Gives the negated matrix, so the result times v equals Cross(v, a).
		float x = a.x;
		float y = a.y;
		float z = a.z;
		Matrix4x4 r = new Matrix4x4();
		r.m01 =  z; r.m02 = -y;
		r.m10 = -z; r.m12 =  x;
		r.m20 =  y; r.m21 = -x;
		return r;
	}


	/// <summary>
	/// Multiply the specified m1 and m2 matricies, only in the 3x3 space.
	/// If you don't use this matrix for 2x3 matrix, then zero out the last row and column.
	/// </summary>
	/// <returns>The 3x3 matrix.</returns>
	/// <param name="m1">M1.</param>
	/// <param name="m2">M2.</param>
	public static Matrix4x4 Multiply3x3(this Matrix4x4 m1, Matrix4x4 m2) {
		Matrix4x4 r = new Matrix4x4();
		for(int i = 0; i < 3; i++) {
			for(int j = 0; j < 3; j++) {
				// GetRow gives a Vector4 that turns into a Vector3, so the fourth column never
				// enters the sum.
				r[i, j] = Vector3.Dot(m1.GetRow(i), m2.GetColumn3(j));
			}
		}
		// m33 is set to 1 and the other fourth row and column entries stay zero, so the result
		// acts as a pure 3x3 transform.
		r.m33 = 1f;
		return r;
	}


	/// <summary>
	/// Add the specified m1 and m2 matricies, only in the 3x3 space.
	/// If you don't use this matrix for 2x3 matrix, then zero out the last row and column.
	/// </summary>
	/// <returns>The 3x3 matrix.</returns>
	public static Matrix4x4 Add4x3(this Matrix4x4 m1, Matrix4x4 m2) {
		Matrix4x4 r = new Matrix4x4();
		for (int i = 0; i < 3; i++) {
            // SetColumn also copies the fourth row entry of each sum.
            r.SetColumn(i, m1.GetColumn(i) + m2.GetColumn(i));
		}
		r.m33 = 1f;
		return r;
	}







	/// <summary>
	/// Given unit vectors a0 and a1 (which specify a velocity axis and an
	/// orthogonal motion axis), this returns a set of basis vectors: an
	/// orthonormal rotation matrix R. 
	/// </summary>
	/// <param name="R">R.</param>
	/// <param name="a">The alpha component.</param>
	/// <param name="b">The blue component.</param>
	public static void dRFrom2Axes(ref this Matrix4x4 R, Vector3 a, Vector3 b) {
		// R is passed by reference because Matrix4x4 is a struct, so the columns set below reach
		// the caller.
		float l = a.magnitude;
		if (l <= 0) {
			Debug.LogError("zero length vector");
			return;
		}

		a /= l;

		float k = Vector3.Dot(a, b);
		// Gram-Schmidt: the part of b along a is removed, so b is exactly perpendicular to a.
		b -= a * k;
		l = b.magnitude;
		if (l <= 0) {
			Debug.LogError("zero length vector");
			return;
		}
		b /= l;

		R.SetColumn(0, a);
		R.SetColumn(1, b);
		R.SetColumn(2, Vector3.Cross(a, b));
		R.SetColumn(3, Vector3.zero);
	}


	/// <summary>
	/// Rs to quaternion.
	/// </summary>
	/// <returns>The quaternion.</returns>
	/// <param name="R">R.</param>
	public static Quaternion dQfromR(this Matrix4x4 R) {
		Quaternion q = new Quaternion();
		float tr = R[0,0] + R[1,1] + R[2,2];
		float s;

		// A non-negative trace keeps w large enough for a stable divide.
		if(tr >= 0f)
		{
			s = Mathf.Sqrt( tr + 1f);
			q.w = 0.5f * s;
			s = 0.5f / s;
			q.x = (R[2,1] - R[1,2]) * s;
			q.y = (R[0,2] - R[2,0]) * s;
			q.z = (R[1,0] - R[0,1]) * s;
		} else if ((R[1,1] > R[0,0] && R[2,2] > R[1,1]) || (!(R[1,1] > R[0,0]) && R[2,2] > R[0,0])) {
			s = Mathf.Sqrt( R[2,2] - (R[0,0] + R[1,1] ) + 1f );
			q.z = 0.5f * s;
			s = 0.5f / s;
			q.x = (R[2,0] + R[0,2]) * s;
			q.y = (R[1,2] + R[2,1]) * s;
			q.w = (R[1,0] - R[0,1]) * s;
		} else if (R[1,1] > R[0,0]) {
			s = Mathf.Sqrt( R[1,1] - (R[2,2] + R[0,0] ) + 1f );
			q.y = 0.5f * s;
			s = 0.5f / s;
			q.z = (R[1,2] + R[2,1]) * s;
			q.x = (R[0,1] + R[1,0]) * s;
			q.w = (R[0,2] - R[2,0]) * s;
		} else {
			s = Mathf.Sqrt( R[0,0] - (R[1,1] + R[2,2] ) + 1f );
			q.x = 0.5f * s;
			s = 0.5f / s;
			q.y = (R[0,1] + R[1,0]) * s;
			q.z = (R[2,0] + R[0,2]) * s;
			q.w = (R[2,1] - R[1,2]) * s;
		}
		return q;
	}
}

}
