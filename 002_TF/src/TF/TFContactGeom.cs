/*
 * A value describing one contact point: position, normal, penetration depth and side indices. It
 * sorts deepest first, and can move its position by the turn that the bodies' relative spin gives
 * over an angle rho.
 */
using UnityEngine;
using System;

namespace TF
{
    [Serializable]
    public struct TFContactGeom : IComparable<TFContactGeom>
    {
        public Vector3 pos;
        private int pad0;
        public Vector3 normal;
        private int pad1;
        public float depth;
        private int pad2;
        private IntPtr g1;
        private IntPtr g2;
        public int side1;
        public int side2;

        // deeper contacts come first
        public int CompareTo(TFContactGeom other)
        {
            // Reversed comparison, so List.Sort puts depth 0.3 before 0.1.
            if (depth < other.depth) return 1;
            if (depth > other.depth) return -1;
            return 0;
        }

        /// <summary>
        /// When body0 is null, body1 becomes the pivot. The point is rotated about the pivot's
        /// position by -rho radians, converted to degrees for AngleAxis, around the axis of
        /// relative angular velocity; rho 0.1 turns it about 5.7 degrees. With no relative spin the
        /// point is returned unchanged.
        /// </summary>
        public Vector3 GetPosAfterRollingFriction(TFRigidbody body0, TFRigidbody body1, float rho)
        {
            if (body0 == null)
            {
                body0 = body1;
                body1 = null;
            }

            Vector3 rolledPos = pos;
            Vector3 relPos = rolledPos - body0.transform.position;
            Vector3 angular = body0.velocities.current.angular;
            if (body1 != null)
            {
                angular -= body1.velocities.current.angular;
            }

            float angularSpeed = angular.magnitude;
            if (angularSpeed > 0)
            {
                Quaternion rotation = Quaternion.AngleAxis(-rho * Mathf.Rad2Deg, angular / angularSpeed);
                relPos = rotation * relPos;
                rolledPos = relPos + body0.transform.position;
            }

            return rolledPos;
        }
    }
}
