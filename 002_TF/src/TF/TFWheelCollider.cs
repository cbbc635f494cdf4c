/*
 * A torus collider, shaped as GenerateMesh builds it: a ring of radius r in the local XY plane,
 * with a tube of radius s, around the local forward axis. On reset it sets any attached mass to a
 * torus, can build a render mesh, and sizes a broad-phase sphere to r + s. Collisions are
 * dispatched through two static type switches built once in Awake. Planes get a dedicated wheel
 * test. Spheres, wheels, boxes and rays are handled by placing shared hidden sphere helpers of
 * radius r + s at the wheel centre and calling sphere routines. The contact tests append
 * TFContactGeom entries and return how many contacts they produced.
 */
namespace TF
{
	using UnityEngine;
	using System.Collections.Generic;

	/*! \brief WheelCollider is wrapper around a Torus collider.

	*/
	public class TFWheelCollider : TFCollider
	{
		public float    r = 0.5f;
		public float    s = 0.1f;
		public bool     generateMesh = true;
		
		/// <summary>
		/// The value is passed as density or as total mass depending on the mode; any other mode
		/// leaves the mass unchanged.
		/// </summary>
		public override void InitAfterResetScales ()
		{
			base.InitAfterResetScales ();
			
			var _massBehaviour = gameObject.GetComponent<TFMassBehaviour>();
			
			if (_massBehaviour != null)
			{
				switch (_massBehaviour.computeMode)
				{
				case TFMassBehaviour.ComputeMode.ValueIsDensity:
					_massBehaviour.mass.SetTorus(_massBehaviour.value, 2, this.r, this.s);
					break;
				case TFMassBehaviour.ComputeMode.ValueIsFinalMass:
					_massBehaviour.mass.SetTorusTotal(_massBehaviour.value, 2, this.r, this.s);
					break;
				}
			}
			
			// generate actual mesh
			
			if(generateMesh)
				GenerateMesh(40,20,null);
			
			// init broadphase boudning volume 
			
			SphereCollider _broadPhaseSphere = gameObject.GetComponent<SphereCollider>();
			// r + s is the distance from the centre to the torus's outermost point, so this sphere
			// encloses it.
			if (_broadPhaseSphere!= null)
			{
				_broadPhaseSphere.radius = (r+s);
			}
		}

		/// <summary>
		/// Shared by all wheels; each collision call overwrites their position and radius, so their
		/// state is only valid during that call.
		/// </summary>
		private static TFSphereCollider sphereColliderA = null;
		private static TFSphereCollider sphereColliderB = null;
		
		public override void Awake()
		{
			base.Awake();
			
			// create 2 sphere colliders 
			
			if(sphereColliderA == null)
			{
				GameObject gaA = new GameObject("WheelHelperA");
				gaA.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
				gaA.transform.parent = Singleton<TFEngine>.Instance.transform;
				
				SphereCollider _sphereCollider = gaA.AddComponent<SphereCollider>();
				_sphereCollider.enabled = false;
				
				sphereColliderA = gaA.AddComponent<TFSphereCollider>();
				sphereColliderA.enabled = false;
				
				GameObject gaB = new GameObject("WheelHelperB");
				gaB.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
				gaB.transform.parent = Singleton<TFEngine>.Instance.transform;
				
				_sphereCollider = gaB.AddComponent<SphereCollider>();
				_sphereCollider.enabled = false;
				
				sphereColliderB = gaB.AddComponent<TFSphereCollider>();
				sphereColliderB.enabled = false;
			}

			// Types not listed fall through to Default(false), so they never collide with a wheel.
			if(canHandleCollisionSwtich==null)
			{
				canHandleCollisionSwtich = 
					new CanHandleCollisionSwitch()
						.Case<TFPlaneCollider>(other => true)
						.Case<TFSphereCollider>(other => true)
						.Case<TFWheelCollider>(other => true)
						.Case<TFBoxCollider>(other => true)
						.Case<TFRayCollider>(other => true)
						.Default(false);
			}
			if(collideSwitch==null)
			{
				collideSwitch =
					new CollideSwitch()
						.Case<TFPlaneCollider>((a,b,contactGeoms) =>
							((TFWheelCollider)a).CollideWithPlane(((TFPlaneCollider)b).GetPlane(), contactGeoms, null)
						)
						.Case<TFSphereCollider>((a,b,contactGeoms) =>
							FakeCollideWheelSphere((TFWheelCollider)a, (TFSphereCollider)b,contactGeoms)
						)
						.Case<TFWheelCollider>((a,b,contactGeoms) =>
							FakeCollideWheelWheel((TFWheelCollider)a, (TFWheelCollider)b, contactGeoms)
						)
						.Case<TFBoxCollider>((a,b,contactGeoms) =>
							FakeCollideWheelBox((TFWheelCollider)a,(TFBoxCollider)b, contactGeoms)
						)
						.Case<TFRayCollider>((a,b,contactGeoms) =>
							FakeCollideWheelRay((TFWheelCollider)a,(TFRayCollider)b,contactGeoms)
						)
						.Default(0);
			}
		}
		
		/// <summary>
		/// Treats the ray as a segment of b.length along the ray's forward direction.
		/// </summary>
		private int CollideWithRay ( TFRayCollider b, List<TFContactGeom> contactGeoms )
		{
			return CollideWithSegment (b.transform.position, b.transform.position + b.transform.forward * b.length, contactGeoms);
		}
		
		internal static List<uint> s_collidedSegments = new List<uint> ();
		
		/// <summary>
		/// Approximates the wheel by its enclosing sphere, so contacts come from the sphere's
		/// surface rather than the torus surface.
		/// </summary>
		private static int FakeCollideWheelSphere( TFWheelCollider a, TFSphereCollider b, List<TFContactGeom> contactGeoms )
		{
			sphereColliderA.transform.position = a.transform.position;
			sphereColliderA.radius = a.r+a.s;
			
			return sphereColliderA.CollideWithSphere( b, contactGeoms );
		}
		
		private static int FakeCollideWheelRay( TFWheelCollider a, TFRayCollider b, List<TFContactGeom> contactGeoms )
		{
			sphereColliderA.transform.position = a.transform.position;
			sphereColliderA.radius = a.r+a.s;
			
			return sphereColliderA.CollideWithRay(b,contactGeoms);

		}
		
		/// <summary>
		/// Both wheels are replaced by their enclosing spheres, using the two separate helpers.
		/// </summary>
		private static int FakeCollideWheelWheel( TFWheelCollider a, TFWheelCollider b, List<TFContactGeom> contactGeoms )
		{
			sphereColliderA.transform.position = a.transform.position;
			sphereColliderA.radius = a.r+a.s;
			sphereColliderB.transform.position = b.transform.position;
			sphereColliderB.radius = b.r+b.s;
			
			return sphereColliderA.CollideWithSphere( sphereColliderB, contactGeoms );
		}
		
		
		private static int FakeCollideWheelBox( TFWheelCollider a, TFBoxCollider b, List<TFContactGeom> contactGeoms )
		{
			sphereColliderA.transform.position = a.transform.position;
			sphereColliderA.radius = a.r+a.s;
			
			return TFSphereCollider.dCollideSphereBox (sphereColliderA, b, contactGeoms);
		}

		/// <summary>
		/// Below this length, the two projected axle points in CollideWithPlane are treated as
		/// coinciding.
		/// </summary>
		const float fEPSILON = 1e-9f;
		
		static TFCollider.CanHandleCollisionSwitch canHandleCollisionSwtich = null;
		static TFCollider.CollideSwitch collideSwitch = null;
		
		public override bool CanHandleCollision(TFCollider other)
		{
			return canHandleCollisionSwtich.Switch(other);
		}
		
		public override int Collide (TFCollider other, List<TFContactGeom> contactGeoms)
		{
			return collideSwitch.Switch(this, other, contactGeoms);
		}
		
		/// <summary>
		/// Uses Unity's plane form n·p + distance = 0 to solve for t along the ray. With a plane of
		/// normal up and distance 0, and a ray from (0,2,0) pointing down, t = (0 - 2) / -1 = 2, so
		/// pos becomes (0,0,0). The method returns false, leaving pos untouched, when the ray is
		/// parallel to the plane or the hit lies behind its origin.
		/// </summary>
		public static bool findIntersectionPlaneRay(Ray ray, Plane plane, ref Vector3 pos)
		{
			float fDist = -plane.distance - Vector3.Dot(plane.normal, ray.origin);
			float fBottom = Vector3.Dot(plane.normal, ray.direction);
			if( fBottom == 0 )
				return false;
			
			fDist /= fBottom;
			if(fDist < 0)
				return false;
			
			pos = ray.origin + fDist * ray.direction;
			
			return true;
		}
		
		/// <summary>
		/// For each edge, builds a plane through the edge whose normal is cross(normal, edge) and
		/// requires p to be on its non-negative side, so points on an edge count as inside. The
		/// vertex order must make those normals point into the triangle; with the opposite order,
		/// every interior point fails.
		/// </summary>
		private bool inside(Vector3[] triangle, Vector3 normal, Vector3 p)
		{
			const float positive_test = 0;
			
			// Check if a point is within a triangular area
			Vector3 _a = triangle[1] - triangle[0];
			Plane _pl = new Plane(Vector3.Cross(normal, _a).normalized, triangle[0]);
			
			if (_pl.GetDistanceToPoint (p) < positive_test)
				return false;
			
			Vector3 _b = triangle[2] - triangle[1];
			Plane _pl2 = new Plane(Vector3.Cross(normal, _b).normalized, triangle[1]);
			
			if (_pl2.GetDistanceToPoint (p) < positive_test)
				return false;
			
			Vector3 _c = triangle[0] - triangle[2];
			Plane _pl3 = new Plane(Vector3.Cross(normal, _c).normalized, triangle[2]);
			
			if (_pl3.GetDistanceToPoint (p) < positive_test)
				return false;
			
			return true;
		}
		
		/// <summary>
		/// For a segment, returns the endpoint distance when C projects beyond either end, and
		/// otherwise |AB × AC| / |AB|. With A(0,0,0) and B(2,0,0), C(1,1,0) gives 1, while C(3,1,0)
		/// lies past B and gives √2.
		/// </summary>
		private float lineToPointDistance(Vector3 segA, Vector3 segB, Vector3 pointC, bool isSegment)
		{
			if(isSegment)
			{
				if( Vector3.Dot(segB - segA, pointC - segA) < 0 )
					return (pointC - segA).magnitude;
				
				if( Vector3.Dot(segA - segB, pointC - segB) < 0 )
					return (pointC - segB).magnitude;
			}
			
			return Mathf.Abs(Vector3.Cross(segB - segA, pointC - segA).magnitude / (segB - segA).magnitude);
		}

		internal int CollideWithSegment(Vector3 segAW, Vector3 segBW, List<TFContactGeom> contactGeoms)
		{
			// A segment farther than r + s from the centre cannot touch the torus.
			if( this.lineToPointDistance(segAW, segBW, transform.position, true) < r+s)
			{
				var _segA = transform.InverseTransformPoint(segAW);
				var _segB = transform.InverseTransformPoint(segBW);

				Vector3   _bestPoint = new Vector3();
				int       _bestPrim = 0;
				var  _startVal = float.MaxValue;
				int i = 1000;
				
				// Samples the ring's centre line every 2π/100 radians and keeps the sample closest
				// to the segment; _bestPrim identifies that sample as 1000 plus its index.
				for(float _angle = 0; _angle  < 2*Mathf.PI; _angle += 2*Mathf.PI/100)
				{
					var _pointCinWheelSpace = new Vector3(Mathf.Cos(_angle),Mathf.Sin(_angle),0)*r;
					var _val = this.lineToPointDistance(_segA, _segB, _pointCinWheelSpace, true);
					
					if(_val < _startVal)
					{
						_startVal = _val;
						_bestPoint = _pointCinWheelSpace;
						_bestPrim = i;
					}
					i++;
				}
				
				if( _startVal < s)
				{
					TFContactGeom _contactGeom = new TFContactGeom();
					var _pointCinWheelWorld = transform.TransformPoint(_bestPoint);
					
					if(Singleton<TFEngine>.Instance.drawPhysics) {
						Vector3Extension.Draw(_pointCinWheelWorld, 0.1f, Color.black);
					}
					
					var _direction = (segBW-segAW).normalized; 
					// The contact position is the ring point projected onto the line through the
					// segment.
					_contactGeom.pos = _direction*Vector3.Dot(_pointCinWheelWorld-segAW,_direction) + segAW;
					
					// Only projections farther from the centre than r produce a contact, so a
					// segment touching the inner side of the tube returns 0.
					if((_contactGeom.pos - transform.position).magnitude>r)
					{
						_contactGeom.normal = ( _contactGeom.pos - _pointCinWheelWorld ).normalized;
						_contactGeom.depth = s-_startVal;
						_contactGeom.side1 = 0b1011;
						_contactGeom.side2 = _bestPrim;
						
						// Searches the list from the end for an entry with the same side2, so
						// repeated hits at one ring sample keep only the deepest contact.
						int i2 = contactGeoms.Count-1;
						while(i2 >= 0)
						{
							if(contactGeoms[i2].side2 == _bestPrim)
							{
								break;
							}
							i2--;
						}
						
						if(i2 >= 0)
						{
							if(_contactGeom.depth > contactGeoms[i2].depth)
							{
								contactGeoms[i2] = _contactGeom;
							}
						}
						else
						{
							contactGeoms.Add(_contactGeom);
							
							if(Singleton<TFEngine>.Instance.drawPhysics) {
								Debug.DrawLine(segAW, segBW, Color.white);
							}
						}

						return 1;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Projects the two axle ends (centre ± forward·s) onto the plane; the difference gives the
		/// axle's in-plane direction. Two cross products turn it into the in-wheel direction facing
		/// the plane. For a wheel standing upright on level ground, this comes out vertical, so the
		/// centre ± r·that direction includes the ring's lowest point. Each candidate below the
		/// shifted plane yields a contact at depth equal to its penetration, positioned s further
		/// along -normal. When a triangle is given, the candidate must also lie inside it.
		/// </summary>
		internal int CollideWithPlane(Plane plane, List<TFContactGeom> contactGeoms, Vector3[] triangle)
		{
			Vector3 a;
			Vector3 b;
			Vector3 c;
			Vector3 d;
			a = c = transform.position - (transform.forward)*s;
			b = d = (transform.position) + (transform.forward)*s;
			
			// The plane is a value copy, so this shift by s along the normal applies only here; it
			// makes the test measure the tube surface rather than its centre line.
			plane.distance -= s;
			
			findIntersectionPlaneRay( new Ray(a, -plane.normal), plane, ref c);
			findIntersectionPlaneRay( new Ray(b, -plane.normal), plane, ref d);
			
			Vector3 vHypoth = c - d;
			// When the axle is perpendicular to the plane, both ends project to the same point, so
			// the right axis is used instead.
			if( vHypoth.magnitude < fEPSILON )
			{
				b = d = transform.position + (transform.right)*s;
				findIntersectionPlaneRay( new Ray(b, -plane.normal), plane, ref d);
				vHypoth = c - d;
			}
			
			Vector3 _innerProduct = Vector3.Cross(plane.normal, vHypoth);
			vHypoth = Vector3.Cross(_innerProduct, transform.forward);
			vHypoth.Normalize();
			
			vHypoth*=r;
			
			int gCount = 0;
			for(int i = 0 ; i <3;i++)
			{
				Vector3 _candidatePoint = transform.position;
				switch(i)
				{
				case 0:
					break;
				case 1:
					_candidatePoint+=vHypoth;
					break;
				case 2:
					_candidatePoint-=vHypoth;
					break;
				}
				
				float _distance = -plane.GetDistanceToPoint(_candidatePoint);
				if(_distance > 0)
				{
					if(triangle == null || inside(triangle,plane.normal,_candidatePoint))
					{
						TFContactGeom _contactGeom = new TFContactGeom();
						
						_contactGeom.depth = _distance;
						_contactGeom.pos = _candidatePoint - plane.normal*s;
						_contactGeom.side1 = 0b1010;
						_contactGeom.normal = plane.normal;
						
						contactGeoms.Add(_contactGeom);

						gCount++;
					}
				}
			}
			
			return gCount;
		}
		
		/// <summary>
		/// Builds nR × nS vertices, where the vertex index is rstep·nS + sstep, and emits two
		/// triangles per vertex joining it to the next ring step. The default 40 × 20 gives 800
		/// vertices and 1600 triangles. The mesh is saved as an asset only when editor utilities
		/// are passed.
		/// </summary>
		public void GenerateMesh(int nR, int nS, ITFUtilsEditor utilsEditor)
		{
			MeshFilter _meshFilter = gameObject.GetComponent<MeshFilter>();
			if(_meshFilter == null)
				_meshFilter = gameObject.AddComponent<MeshFilter>();
			
			List<Vector3>     _vertices  = new List<Vector3>();
			List<int>       _primitives  = new List<int>();
			
			// The tube circle spans the radial direction and the local forward axis.
			Vector3 _sProj = Vector3.forward*s;
			
			for(int rstep = 0; rstep < nR; ++rstep)
			{
				var _teta   = 2*Mathf.PI*rstep/nR;
				var _center =  new Vector3(r*Mathf.Cos(_teta)
				                           ,r*Mathf.Sin(_teta)
				                           ,0.0f);
				
				var _dCircPos = _center.normalized*s;
				int startIndexIn = (rstep+0)%nR*nS;
				// The modulo joins the last ring step back to the first, closing the torus; (sstep
				// + 1) % nS does the same around the tube.
				int startIndexOut = (rstep+1)%nR*nS;
				
				for(int sstep = 0; sstep < nS; ++sstep)
				{
					var _teta2  = 2*Mathf.PI*sstep/nS;
					var _candidatePoint = _center 
						+ _dCircPos*Mathf.Cos(_teta2) 
							+ _sProj*Mathf.Sin(_teta2);
					
					_vertices.Add(_candidatePoint);
					_primitives.Add(startIndexIn + sstep);
					_primitives.Add(startIndexOut + (sstep+1)%nS);
					_primitives.Add(startIndexIn + (sstep+1)%nS);
					
					_primitives.Add(startIndexOut + (sstep+1)%nS);
					_primitives.Add(startIndexIn + sstep);
					_primitives.Add(startIndexOut + sstep);
				}
			}
			Mesh _mesh = new Mesh();
			
			_mesh.vertices = _vertices.ToArray();
			_mesh.triangles = _primitives.ToArray();
			_mesh.RecalculateNormals();
			if(utilsEditor != null) {
				utilsEditor.CreateAsset (_mesh, "assets/TheForce/drawstuff/meshes/torus.asset");
			}
			_meshFilter.mesh = _mesh;
		}
	}
}
