using System;
using UnityEngine;

namespace TF
{
    /// <summary>
    /// Motor and stops of one joint axis. Stops are in the units the joint measures (TFHinge and
    /// TFUniversal pass degrees, TFSlider a distance); vel is the axis rate the row sees: rad/s about
    /// a rotational axis (as TFHinge.GetAngleRate), units/s along TFSlider's.
    /// </summary>
    [Serializable]
    public class TFJointLimitMotor
    {
        [Tooltip("Target speed of the motor")]
        public float vel = 0;
        [Tooltip("Largest force (or torque) the motor may use; 0 leaves it off")]
        public float fmax = 0;
        [Tooltip("Low stop")]
        public float lostop = float.NegativeInfinity;
        [Tooltip("High stop")]
        public float histop = float.PositiveInfinity;

        /// <summary>
        /// 0 none, 1 at the low stop, 2 at the high one; limit_err is how far past it (negative at
        /// the low stop, positive at the high one).
        /// </summary>
        [HideInInspector]
        public int limit = 0;
        [HideInInspector]
        public float limit_err = 0;

        public bool HasRotationalLimits
        {
            get { return (lostop > float.NegativeInfinity || histop < float.PositiveInfinity) && lostop <= histop; }
        }

        /// <summary>
        /// Sets limit and limit_err for this angle; true when it is at a stop.
        /// </summary>
        public bool testRotationalLimit(float angle)
        {
            limit = angle <= lostop ? 1 : angle >= histop ? 2 : 0;
            limit_err = limit == 1 ? angle - lostop : limit == 2 ? angle - histop : 0;
            return limit != 0;
        }

        /// <summary>
        /// Writes the motor or stop row at row when powered or at a stop and returns the rows written
        /// (0 or 1), as getInfo1 counted them. The row's rate is axis · (body0 - body1), which grows
        /// with the joint's angle or position.
        /// </summary>
        public int addLimot(TFJoint joint, ArraySegment<TFJoint.Constraint> J, int row, Vector3 axis, bool rotational)
        {
            int stop = HasRotationalLimits ? limit : 0;
            if (stop == 0 && fmax <= 0)
                return 0;

            int i = J.Offset + row;
            TFRigidbody body0 = joint.node0.body, body1 = joint.node1.body;
            if (rotational)
            {
                J.Array[i].J1a = axis;
                if (body1 != null)
                    J.Array[i].J2a = -axis;
            }
            else
            {
                J.Array[i].J1l = axis;
                if (body1 != null)
                {
                    // Half of r x axis on both bodies, as the slider's own rows, so the pair gets no
                    // net torque.
                    Vector3 t = Vector3.Cross(body1.transform.position - body0.transform.position, axis) * 0.5f;
                    J.Array[i].J1a = t;
                    J.Array[i].J2a = t;
                    J.Array[i].J2l = -axis;
                }
            }
            J.Array[i].cfm = joint.cfm;

            // At a stop the row pushes back out, correcting the error (degrees when rotational)
            // with the joint's erp, unless the motor pulls away from it faster; a motor that does
            // not keeps pushing into the stop with up to fmax while the row holds the axis there.
            float c = stop == 0 ? 0 : -TFJoint.Constraint.fps * joint.erp * (rotational ? limit_err * Mathf.Deg2Rad : limit_err);
            if (stop == 0 || (fmax > 0 && (stop == 1 ? vel > c : vel < c)))
            {
                // The motor drives the rate toward vel within ±fmax.
                J.Array[i].c = vel;
                J.Array[i].lo = -fmax;
                J.Array[i].hi = fmax;
            }
            else
            {
                J.Array[i].c = c;
                J.Array[i].lo = stop == 1 ? -Mathf.Max(fmax, 0) : float.MinValue;
                J.Array[i].hi = stop == 1 ? float.MaxValue : Mathf.Max(fmax, 0);
            }
            return 1;
        }
    }
}
