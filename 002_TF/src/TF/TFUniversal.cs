/*
 * Builds the constraint rows for a joint between two bodies: an optional three-row ball-and-socket
 * plus a limit or motor row on each of three axes. getInfo1 counts the rows, first letting each
 * limot test its limit against angles from getAngles. getInfo2 then fills them in the same order:
 * ball rows first, then limot0, limot1 and limot2. Anchors come from InitAfterResetScales, which
 * must run before getInfo2 or Update uses them. Update only draws the axes and the rotation vector
 * as debug lines.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace TF {
    public class TFUniversal : TFJoint {
        /// <summary>
        /// Ball adds a 3 axis ball joint to the universal joint.
        /// </summary>
        [Tooltip("Ball and Socket part of this joint")]
		public bool ball = true;
        /// <summary>
        /// Axis0 is the first axis relative to body0.
        /// </summary>
        [Tooltip("Relative to body0, using body0 local coordinate system")]
		public Axis axis0_ = Axis.Y;
        /// <summary>
        /// Axis1 is the second axis relative to body1.
        /// </summary>
        [Tooltip("Relative to body1, using body1 local coordinate system")]
		public Axis axis1_ = Axis.X;

        /// <summary>
        /// Limot0 for the TFUniversal.
        /// </summary>
        [Tooltip("TFJointLimitMotor for axis 0")]
		public TFJointLimitMotor limot0 = new TFJointLimitMotor();
        /// <summary>
        /// Limot1 for the TFUniversal.
        /// </summary>
        [Tooltip("TFJointLimitMotor for axis 1")]
		public TFJointLimitMotor limot1 = new TFJointLimitMotor();

        /// <summary>
        /// Limot2 for the TFUniversal.
        /// </summary>
        [Tooltip("TFJointLimitMotor for axis 2, perpendicular to axis 0 and 1")]
		public TFJointLimitMotor limot2 = new TFJointLimitMotor();

        private Vector3 anchor0;
		private Vector3 anchor1;

		List<SortRotations> sortRotations = new List<SortRotations>();

        private Vector3 axis0 {
			get { return body0.transform.GetAxis(axis0_); }
		}
        private Vector3 axis1 {
			get {
				if (body1) {
					return body1.transform.GetAxis(axis1_);
				} else {
					// With no body1 the second axis stays fixed in world space.
					return TransformExtension.GetAxis(axis1_);
				}
			}
		}


		private void getAxes(out Vector3 waxis0, out Vector3 waxis1, out Vector3 waxis2) {
			waxis0 = axis0;
			waxis1 = axis1;
			// The third axis is normalised because axis0 and axis1 need not be perpendicular; if
			// they are parallel the cross product is zero.
			waxis2 = Vector3.Cross(waxis0, waxis1).normalized;
		}

		float processAngle( float angle ) {
			return angle;
		}

		/// <summary>
		/// Splits the relative rotation into angles about the three joint axes. The rotation vector
		/// (axis times angle in degrees) is projected on each axis. The largest projection is taken
		/// and removed, the other two are reprojected on what is left, and so on. Example with axes
		/// X, Y, Z and vector (0, 30, 5): Y takes 30, leaving (0, 0, 5); Z takes 5; X gets 0; the
		/// result is (0, -30, -5). Reprojecting matters because axis0 and axis1 need not be
		/// orthogonal.
		/// </summary>
		Vector3 getAngles( out Vector3 qaxis, out float angle ) {
			TFRigidbody body0 = node0.body;
			if (body0 != null) {
				Quaternion quat;
				TFRigidbody body1 = node1.body;
				if (body1 != null) {
					// Rotation of body1 relative to body0; with no body1 the world frame stands in
					// for it.
					quat = body1.transform.rotation * body0.transform.rotation.transpose();
				} else {
					quat = body0.transform.rotation .transpose();
				}
				quat.ToAngleAxis(out angle, out qaxis);
				Vector3 waxis0, waxis1, waxis2;
				getAxes(out waxis0, out waxis1, out waxis2);
				qaxis.Normalize();
				qaxis = qaxis * processAngle(angle);
				Vector3 angles = new Vector3();

				sortRotations.Clear();
				sortRotations.Add(new SortRotations(waxis0, 0, qaxis));
				sortRotations.Add(new SortRotations(waxis1, 1, qaxis));
				sortRotations.Add(new SortRotations(waxis2, 2, qaxis));

				Vector3 local = qaxis;

				// An ascending sort leaves the axis with the largest absolute projection at index
				// 2.
				sortRotations.Sort((SortRotations a, SortRotations b) => a.amount.CompareTo(b.amount));

				{
					SortRotations sort = sortRotations[2];
					sortRotations.RemoveAt(2);

					angles[sort.index] = -sort.angle;
					local -= sort.waxis * sort.angle;

					sortRotations[0].Update(local);
					sortRotations[1].Update(local);
					sortRotations.Sort((SortRotations a, SortRotations b) => a.amount.CompareTo(b.amount));

					sort = sortRotations[1];
					angles[sort.index] = -sort.angle;

					local -= sort.waxis * sort.angle;
					sortRotations[0].Update(local);

					sort = sortRotations[0];
					angles[sort.index] = -sort.angle;
				}

				return angles;
				
			}
			else {
				qaxis = Vector3.up;
				angle = 0f;
				return Vector3.zero;
			}
		}




		public override void getInfo1(ref Info1 info) {
			info.m = 0;
			if (ball) {
				info.m += 3;    //ball joint has three constraint rows
			}

			// Limits are cleared each step so a limit hit earlier does not keep adding a row.
			limot0.limit = 0;
			limot1.limit = 0;
			limot2.limit = 0;

			if (limot0.HasRotationalLimits || limot1.HasRotationalLimits || limot2.HasRotationalLimits) {
				Vector3 ax;
				float angle;
				Vector3 angles = getAngles(out ax, out angle);
				
				if (limot0.HasRotationalLimits)
					limot0.testRotationalLimit(angles.x);
				if (limot1.HasRotationalLimits)
					limot1.testRotationalLimit(angles.y);
				if (limot2.HasRotationalLimits)
					limot2.testRotationalLimit(angles.z);
			}

			// Each limot adds one row when it is at a limit or has a motor; getInfo2 relies on
			// this count.
			if (limot0.limit > 0 || limot0.fmax > 0) info.m += 1;
			if (limot1.limit > 0 || limot1.fmax > 0) info.m += 1;
			if (limot2.limit > 0 || limot2.fmax > 0) info.m += 1;
		}

		public void Update() {
			Vector3 axs, axs1, axs2;
			getAxes(out axs, out axs1, out axs2);
			Debug.DrawLine(node0.body.transform.TransformPoint(anchor0), node0.body.transform.TransformPoint(anchor0) + axs, Color.red);
			Debug.DrawLine(node0.body.transform.TransformPoint(anchor0), node0.body.transform.TransformPoint(anchor0) + axs1, Color.green);
			Debug.DrawLine(node0.body.transform.TransformPoint(anchor0), node0.body.transform.TransformPoint(anchor0) + axs2, Color.blue);

			Vector3 an;
			float ag;
			getAngles(out an, out ag);
			Debug.DrawLine(node0.body.transform.TransformPoint(anchor0), node0.body.transform.TransformPoint(anchor0) + an, Color.white);

		}


		public override void getInfo2(ArraySegment<Constraint> J) {
			if (ball) {
				setBall(J, anchor0, anchor1);
			}

			Vector3 axs, axs1, axs2;
			getAxes(out axs, out axs1, out axs2);

			// Limit and motor rows follow the three ball rows, or start at 0 when ball is false, as
			// getInfo1 counted them.
			int s = ball ? 3 : 0;
			// addLimot's return moves s past the rows it wrote, so the next limot follows
			// directly.
			s += limot0.addLimot(this, J, s, axs, true);
			s += limot1.addLimot(this, J, s, axs1, true);
			s += limot2.addLimot(this, J, s, axs2, true);
		}



		/// <summary>
		/// Inits the TFJoint after this.transform's scale has been reset to identy.
		/// Calculates anchor0 and anchor1 relative to node local coordinates.
		/// </summary>
		public override void InitAfterResetScales() {
			var body0 = node0.body;
			if (body0 != null) {
				anchor0 = body0.transform.InverseTransformPoint(transform.position);

				var body1 = node1.body;
				if (body1 != null) {
					anchor1 = body1.transform.InverseTransformPoint(transform.position);
				} else {
					// With no body1, anchor1 is kept in world coordinates.
					anchor1 = transform.position;
				}
			}
		}


        /// <summary>
        /// One candidate axis: its index into the angles vector, its signed projection of the
        /// rotation vector, and the absolute value used for sorting.
        /// </summary>
        private class SortRotations {
            public Vector3 waxis;
			public int index;
			public float angle;
			public float amount;

			public SortRotations(Vector3 _waxis, int _index, Vector3 qaxis) {
                waxis = _waxis;

				index = _index;
				angle = Vector3.Dot(waxis, qaxis);
				amount = Mathf.Abs(angle);
            }

			public void Update( Vector3 qaxis ) {
				angle = Vector3.Dot(waxis, qaxis);
				amount = Mathf.Abs(angle);
			}
		}



    }
}
