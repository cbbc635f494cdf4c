using System;
using System.Collections.Generic;
using UnityEngine;

namespace TF {
	/// <summary>
	/// Triangle-mesh collider that tests boxes, spheres and wheels against the triangles of its
	/// TFTrimeshData that their bounds touch. The per-triangle tests are shared with
	/// TFTerrainCollider. Triangles face Cross(t1-t0, t2-t0); normals point from the other collider
	/// toward this one.
	/// </summary>
	public class TFTrimeshCollider : TFCollider {
		static TFCollider.CanHandleCollisionSwitch canHandleCollisionSwtich = null;
		static TFCollider.CollideSwitch collideSwitch = null;

		public TFTrimeshData trimeshData;

		/// <summary>
		/// Set by TFResetScale, which leaves the transform unscaled: the mesh is scaled by it.
		/// </summary>
		[NonSerialized]
		internal Vector3 worldScale = Vector3.one;
		[NonSerialized]
		Matrix4x4 meshToWorld;
		[NonSerialized]
		Vector3[] tv = new Vector3[3];
		[NonSerialized]
		ushort[] tid = new ushort[3];

		public override void Awake() {
			base.Awake();

			if(canHandleCollisionSwtich == null) {
				canHandleCollisionSwtich = new CanHandleCollisionSwitch()
						.Case<TFBoxCollider>(other => true)
						.Case<TFSphereCollider>(other => true)
						.Case<TFWheelCollider>(other => true)
						.Default(false);
				collideSwitch = new CollideSwitch()
						.Case<TFBoxCollider>((a, b, contactGeoms) => TFTrimeshCollider.dCollideTrimeshBox((TFTrimeshCollider)a, (TFBoxCollider)b, contactGeoms))
						.Case<TFSphereCollider>((a, b, contactGeoms) => TFTrimeshCollider.dCollideTrimeshSphere((TFTrimeshCollider)a, (TFSphereCollider)b, contactGeoms))
						.Case<TFWheelCollider>((a, b, contactGeoms) => TFTrimeshCollider.dCollideTrimeshWheel((TFTrimeshCollider)a, (TFWheelCollider)b, contactGeoms))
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

		/// <summary>
		/// The triangles whose cells the other collider's bounds, taken in mesh space, touch.
		/// </summary>
		List<int> getTouched(TFCollider b) {
			meshToWorld = transform.localToWorldMatrix * Matrix4x4.TRS(Vector3.zero, Quaternion.identity, worldScale);
			return trimeshData.GetTouchedPrimitives(b.GetBounds(meshToWorld.inverse));
		}

		/// <summary>
		/// Triangle t in world space, its vertex ids in tid. Both arrays are reused.
		/// </summary>
		Vector3[] getTriangle(int t) {
			TFTrimeshData.Triangle tri = trimeshData.triangles[t];
			tid[0] = tri.i0;
			tid[1] = tri.i1;
			tid[2] = tri.i2;
			for(int i=0; i<3; i++) tv[i] = meshToWorld.MultiplyPoint(trimeshData.vertices[tid[i]]);
			return tv;
		}

		public static int dCollideTrimeshSphere(TFTrimeshCollider trimesh, TFSphereCollider sphere, List<TFContactGeom> contactGeoms) {
			int n = 0;
			foreach(int t in trimesh.getTouched(sphere)) dCollideSTL(trimesh.getTriangle(t), t, sphere, contactGeoms, ref n);
			return n;
		}

		public static int dCollideTrimeshBox(TFTrimeshCollider trimesh, TFBoxCollider box, List<TFContactGeom> contactGeoms) {
			TrimeshBoxColliderData cData = new TrimeshBoxColliderData();
			cData.SetupInitialContext(box, contactGeoms);
			int n = 0;
			foreach(int t in trimesh.getTouched(box)) n += cData.TestCollisionForSingleTriangle(n, t, trimesh.getTriangle(t));
			return n;
		}

		public static int dCollideTrimeshWheel(TFTrimeshCollider trimesh, TFWheelCollider wheel, List<TFContactGeom> contactGeoms) {
			// Shared by all wheels, so one query's edges don't carry over to the next.
			TFWheelCollider.s_collidedSegments.Clear();
			int n = 0;
			int saving = 0;
			foreach(int t in trimesh.getTouched(wheel)) n += dCollideWTL(trimesh.getTriangle(t), trimesh.tid, TFWheelCollider.s_collidedSegments, wheel, contactGeoms, ref saving);
			return n;
		}

		static Vector3 normalOf(Vector3[] tri) {
			return Vector3.Cross(tri[1]-tri[0], tri[2]-tri[0]).normalized;
		}

		/// <summary>
		/// True when p projects inside the triangle (edges included).
		/// </summary>
		static bool inside(Vector3[] tri, Vector3 n, Vector3 p) {
			for(int i=0; i<3; i++) {
				if(Vector3.Dot(Vector3.Cross(n, tri[(i+1)%3]-tri[i]), p-tri[i]) < 0) return false;
			}
			return true;
		}

		static Vector3 closestOnTriangle(Vector3[] tri, Vector3 n, Vector3 p) {
			if(inside(tri, n, p)) return p - n*Vector3.Dot(p-tri[0], n);
			Vector3 best = tri[0];
			for(int i=0; i<3; i++) {
				Vector3 ab = tri[(i+1)%3]-tri[i];
				Vector3 q = tri[i] + ab*Mathf.Max(0, Mathf.Min(1, Vector3.Dot(p-tri[i], ab)/ab.sqrMagnitude));
				if((q-p).sqrMagnitude < (best-p).sqrMagnitude) best = q;
			}
			return best;
		}

		static int addContact(List<TFContactGeom> contactGeoms, Vector3 pos, Vector3 normal, float depth, int id) {
			if(depth <= 0) return 0;
			TFContactGeom contactGeom = new TFContactGeom();
			contactGeom.pos = pos;
			contactGeom.normal = normal;
			contactGeom.depth = depth;
			contactGeom.side2 = id;
			contactGeoms.Add(contactGeom);
			return 1;
		}

		/// <summary>
		/// Sphere against triangle id. While the centre projects inside the triangle the face normal
		/// is used, the centre counting up to a radius behind the face; otherwise the direction to
		/// the closest point of the edges. count grows by the contacts added.
		/// </summary>
		public static void dCollideSTL(Vector3[] triangle, int id, TFSphereCollider sphere, List<TFContactGeom> contactGeoms, ref int count) {
			Vector3 c = sphere.transform.position;
			Vector3 n = normalOf(triangle);
			Vector3 p = closestOnTriangle(triangle, n, c);
			bool face = inside(triangle, n, c);
			float dist = face ? Vector3.Dot(c-triangle[0], n) : (p-c).magnitude;
			if(dist <= -sphere.radius) return;
			count += addContact(contactGeoms, p, face ? -n : (p-c)/dist, sphere.radius-dist, id);
		}

		/// <summary>
		/// Wheel against a triangle whose vertex ids are ids: the triangle's plane within its area,
		/// then each edge not yet in collidedSegments (saving counts the edges skipped). Returns the
		/// number of contacts.
		/// </summary>
		public static int dCollideWTL(Vector3[] triangle, ushort[] ids, List<uint> collidedSegments, TFWheelCollider wheel, List<TFContactGeom> contactGeoms, ref int saving) {
			int start = contactGeoms.Count;
			int count = wheel.CollideWithPlane(new Plane(normalOf(triangle), triangle[0]), contactGeoms, triangle);
			// CollideWithPlane points its normals from the plane to the wheel: turn them toward this.
			for(int i=start; i<start+count; i++) {
				TFContactGeom contactGeom = contactGeoms[i];
				contactGeom.normal = -contactGeom.normal;
				contactGeoms[i] = contactGeom;
			}
			for(int i=0; i<3; i++) {
				int j = (i+1)%3;
				uint segment = ids[i] < ids[j] ? ((uint)ids[i] << 16) | ids[j] : ((uint)ids[j] << 16) | ids[i];
				if(collidedSegments.Contains(segment)) {
					saving++;
					continue;
				}
				collidedSegments.Add(segment);
				count += wheel.CollideWithSegment(triangle[i], triangle[j], contactGeoms);
			}
			return count;
		}

		/// <summary>
		/// Box against single triangles: a separating-axis test over the triangle normal, the box's
		/// axes and the 9 edge cross products. The axis of least penetration among those facing out
		/// of the triangle gives normal and depth, so inner edges of a surface push nothing sideways.
		/// Contacts: box corners below the triangle plane that project inside it, triangle corners
		/// inside the box, else the triangle point closest to the box centre.
		/// </summary>
		public class TrimeshBoxColliderData {
			List<TFContactGeom> contactGeoms;
			int start;
			Vector3 center;
			Vector3 half;
			Vector3[] axes = new Vector3[3];
			Vector3[] corners = new Vector3[8];

			public void SetupInitialContext(TFBoxCollider box, List<TFContactGeom> contactGeoms) {
				this.contactGeoms = contactGeoms;
				start = contactGeoms.Count;
				Matrix4x4 m = box.transform.localToWorldMatrix;
				center = box.transform.position;
				for(int i=0; i<3; i++) {
					axes[i] = m.GetColumn3(i).normalized;
					half[i] = box.size[i]*0.5f*m.GetColumn3(i).magnitude;
				}
				for(int i=0; i<8; i++) {
					corners[i] = m.MultiplyPoint(Vector3.Scale(box.size, new Vector3((i&1)-0.5f, ((i>>1)&1)-0.5f, ((i>>2)&1)-0.5f)));
				}
			}

			/// <summary>
			/// offset is the count of contacts the caller has from earlier triangles; they are already
			/// in the list, where a contact at the same point is merged, the deeper one kept.
			/// </summary>
			public int TestCollisionForSingleTriangle(int offset, int id, Vector3[] triangle) {
				Vector3 n = normalOf(triangle);
				Vector3 axis = n;
				float depth = float.MaxValue, hi = 0, lo = 0;
				for(int k=0; k<13; k++) {
					Vector3 L = k == 0 ? n : k < 4 ? axes[k-1] : Vector3.Cross(triangle[((k-4)/3+1)%3]-triangle[(k-4)/3], axes[(k-4)%3]);
					if(L.sqrMagnitude < 1e-12f) continue;
					L.Normalize();
					if(Vector3.Dot(L, n) < 0) L = -L;
					float r = half.x*Mathf.Abs(Vector3.Dot(axes[0], L)) + half.y*Mathf.Abs(Vector3.Dot(axes[1], L)) + half.z*Mathf.Abs(Vector3.Dot(axes[2], L));
					float c = Vector3.Dot(center, L);
					float tmin = float.MaxValue, tmax = float.MinValue;
					for(int i=0; i<3; i++) {
						float d = Vector3.Dot(triangle[i], L);
						tmin = Mathf.Min(tmin, d);
						tmax = Mathf.Max(tmax, d);
					}
					if(tmin > c+r || tmax < c-r) return 0;
					// Pushing the box out along L takes tmax - (c - r).
					if(Vector3.Dot(L, n) > 0.5f && tmax-c+r < depth) {
						depth = tmax-c+r;
						axis = L;
						hi = tmax;
						lo = c-r;
					}
				}

				int count = 0, found = 0;
				float planeD = Vector3.Dot(triangle[0], n);
				for(int i=0; i<8; i++) {
					if(Vector3.Dot(corners[i], n) < planeD && inside(triangle, n, corners[i])) {
						count += add(corners[i], axis, hi-Vector3.Dot(corners[i], axis), id);
						found++;
					}
				}
				for(int i=0; i<3; i++) {
					Vector3 d = triangle[i]-center;
					if(Mathf.Abs(Vector3.Dot(d, axes[0])) <= half.x && Mathf.Abs(Vector3.Dot(d, axes[1])) <= half.y && Mathf.Abs(Vector3.Dot(d, axes[2])) <= half.z) {
						count += add(triangle[i], axis, Vector3.Dot(triangle[i], axis)-lo, id);
						found++;
					}
				}
				if(found == 0) count = add(closestOnTriangle(triangle, n, center), axis, depth, id);
				return count;
			}

			int add(Vector3 pos, Vector3 axis, float depth, int id) {
				for(int i=start; i<contactGeoms.Count; i++) {
					if((contactGeoms[i].pos-pos).sqrMagnitude < 1e-8f) {
						if(depth > contactGeoms[i].depth) {
							TFContactGeom contactGeom = contactGeoms[i];
							contactGeom.normal = -axis;
							contactGeom.depth = depth;
							contactGeoms[i] = contactGeom;
						}
						return 0;
					}
				}
				return addContact(contactGeoms, pos, -axis, depth, id);
			}
		}
	}
}
