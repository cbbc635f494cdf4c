using UnityEngine;
using System;

namespace TF {
	// This is to implement a straight 1 dof linear slider.
	public class TFSlider : TFJoint {
		/// <summary>
		/// Axis is the primary axis of the slider, relative to body0.
		/// </summary>
		public Axis axis = Axis.Y;

		private Vector3 axis0;
		private Quaternion qrel;
		private Vector3 offset;

		/// <summary>
		/// Limits of the TFSlider.
		/// </summary>
		public TFJointLimitMotor limot = new TFJointLimitMotor();



		public override void getInfo1(ref Info1 info) {
			// Five rows are always needed: three lock relative orientation and two keep the bodies
			// on the slide axis; a motor with positive fmax adds a sixth.
			info.m = 5;
			if(limot.fmax > 0f) // motor?
				info.m = 6;

			// limit?
			limot.limit = 0;
			// Limits are tested only when at least one stop is finite and lostop does not exceed
			// histop; otherwise limit stays 0.
			if( (limot.lostop > float.NegativeInfinity || limot.histop < float.PositiveInfinity) &&	limot.lostop <= limot.histop) {
				float pos = GetPosition();
				if (pos <= limot.lostop) {
					limot.limit = 1;
					// limit_err is negative or zero at the low stop and positive or zero at the
					// high stop, e.g. pos -0.3 with lostop -0.2 gives -0.1.
					limot.limit_err = pos - limot.lostop;
					info.m = 6;
				} else if(pos >= limot.histop) {
					limot.limit = 2;
					limot.limit_err = pos- limot.histop;
					// A hit stop reuses the sixth row, so motor and limit together still need only
					// six rows.
					info.m = 6;
				}
			}
		}



		public override void getInfo2( ArraySegment<Constraint> J ) {
			Vector3 r = Vector3.zero;
			if(node1.body) {
				r = node1.body.transform.position - node0.body.transform.position;
			}


			// These are the bodies axis, for body0:
			Vector3 ax = node0.body.transform.TransformDirection(axis0);
			Vector3 p;
			Vector3 q;
			// p and q span the plane perpendicular to the slide axis; they carry the two linear
			// rows.
			ax.PlaneSpace(out p, out q);

			// Axii p, q, are the non sliding axis
			// Copute angular and linear velocities for the non sliding axis 

			int s = J.Offset;
			// Rows 0 to 2 lock the relative orientation; rows 3 and 4 are written after them, so s
			// + 3 and s + 4 must stay in this order.
			setFixedOrientation(J, qrel, 0);

			if (node1.body) {
				// Half of r x p on both bodies spreads the perpendicular constraint about the
				// midpoint between the body origins.
				Vector3 tmp = Vector3.Cross(r, p) * 0.5f;
				J.Array[s + 3].J1a = tmp;
				J.Array[s + 3].J2a = tmp;
				tmp = Vector3.Cross(r, q) * 0.5f;
				J.Array[s + 4].J1a = tmp;
				J.Array[s + 4].J2a = tmp;
				J.Array[s + 3].J2l = -p;
				J.Array[s + 4].J2l = -q;
			}

			J.Array[s + 3].J1l = p;
			J.Array[s + 4].J1l = q;

			// Compute error perpendicular to axis

			float k = Constraint.fps * erp;
			Vector3 offs;

			if (node1.body) {
				offs = node1.body.transform.TransformDirection(offset);
				r += offs;
				J.Array[s + 3].c = k * Vector3.Dot(p, r);
				J.Array[s + 4].c = k * Vector3.Dot(q, r);
			} else {
				offs = transform.TransformDirection(offset);
				r += offs + transform.position - node0.body.transform.position;
				J.Array[s + 3].c = k * Vector3.Dot(p, r );
				J.Array[s + 4].c = k * Vector3.Dot(q, r );
			}


			// Add motor and limit
			limot.addLimot(this, J, 5, ax, false);

		}


		/// <summary>
		/// Inits the TFJoint after this.transform's scale has been reset to identy.
		/// Calculates axis0, offset and qrel relative to node local coordinates.
		/// </summary>
		public override void InitAfterResetScales() {
			var body0 = node0.body;
			if (body0 != null) {
				// The axis is stored in body0 space so it turns with body0 and need not be
				// recomputed each step.
				axis0 = body0.transform.InverseTransformDirection(transform.GetAxis(axis));

				var body1 = node1.body;
				if (body1 != null) {
					offset = body1.transform.InverseTransformPoint(body0.transform.position);
					// qrel is the relative rotation at setup; setFixedOrientation holds the bodies
					// to it.
					qrel = body0.transform.rotation.transpose() * body1.transform.rotation;
				} else {
					offset = transform.InverseTransformPoint(body0.transform.position);
					qrel = body0.transform.rotation.transpose() * transform.rotation;
				}
			}
		}


		/// <summary>
		/// Adds the torque and opposing forces.
		/// </summary>
		/// <param name="force">Force.</param>
		public void AddForce(float force) {
			Vector3 f = this.node0.body.transform.TransformDirection(this.axis0) * force;

			if (this.node0.body)
			{
				node0.body.AddForce(f);
				if (this.node1.body)
				{
					node1.body.AddForce(-f);

					// Half the separation vector is the lever arm from the midpoint, so both
					// bodies get the same torque.
					Vector3 avg = (this.node1.body.transform.position - this.node0.body.transform.position) * 0.5f;
					Vector3 tq = Vector3.Cross(avg, f);
					node0.body.AddTorque(tq);
					node1.body.AddTorque(tq);
				}
			}
		}


		/// <summary>
		/// Gets the position of body1 relative to body0 in world coordinates.
		/// Assumes body0 is base.
		/// </summary>
		/// <returns>The position.</returns>
		public float GetPosition() {
			if (this.node0.body) {
				Vector3 ax = this.node0.body.transform.TransformDirection(this.axis0);
				Vector3 r;

				if (this.node1.body) {
					r = this.node1.body.transform.TransformPoint(offset);
					r = this.node0.body.transform.position - r;
				}
				else {
					r = transform.TransformPoint(offset);
					r = this.node0.body.transform.position - r;
				} 

				// The result grows as body0 moves along the axis past the anchor, with a sign set
				// by the body0 minus anchor order.
				return Vector3.Dot(ax, r);
			}

			return 0;
		}
		
		
		/// <summary>
		/// Gets the rate of change of the position.
		/// </summary>
		/// <returns>The position rate.</returns>
		public float GetPositionRate() {
			if (node0.body) {
				Vector3 ax = node0.body.transform.TransformDirection(axis0);
				if (node1.body) {
					// The rate is body0's speed along the axis minus body1's, which matches the
					// body0 minus anchor order in GetPosition.
					return Vector3.Dot(ax, node0.body.velocities.current.linear) - Vector3.Dot(ax, node1.body.velocities.current.linear);
				}
				else {
					return Vector3.Dot(ax, node0.body.velocities.current.linear);
				}
			}
			
			return 0;
		}
	}
}
