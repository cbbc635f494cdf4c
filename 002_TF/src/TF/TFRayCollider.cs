/*
 * Finite ray from this object's position along its forward axis for length units. It is tested
 * against boxes, planes and spheres through static switches built on the first Awake. Each test
 * finds the parameter t at which the ray meets the shape and rejects hits outside 0..length. A hit
 * adds one geom at that point, whose depth is the part of the ray beyond the hit. Since planes
 * refuse rays, TFCollision makes the ray col0 for plane pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TF
{
    // This is a geometriy object.
    // The ray-end will not be displayed unless there is a LineRenderer-component on the same
    // TFRayCollider-gameObject
    public class TFRayCollider : TFCollider
    {
        /// <summary>
        /// Reach of the ray in collision tests, and the local z end of the drawn line.
        /// </summary>
        public float length;

        [Serializable]
        public struct TFRay
        {
            public Vector3 origin;
            public Vector3 end;

            public TFRay(Vector3 origin, Vector3 end)
            {
                this.origin = origin;
                this.end = end;
            }

            /// <summary>
            /// Index 0 gives origin; any other index gives end.
            /// </summary>
            public Vector3 this[int index]
            {
                get
                {
                    if (index == 0) return origin;
                    return end;
                }
            }
        }

        public override void InitAfterResetScales()
        {
            base.InitAfterResetScales();

            // The line runs in local space from the origin to (0,0,length), along the local z axis
            // that forward follows.
            LineRenderer lr = gameObject.GetComponent<LineRenderer>();
            if (lr != null)
            {
                lr.useWorldSpace = false;
                lr.positionCount = 2;
                lr.SetPosition(0, new Vector3(0, 0, 0));
                lr.SetPosition(1, new Vector3(0, 0, length));
            }
        }

        public override void Awake()
        {
            base.Awake();

            if (canHandleCollisionSwtich == null)
            {
                canHandleCollisionSwtich = new TFCollider.CanHandleCollisionSwitch()
                    .Case<TFBoxCollider>(other => true)
                    .Case<TFPlaneCollider>(other => true)
                    .Case<TFSphereCollider>(other => true)
                    .Default(false);

                collideSwitch = new TFCollider.CollideSwitch()
                    .Case<TFBoxCollider>((a, b, contactGeoms) =>
                    dCollideRayBox((TFRayCollider)a, (TFBoxCollider)b, contactGeoms))
                    .Case<TFPlaneCollider>((a, b, contactGeoms) => dCollideRayPlane((TFRayCollider)a, (TFPlaneCollider)b, contactGeoms))
                    .Case<TFSphereCollider>((a, b, contactGeoms) => dCollideRaySphere((TFRayCollider)a, (TFSphereCollider)b, contactGeoms))
                    .Default(0);
            }
        }

        public override bool CanHandleCollision(TFCollider other)
        {
            return canHandleCollisionSwtich.Switch(other);
        }

        private static CanHandleCollisionSwitch canHandleCollisionSwtich = null;

        public override int Collide(TFCollider other, List<TFContactGeom> contactGeoms)
        {
            return collideSwitch.Switch(this, other, contactGeoms);
        }

        private static CollideSwitch collideSwitch = null;

        public TFRay GetRay()
        {
            return new TFRay(transform.position, transform.position + transform.forward * length);
        }

        public void GetRay(out Ray ray, out float len)
        {
            ray = new Ray(transform.position, transform.forward);
            len = this.length;
        }


        public static int dCollideRayBox(TFRayCollider ray1, TFBoxCollider box2, List<TFContactGeom> contacts)
        {
            int i;
            Vector3 p;
            Vector3 pb;
            Vector3 s;
            Matrix4x4 R2 = box2.transform.localToWorldMatrix;
            p = ray1.transform.position - box2.transform.position;
            pb = R2.MultiplyVectorByTranspose(p);
            p = ray1.transform.forward;
            s = R2.MultiplyVectorByTranspose(p);
            Vector3 tmp = new Vector3();
            // Mirrors each axis with a negative direction so all of s is non-negative. tmp records
            // this, 1 for mirrored axes and -1 otherwise, so the face normal can be flipped back
            // later.
            for (i = 0; i < 3; i++)
            {
                if (s[i] < 0)
                {
                    pb[i] = -pb[i];
                    s[i] = -s[i];
                    tmp[i] = 1;
                }
                else
                {
                    tmp[i] = -1;
                }
            }

            Vector3 size = box2.size * 0.5f;
            // With s non-negative, the ray misses if it starts past the far face, or before the
            // near face without moving toward it. This also rejects axes parallel to the ray (s
            // zero) whose slab the origin lies outside, which the loop below skips, and a zero
            // direction.
            if (pb.x < -size.x && s.x <= 0 ||
                 pb.x > size.x ||
                 pb.y < -size.y && s.y <= 0 ||
                 pb.y > size.y ||
                 pb.z < -size.z && s.z <= 0 ||
                 pb.z > size.z ||
                (s.x == 0 && s.y == 0 && s.z == 0))
            {
                return 0;
            }

            // Slab test: tnear becomes the latest entry time and tfar the earliest exit time over
            // the non-parallel axes, and the axis that set each is kept. Half size 1, pb (-3,0,0)
            // and s (1,0,0) give tnear 2 on axis 0 and tfar 4.
            float tnear = float.MinValue, tfar = float.MaxValue;
            int nnearaxis = 0;
            int nfaraxis = 0;

            for (i = 0; i < 3; i++)
            {
                if (s[i] != 0)
                {
                    float t1 = (-size[i] - pb[i]) / s[i];
                    if (t1 > tnear)
                    {
                        tnear = t1;
                        nnearaxis = i;
                    }

                    t1 = (size[i] - pb[i]) / s[i];
                    if (t1 < tfar)
                    {
                        tfar = t1;
                        nfaraxis = i;
                    }
                }
            }


            // Entering one slab after leaving another means the ray passes beside the box.
            if (tnear > tfar) return 0;

            float realtHit;
            int nhitside;

            if (tnear >= 0) // Ray from outside hits front of the box
            {
                realtHit = tnear;
                nhitside = nnearaxis;

            }
            else
            {
                // ray starts inside box and hits back of box
                realtHit = tfar;
                nhitside = nfaraxis;
            }


            // The hit must lie on the ray's finite length.
            if (realtHit < 0 || realtHit > ray1.length) return 0;

            TFContactGeom contact = new TFContactGeom();
            contact.pos = ray1.transform.position + realtHit * ray1.transform.forward;
            // tmp restores the mirrored sign, so the normal points against the ray's travel on the
            // hit axis. In the example above tmp.x is -1, so the normal is the box's negative x
            // column.
            contact.normal = R2.GetColumn3(nhitside) * tmp[nhitside];
            // A ray of length 5 that hits at t=2 gives depth 3.
            contact.depth = ray1.length - realtHit;
            contacts.Add(contact);

            return 1;
        }

        /// <summary>
        /// k is the distance from the ray origin to the plane, measured along the normal. alpha is
        /// the direction's component along the normal, so k/alpha is the hit parameter, and a ray
        /// parallel to the plane gives nothing. The normal's sign points it toward the side the
        /// origin is on. For plane y=0 facing up, origin y=2 and forward down: k=-2, alpha=-1, t=2;
        /// length 5 gives depth 3 with the normal up.
        /// </summary>
        public static int dCollideRayPlane(TFRayCollider ray1, TFPlaneCollider plane2, List<TFContactGeom> contacts)
        {
            Plane plane = plane2.GetPlane();
            float k = -plane.distance - Vector3.Dot(plane.normal, ray1.transform.position);
            float sign = k > 0 ? -1 : 1;
            float alpha = Vector3.Dot(plane.normal, ray1.transform.forward);
            if (alpha == 0) return 0;

            k = k / alpha;

            if (k < 0 || k > ray1.length) return 0;

            TFContactGeom contact = new TFContactGeom();
            contact.pos = ray1.transform.position + k * ray1.transform.forward;
            contact.normal = sign * plane.normal;
            contact.depth = ray1.length - k;
            contacts.Add(contact);
            return 1;

        }

        /// <summary>
        /// Solves |origin + t·forward - center|² = r² with forward of unit length, so the roots are
        /// -B ± sqrt(B²-C); C &lt; 0 means the origin is inside. Mode 0, or an inside origin, takes
        /// the nearest non-negative root, otherwise the far root is used. Origin (0,0,-5), center
        /// 0, radius 1 and forward +z give B=-5, C=24, D=1 and t=4.
        /// </summary>
        private static int ray_sphere_helper(TFRayCollider ray, Vector3 sphere_pos, float radius, List<TFContactGeom> contacts, int mode)
        {
            Vector3 v = ray.transform.position - sphere_pos;

            float B = Vector3.Dot(v, ray.transform.forward);
            float C = Vector3.Dot(v, v) - radius * radius;
            float D = B * B - C;

            if (D < 0) return 0;

            D = Mathf.Sqrt(D);

            float t;
            // back face
            if (mode == 0 || C < 0)
            {
                t = -B - D;
                if (t < 0)
                {
                    t = -B + D;
                    if (t < 0) return 0;
                }

            }
            else
            {
                // front face
                t = -B + D;
                if (t < 0) return 0;
            }

            if (t > ray.length) return 0;

            // fill contact
            TFContactGeom contact = new TFContactGeom();
            contact.pos = ray.transform.position + t * ray.transform.forward;
            // The normal points out of the sphere only for mode 0 with the origin outside; in
            // every other case it points inward.
            float sign = (C < 0 || mode != 0) ? -1 : 1;

            contact.normal = (sign * (contact.pos - sphere_pos)).normalized;
            contact.depth = ray.length - t;
            contacts.Add(contact);

            return 1;

        }

        /// <summary>
        /// Always mode 0, so the nearest crossing ahead of the origin is used.
        /// </summary>
        int dCollideRaySphere(TFRayCollider ray1, TFSphereCollider sphere2, List<TFContactGeom> contacts)
        {
            return ray_sphere_helper(ray1, sphere2.transform.position, sphere2.radius, contacts, 0);
        }
    }
}
