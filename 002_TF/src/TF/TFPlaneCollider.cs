/*
 * Infinite plane through this object's position, with its up axis as normal. It handles spheres
 * and boxes by exact type through static switches built on the first Awake and shared by all
 * planes; rays are tested from the TFRayCollider side. Contacts come from testing points against
 * the plane: the sphere's lowest point, or the box's eight corners. Each point below the plane
 * gives one geom whose normal points against the plane normal.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TF
{
    public class TFPlaneCollider : TFCollider
    {
        public override void InitAfterResetScales()
        {
            base.InitAfterResetScales();

            
        }

        public override void Awake()
        {
            base.Awake();

            // Because the switches are static, the first plane's Awake builds them for all planes,
            // and CanHandleCollision and Collide rely on that having run.
            if (canHandleCollisionSwtich == null)
            {
                canHandleCollisionSwtich = new TFCollider.CanHandleCollisionSwitch()
                    .Case<TFSphereCollider>(other => true)
                    .Case<TFBoxCollider>(other => true)
                    .Default(false);

                collideSwitch = new CollideSwitch()
                    .Case<TFSphereCollider>((a, b, contactGeoms) => ((TFPlaneCollider)a).CollideWithSphere((TFSphereCollider)b, contactGeoms))
                    .Case<TFBoxCollider>((a, b, contactGeoms) => ((TFPlaneCollider)a).CollideWithBox((TFBoxCollider)b, contactGeoms))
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

        public int CollideWithSphere(TFSphereCollider sphere, List<TFContactGeom> contactGeoms)
        {
            // A plane at y=0 facing up and a sphere at y=0.8 with radius 1 give a point at y=-0.2,
            // depth 0.2, and a normal pointing down.
            Vector3 point = sphere.transform.position - transform.up * sphere.radius;
            Plane plane1 = GetPlane();
            float d = -plane1.GetDistanceToPoint(point);
            if (d > 0)
            {
                TFContactGeom geom = new TFContactGeom();
                geom.pos = point;
                geom.normal = -plane1.normal;
                geom.depth = d;
                contactGeoms.Add(geom);
                return 1;
            }

            return 0;
        }

        public Plane GetPlane()
        {
            // Unity's Plane solves n·x + d = 0, so d = -n·position makes the plane pass through
            // this transform.
            return new Plane(transform.up, -Vector3.Dot(transform.up, transform.position));
        }

        public int CollideWithRay(TFRayCollider ray, List<TFContactGeom> contactGeoms)
        {
            return CollideWithRay(ray.GetRay(), contactGeoms);
        }

        /// <summary>
        /// Depth is how far the point lies below the plane; points on or above it add nothing.
        /// </summary>
        public static int CollideWithPoint(Plane plane, Vector3 point, List<TFContactGeom> contactGeoms)
        {
            int numc = 0;
            float c = -plane.GetDistanceToPoint(point);
            if (c > 0)
            {
                TFContactGeom contact = new TFContactGeom();
                contact.pos = point;
                contact.normal = -plane.normal; // pointed TO the Plane!
                contact.depth = c;
                contactGeoms.Add(contact);
                numc++;
            }

            return numc;
        }

        public int CollideWithRay(TFRayCollider.TFRay ray, List<TFContactGeom> contactGeoms)
        {
            int numc = 0;

            Plane plane = GetPlane();

            numc += CollideWithPoint(plane, ray.origin, contactGeoms);
            numc += CollideWithPoint(plane, ray.end, contactGeoms);

            return numc;
        }

        public int CollideWithBox(TFBoxCollider box2, List<TFContactGeom> contacts)
        {
            int numc = 0;

            Matrix4x4 R2 = box2.transform.localToWorldMatrix;

            Plane plane1 = GetPlane();
            // Each loop runs only for -0.5 and 0.5, since 1.5 fails the < 0.6 test. That gives the
            // box's 8 corners, each offset by size times the matrix column for that axis, and up
            // to 8 geoms.
            for (float k = -0.5f; k < 0.6f; k++)
            {
                for (float j = -0.5f; j < 0.6f; j++)
                {
                    for (float i = -0.5f; i < 0.6f; i++)
                    {
                        Vector3 point = box2.transform.position + (box2.size[0] * R2.GetColumn3(0) * i) +
                        box2.size[1] * R2.GetColumn3(1) * j + box2.size[2] * R2.GetColumn3(2) * k;

                        numc += CollideWithPoint(plane1, point, contacts);

                    }
                }
            }


            return numc;
        }

    }
}
