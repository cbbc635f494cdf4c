/*
 * Holds a body's mass, centre of gravity and 3x3 inertia tensor, with cached inverses. The tensor
 * lives in a 4x4 whose last diagonal entry is 1, so the 4x4 inverse gives the 3x3 inverse. Shape
 * setters build tensors about the shape's centre for cylinders, capsules, boxes, spheres and tori.
 * Rotate, Translate and Add move and combine tensors. Each of them, like Adjust and
 * SetFromRigidBody, ends in ComputeInverse, so invI and invMass follow the public values.
 */
using UnityEngine;
using System;

namespace TF
{
	/**
	 * \brief Mass properties of a body
	 */
	[Serializable]
	public class TFMass
	{
		/// scalar mass
		public float mass;
		/// center of gravity
		[Tooltip("Center of Gravity, Inertia Tensor")]
		public Vector3 cog;
        /// inertia tensor
        [Matrix3x3]
		public Matrix4x4 I;

		/// precomputed inverses of mass and I
		internal Matrix4x4 invI;
		internal float invMass;

		public TFMass()
		{
			SetZero();
		}

		public void SetZero()
		{
			mass = 0;
			cog = Vector3.zero;
			I = Matrix4x4.zero;
			invMass = 0;
			invI = Matrix4x4.zero;
			// IsValid also demands this 1, and it keeps the 4x4 inverse finite for a positive 3x3
			// diagonal.
			I[3, 3] = 1;
		}

		public bool IsValid()
		{
			// Checks only mass and the diagonal, so the result of SetZero fails.
			return (mass > 0 && I[0, 0] > 0 && I[1, 1] > 0 && I[2, 2] > 0 && I[3, 3] > 0);
		}

		public void Adjust(float newmass)
		{
			// For a fixed shape, inertia scales linearly with mass: going from 2 to 6 gives a = 3,
			// which triples every tensor entry.
			float a = newmass / mass;
			mass = newmass;
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					I[i, j] *= a;
			ComputeInverse();
		}

		private void ComputeInverse()
		{
			invI = I.inverse;
			invMass = 1f / mass;
		}

		public void SetFromRigidBody(Rigidbody body)
		{
			mass = body.mass;
			cog = body.centerOfMass;
			// R*diag*R^T: the principal moments turned into the body's frame.
			I = Matrix4x4.TRS(Vector3.zero, body.inertiaTensorRotation, body.inertiaTensor) * Matrix4x4.TRS(Vector3.zero, body.inertiaTensorRotation, Vector3.one).transpose;
			ComputeInverse();
		}

		public void SetCylinder(float density, int direction, float radius, float length)
		{
			float r2 = Mathf.PI * radius * radius;
			SetCylinderTotal(r2 * length * density, direction, radius, length);
		}

		public void SetCylinderTotal(float total_mass, int direction, float radius, float length)
		{
			SetZero();
			float r2 = radius * radius;
			mass = total_mass;
			// Solid cylinder about its centre: the cross axes get m(r²/4 + L²/12) and the axis
			// gets m r²/2. For m = 2, r = 1 and L = 3, the cross axes get 2 and the axis gets 1.
			float ixx = total_mass * (0.25f * r2 + 1f / 12f * length * length);
			I[0, 0] = ixx;
			I[1, 1] = ixx;
			I[2, 2] = ixx;
			// direction (0, 1 or 2) picks the axis, and this write replaces that axis's cross-axis
			// value.
			I[direction, direction] = total_mass * 0.5f * r2;
			I[3, 3] = 1f;
			ComputeInverse();
		}

		public void SetCapsule(float density, int direction, float radius, float length)
		{
			SetZero();
			// a1 is the mass of the cylinder body and a2 the mass of the two hemispherical end
			// caps, which together form one sphere.
			float a1 = Mathf.PI * radius * radius * length * density;
			float a2 = 4f / 3f * Mathf.PI * radius * radius * radius * density;
			mass = a1 + a2;
			// The cross-axis moment sums the cylinder's term and the caps' own term plus their
			// offset along the axis, shown by the radius·length and length² parts.
			float ixx = a1 * (0.25f * radius * radius + 1f / 12f * length * length) + a2 * (0.4f * radius * radius + 3f / 8f * radius * length + 1f / 4f * length * length);
			float a12 = (a1 * 0.5f + a2 * 0.4f) * radius * radius;
			I[0, 0] = ixx;
			I[1, 1] = ixx;
			I[2, 2] = ixx;
			I[direction, direction] = a12;
			I[3, 3] = 1f;
			ComputeInverse();
		}

		public void SetCapsuleTotal(float total_mass, int direction, float radius, float length)
		{
			// Builds the shape at density 1, then Adjust rescales mass and tensor to total_mass.
			SetCapsule(1, direction, radius, length);
			Adjust(total_mass);
		}

		public void SetBox(float density, Vector3 size)
		{
			SetBoxTotal(size.x*size.y*size.z*density, size);
		}

		public void SetBoxTotal(float total_mass, Vector3 size)
		{
			SetZero();
			mass = total_mass;
			// Solid box with edge lengths size: for m = 12 and size (1, 2, 3) the diagonal is 13,
			// 10 and 5.
			I[0, 0] = total_mass / 12f * (size.y * size.y + size.z * size.z);
			I[1, 1] = total_mass / 12f * (size.x * size.x + size.z * size.z);
			I[2, 2] = total_mass / 12f * (size.x * size.x + size.y * size.y);
			I[3, 3] = 1;
			ComputeInverse();
		}

		public void SetSphere(float density, float radius)
		{
			SetSphereTotal(4f / 3f * Mathf.PI * radius * radius * radius * density, radius);
		}

		/// <summary>
		/// Section Effect of the Air on the Rotation of a Sports Ball, http://dx.doi.org/10.1177/0954406211414305
		/// </summary>
		public void SetTorusTotal(float total_mass, int direction, float r, float s)
		{
			SetZero();
			float r2 = r * r;
			float s2 = s * s;
			mass = total_mass;
			// Torus with centreline radius r and tube radius s; one value goes to the cross axes
			// and the other to the symmetry axis.
			float ixx = total_mass * (1f/8f) * (5f * s2 + 4f * r2);
			I[0, 0] = ixx;
			I[1, 1] = ixx;
			I[2, 2] = ixx;
			I[direction, direction] = total_mass * 0.25f * (4f * r2 + 3f * s2);
			I[3, 3] = 1f;
			ComputeInverse();
		}

		public void SetTorus(float density, int direction, float r, float s)
		{
			// The volume is the tube's cross-section π s² times the centreline length 2π r.
			SetTorusTotal(Mathf.PI * s * s * (2f * Mathf.PI * r ) * density, direction, r, s);
		}

		public void SetSphereTotal(float total_mass, float radius)
		{
			SetZero();
			mass = total_mass;
			// Solid sphere: 2/5 m r² on every axis.
			float ixx = 0.4f * total_mass * radius * radius;
			I[0, 0] = ixx;
			I[1, 1] = ixx;
			I[2, 2] = ixx;
			I[3, 3] = 1;
			ComputeInverse();
		}

		/// <summary>
		/// Utility function to translate the inertia tensor frame
		/// </summary>
		public void Translate(Vector3 trans)
		{
			// The mass-scaled difference between the squared cross matrices of the old and new cog
			// moves the tensor's reference point by trans.
			Matrix4x4 cprod = Matrix4x4Extension.SetCrossMatrixPlus(cog);
			Vector3 new_cog = trans + cog;
			Matrix4x4 cprod2 = Matrix4x4Extension.SetCrossMatrixPlus(new_cog);

			Matrix4x4 cprod2_2 = cprod2.Multiply3x3(cprod2);
			Matrix4x4 cprod_2 = cprod.Multiply3x3(cprod);

			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					I[i, j] += mass * (cprod_2[i, j] - cprod2_2[i, j]);
			// Copying the upper triangle onto the lower keeps the tensor exactly symmetric after
			// float rounding.
			I[1, 0] = I[0, 1];
			I[2, 0] = I[0, 2];
			I[2, 1] = I[1, 2];
			cog += trans;
			ComputeInverse();
		}

		/// <summary>
		/// Utility function to rotate the inertia tensor frame
		/// </summary>
		public void Rotate(Matrix4x4 R)
		{
			// Forms R·I·Rᵀ on the 3x3 parts, and the cog is turned by the same R.
			Matrix4x4 tmp = I.Multiply3x3(R.transpose);
			I = R.Multiply3x3(tmp);
			I[1, 0] = I[0, 1];
			I[2, 0] = I[0, 2];
			I[2, 1] = I[1, 2];
			cog = R.MultiplyVector(cog);
			ComputeInverse();
		}

		/// <summary>
		/// Add another mass: updates our mass and inertia tensor
		/// </summary>
		public void Add(TFMass other)
		{
			// The new cog is the mass-weighted mean: 1 at (0,0,0) plus 3 at (4,0,0) gives (3,0,0).
			// The tensors are summed as they are, so both must already be expressed about the same
			// frame.
			cog = (cog * mass + other.cog * other.mass) / (mass + other.mass);
			mass += other.mass;
			I = I.Add4x3(other.I);
			I[3, 3] = 1;
			ComputeInverse();
		}

		/// <summary>
		/// Set our mass
		/// </summary>
		public void Set(TFMass other)
		{
			cog = other.cog;
			mass = other.mass;
			I = other.I;
			// The cached inverses are copied, not recomputed, so other must be current.
			invI = other.invI;
			invMass = other.invMass;
		}
	}
}
