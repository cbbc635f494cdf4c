using UnityEngine;

namespace TF {
public static class TransformExtension
{
	/// <summary>
	/// Gets the depth in hierarchy.
	/// </summary>
	/// <returns>The depth in hierarchy.</returns>
	/// <param name="t">T.</param>
	public static int GetDepthInHierarchy(this Transform t) {
		// The object itself counts, so a root transform has depth 1.
		int cnt = 0;
		for (; t != null; t = t.parent)
			cnt++;
		return cnt;
	}


	/// <summary>
	/// Draws the bounds of the localBounds in world space using the Debug.Line 
	/// functionality. This only works when the project is in debug.
	/// </summary>
	/// <param name="t">T.</param>
	/// <param name="localBounds">Local bounds.</param>
	public static void DrawBounds(this Transform t, Bounds localBounds, Color color) {
		// this code is terrible but it's easy to read
		Vector3[] v = new Vector3[8];
		// Corners 0 to 3 form the min-z face and 4 to 7 the max-z face, in the same winding, so i
		// and i+4 are matching edges.
		v[0] = localBounds.min + new Vector3(0, 0, 0);
		v[1] = localBounds.min + new Vector3(localBounds.size.x, 0, 0);
		v[2] = localBounds.min + new Vector3(localBounds.size.x, localBounds.size.y, 0);
		v[3] = localBounds.min + new Vector3(0, localBounds.size.y, 0);
		v[4] = localBounds.min + new Vector3(0, 0, localBounds.size.z);
		v[5] = localBounds.min + new Vector3(localBounds.size.x, 0, localBounds.size.z);
		v[6] = localBounds.min + new Vector3(localBounds.size.x, localBounds.size.y, localBounds.size.z);
		v[7] = localBounds.min + new Vector3(0, localBounds.size.y, localBounds.size.z);

		// convert the local space bounds to world space
		for (int i = 0; i < 8; i++) v[i] = t.TransformPoint(v[i]);

		// draw them
		Debug.DrawLine(v[0], v[1], color);
		// The first four lines close the min-z face.
		Debug.DrawLine(v[1], v[2], color);
		Debug.DrawLine(v[2], v[3], color);
		Debug.DrawLine(v[3], v[0], color);

		Debug.DrawLine(v[4], v[5], color);
		Debug.DrawLine(v[5], v[6], color);
		Debug.DrawLine(v[6], v[7], color);
		Debug.DrawLine(v[7], v[4], color);

		// These lines join each near corner to its far corner.
		Debug.DrawLine(v[0], v[4], color);
		Debug.DrawLine(v[1], v[5], color);
		Debug.DrawLine(v[2], v[6], color);
		Debug.DrawLine(v[3], v[7], color);
	}


	/// <summary>
	/// Gets the axis, the vector that points in the positive axis, in local orientation of the transform.
	/// </summary>
	/// <returns>The axis.</returns>
	/// <param name="axis">Axis.</param>
	public static Vector3 GetAxis(Axis axis) {
		// The unit vector in world axes, not turned by any transform.
		switch (axis) {
		case Axis.X:
			return Vector3.right;
		case Axis.Y:
			return Vector3.up;
		case Axis.Z:
			return Vector3.forward;
		default:
			// An Axis value other than X, Y or Z gives a zero vector, which makes any cross
			// product with it zero too.
			return Vector3.zero;
		}
	}


	/// <summary>
	/// Gets the axis, the vector that points in the positive axis, in local orientation of the transform.
	/// </summary>
	/// <returns>The axis.</returns>
	/// <param name="t">Target.</param>
	/// <param name="axis">Axis.</param>
	public static Vector3 GetAxis(this Transform t, Axis axis) {
		switch (axis) {
		case Axis.X:
			return t.right;
		case Axis.Y:
			return t.up;
		case Axis.Z:
			return t.forward;
		default:
			return Vector3.zero;
		}
	}


	/// <summary>
	/// Sets the axis using the local orientation of the transform.
	/// </summary>
	/// <param name="axis">Axis.</param>
	public static void SetAxis(this Transform t, Axis axis, Vector3 value) {
		// Setting one axis turns the whole transform; the other two axes change with it.
		switch (axis) {
		case Axis.X:
			t.right = value;
			break;
		case Axis.Y:
			t.up = value;
			break;
		case Axis.Z:
			t.forward = value;
			break;
		}
	}


	/// <summary>
	/// Gets the color associated with the Axis
	/// </summary>
	/// <returns>The color.</returns>
	public static Color GetColor(this Transform t, Axis axis) {
		switch (axis) {
		case Axis.X:
			return Color.red;
		case Axis.Y:
			return Color.green;
		case Axis.Z:
			return Color.blue;
		default:
			return Color.black;
		}
		
	}
}

}
