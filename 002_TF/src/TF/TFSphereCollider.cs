/*
 * Sphere collider for the TF physics code. It sends each collision to a test chosen by the other
 * collider's type, through two static switches. It builds sphere–sphere, sphere–point, sphere–ray
 * and sphere–box contacts, and sets mass and bounds from its radius. Awake must run on some
 * instance before CanHandleCollision or Collide, because it fills the switches that every sphere
 * shares. Each test appends as many contacts to the caller's list as it returns, with normals
 * pointing from the other shape toward this sphere.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TF 
{
	public class TFSphereCollider : TFCollider {
		
		static TFCollider.CanHandleCollisionSwitch canHandleCollisionSwtich = null;
		static TFCollider.CollideSwitch collideSwitch = null;

		public float radius;

		public override void Awake() {
			base.Awake();

			// The switches are built only on the first Awake, and later spheres reuse them. A type
			// without a case gives false and 0 contacts.
			if(canHandleCollisionSwtich == null) {
				canHandleCollisionSwtich = new CanHandleCollisionSwitch()
					.Case<TFSphereCollider>(other => true)
						.Case<TFBoxCollider>(other => true)
						.Default(false);
				collideSwitch = new CollideSwitch()
					.Case<TFSphereCollider>((a, b, contactGeoms) => ((TFSphereCollider)a).CollideWithSphere((TFSphereCollider)b, contactGeoms))
					.Case<TFBoxCollider>((a, b, contactGeoms) => TFSphereCollider.dCollideSphereBox((TFSphereCollider)a, (TFBoxCollider)b, contactGeoms))
					.Default(0);
			}
		}

		public override bool CanHandleCollision(TFCollider other)
		{
			return canHandleCollisionSwtich.Switch(other);
		}
		
		public override int Collide(TFCollider other, List<TFContactGeom> contactGeoms)
		{
			return collideSwitch.Switch(this, other, contactGeoms);
		}

		public override void InitAfterResetScales() {
			base.InitAfterResetScales();

			// The radius is copied from a Unity SphereCollider on the same object, if there is
			// one, before the mass code below uses it.
			var sc = gameObject.GetComponent<SphereCollider>();

			if(sc != null) {
				radius = sc.radius;
			}

			var massBehavoiur = gameObject.GetComponent<TFMassBehaviour>();

			if(massBehavoiur != null) {
				// Only the two compute modes shown set the mass; any other mode leaves it as it
				// was.
				switch(massBehavoiur.computeMode) {
				case TFMassBehaviour.ComputeMode.ValueIsDensity:
					massBehavoiur.mass.SetSphere(massBehavoiur.value, radius);
					break;
				case TFMassBehaviour.ComputeMode.ValueIsFinalMass:
					massBehavoiur.mass.SetSphereTotal(massBehavoiur.value, radius);
					break;
				}
			}
		}

		public int CollideWithSphere(TFSphereCollider sphere, List<TFContactGeom> contactGeoms) {
			var pos = transform.position - sphere.transform.position;
			var len = pos.magnitude;
			// Depth is the sum of the radii minus the centre distance: radii 1 and 2 at distance
			// 2.5 give 0.5. Touching spheres give 0 and no contact.
			var depth = -(len - (radius + sphere.radius));

			if(depth > 0) {
				TFContactGeom contactGeom = new TFContactGeom(); 
				contactGeom.normal = pos.normalized;
				// The contact point lies on the other sphere's surface, along the normal.
				contactGeom.pos = sphere.transform.position + contactGeom.normal * sphere.radius;
				contactGeom.depth = depth;
				contactGeoms.Add(contactGeom);
				return 1;				
			}

			return 0;
		}

		public int CollideWithPoint(Vector3 point, List<TFContactGeom> contactGeoms) {
			var pos = transform.position - point;
			var len = pos.magnitude;
			var depth = -(len - radius);

			if(depth > 0) {
				TFContactGeom contactGeom = new TFContactGeom(); 
				contactGeom.normal = pos.normalized;
				contactGeom.pos = point;
				contactGeom.depth = depth;

				contactGeoms.Add(contactGeom);

				return 1;				
			}
			return 0;
		}

		public int CollideWithRay(TFRayCollider ray, List<TFContactGeom> contactGeoms) {
			int n=0;
			Ray r;
			float range;
			ray.GetRay(out r, out range);
			// t is the ray parameter of the point nearest the sphere centre; only a t within
			// 0..range lies on the segment.
			float t = Vector3.Dot(r.direction, transform.position - r.origin);
			
			if ( (t>=0) && (t<=range) ) {
				
				n += CollideWithPoint(r.origin + (r.direction * t), contactGeoms);
				
			}
			
			// When no contact was found, each end of the segment is tested. This catches a sphere
			// near an end whose centre projects outside 0..range.
			if (n==0)
			{
				var tfRay = ray.GetRay();
				n += CollideWithPoint(tfRay.origin, contactGeoms);
				n += CollideWithPoint(tfRay.end, contactGeoms);
			}
			
			return n;
		}

		public static int dCollideSphereBox(TFSphereCollider sphere1, TFBoxCollider box2, List<TFContactGeom> contacts) {
			float real;
			bool outside_ctr=false;
			
			// get sizes/2
			Vector3 boxsize;
			
			Vector3 sph_pos;
			
			var box_pos = box2.transform.position;

			Vector3 sphCenterToBoxCenter = sphere1.transform.position - box_pos;
			boxsize = new Vector3();
			sph_pos = new Vector3();

			Matrix4x4 b2wMatrix = box2.transform.localToWorldMatrix;

			boxsize.x = box2.size.x*0.5f;
			// The centre offset is projected onto each box axis and clamped to the half size; any
			// clamp means the centre lies outside the box.
			sph_pos.x = Vector3.Dot(sphCenterToBoxCenter, b2wMatrix.GetColumn3(0));

			if (sph_pos.x < -boxsize.x) {
				sph_pos.x=-boxsize.x;
				outside_ctr=true;
			}
			if (sph_pos.x > boxsize.x) {
				sph_pos.x=boxsize.x;
				outside_ctr=true;
			}

			boxsize.y = box2.size.y*0.5f;
			sph_pos.y = Vector3.Dot(sphCenterToBoxCenter, b2wMatrix.GetColumn3(1));

			if (sph_pos.y < -boxsize.y) {
				sph_pos.y=-boxsize.y;
				outside_ctr=true;
			}
			if (sph_pos.y > boxsize.y) {
				sph_pos.y=boxsize.y;
				outside_ctr=true;
			}

			boxsize.z = box2.size.z*0.5f;
			sph_pos.z = Vector3.Dot(sphCenterToBoxCenter, b2wMatrix.GetColumn3(2));

			if (sph_pos.z < -boxsize.z) {
				sph_pos.z=-boxsize.z;
				outside_ctr=true;
			}
			if (sph_pos.z > boxsize.z) {
				sph_pos.z=boxsize.z;
				outside_ctr=true;
			}
			
			if (!outside_ctr) {
				// centre of sphere1 is inside box2:
				// find the face of box2 closest to it, its distance
				// gives the depth of penetration
				real = boxsize.x - Mathf.Abs(sph_pos.x);
				int planeId = 0;
				for (int i=1; i<3; i++)
				{
					float dTemp = boxsize[i] - Mathf.Abs(sph_pos[i]);
					if (dTemp<real)
					{
						real = dTemp;
						planeId = i;
					}
				}
				
				// generate contact point
				TFContactGeom contactGeom = new TFContactGeom(); 
				contactGeom.pos = sphere1.transform.position;
				contactGeom.normal = Vector3.zero;

				// The normal is the chosen face axis, signed toward the centre's side, then turned
				// into world space. The depth adds the radius so that the sphere is pushed fully
				// out through that face.
				contactGeom.normal[planeId] = sph_pos[planeId] > 0 ? 1 : -1;
				contactGeom.normal = b2wMatrix.MultiplyVector(contactGeom.normal);

				contactGeom.depth = real + sphere1.radius;
				contacts.Add(contactGeom);
				return 1;
			}

			// Outside the box, the clamped point is the box point nearest the centre, and the
			// depth is the radius minus its distance. With unit axes, half size 1, centre at x 1.5
			// and radius 1, the depth is 0.5.
			Vector3 closestPoint = b2wMatrix.MultiplyVector(sph_pos);
			Vector3 betweenSphereCenterAndPlanePos =  sphCenterToBoxCenter - closestPoint;

			real = sphere1.radius - betweenSphereCenterAndPlanePos.magnitude;
			// A distance equal to the radius still yields a contact of depth 0.
			if (real < 0) return 0;

			TFContactGeom contact = new TFContactGeom();
			contact.pos = closestPoint + box2.transform.position;
			contact.normal = betweenSphereCenterAndPlanePos.normalized;
			contact.depth = real;
			contacts.Add(contact);
			return 1;
		}

        public override Bounds GetBounds(Matrix4x4 worldToTriMesh) {
            // Only the centre is mapped into the given space; the cube with a side of twice the
            // radius is not scaled or rotated with it.
            var localToTriMeshTransform = worldToTriMesh * transform.localToWorldMatrix;
            float diameter = radius * 2;
            return new Bounds(localToTriMeshTransform.MultiplyPoint(Vector3.zero), new Vector3(diameter, diameter, diameter));
        }
	}
}
