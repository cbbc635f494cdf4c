/*
 * A ball joint that asks the solver for three constraint rows and fills them through setBall from
 * two anchors, which are captured at the joint's position after each solver reset.
 */
using UnityEngine;

namespace TF
{
	public class TFBall : TFJoint
	{
		private Vector3 anchor0;
		private Vector3 anchor1;

		public override void getInfo1(ref Info1 info)
		{
			info.m = 3;
		}

		public override void getInfo2(System.ArraySegment<Constraint> J)
		{
			setBall(J, anchor0, anchor1);
		}

		/// <summary>
		/// Called only once after each solver reset.
		/// </summary>
		public override void InitAfterResetScales()
		{
			// With no first body, both anchors keep their previous values.
			if (node0.body != null)
			{
				anchor0 = node0.body.transform.InverseTransformPoint(transform.position);
				if (node1.body != null)
				{
					anchor1 = node1.body.transform.InverseTransformPoint(transform.position);
				}
				else
				{
					// With no second body, anchor1 holds the world position instead of a
					// body-local point.
					anchor1 = transform.position;
				}
			}
		}
	}
}
