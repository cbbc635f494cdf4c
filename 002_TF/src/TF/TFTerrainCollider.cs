/*
 * Collides boxes, spheres and wheels against a heightfield terrain. Each query finds the grid
 * cells under the other collider's bounds. If the bounds centre lies below the surface, it reports
 * a single downward contact. Otherwise it splits each cell into two triangles, hands them to the
 * triangle-mesh routines and sums their contact counts. The dispatch switches are static and
 * filled on the first Awake; the per-cell vertex and id arrays belong to the instance and are
 * overwritten for every cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TF {
	public class TFTerrainCollider : TFCollider {
		static TFCollider.CanHandleCollisionSwitch canHandleCollisionSwtich = null;
		static TFCollider.CollideSwitch collideSwitch = null; 

		public TFTerrainData terrainData;

		[NonSerialized]
		internal Vector3 worldScale = Vector3.one;
		[NonSerialized]
		Vector3[] dvl = new Vector3[3];
		[NonSerialized]
        Vector3[] dvr = new Vector3[3];
		[NonSerialized]
		ushort[] idl = new ushort[3];
        [NonSerialized]
        ushort[] idr = new ushort[3];

		public override void InitAfterResetScales() {
			base.InitAfterResetScales();

			if(worldScale.HasScale()) {
				Debug.LogError("Terrain Has Scale");
			}
		}


		public override void Awake() {
			base.Awake();

			if(canHandleCollisionSwtich == null) {
				canHandleCollisionSwtich = new CanHandleCollisionSwitch()
						.Case<TFBoxCollider>(other => true)
						.Case<TFSphereCollider>(other => true)
						.Case<TFWheelCollider>(other => true)
						.Default(false);
				collideSwitch = new CollideSwitch()
						.Case<TFBoxCollider>((a, b, contactGeoms) => TFTerrainCollider.dCollideTerrainBox((TFTerrainCollider)a, (TFBoxCollider)b, contactGeoms))
						.Case<TFSphereCollider>((a, b, contactGeoms) => TFTerrainCollider.dCollideTerrainSphere((TFTerrainCollider)a, (TFSphereCollider)b, contactGeoms))
						.Case<TFWheelCollider>((a, b, contactGeoms) => TFTerrainCollider.dCollideTerrainWheel((TFTerrainCollider)a, (TFWheelCollider)b, contactGeoms))
						.Default(0);
			}

		}

		private ushort getId(int x, int z) {
			// Packs the low 8 bits of x and z into one id: x 3 and z 5 give 0x0305, which is 773.
			// Coordinates 256 apart share an id.
			return (ushort)(((x & 0xFF) << 8) + (z & 0xFF));
		}

		void getTwoTriangles(int x, int z, Vector3[] dvl, Vector3[] dvr, ushort[] idl, ushort[] idr) {
			Vector3 v0, v1, v2, v3;
            
		    float nodeLength = terrainData.nodeLength;

			// Corners in world space: v0 at (x,z), v1 at (x+1,z), v2 at (x,z+1) and v3 at
			// (x+1,z+1), with heights read from map row z.
			v0 = transform.TransformPoint(new Vector3(x*nodeLength, terrainData.GetHeight(x, z), z*nodeLength));
		    v1 = transform.TransformPoint(new Vector3((x+1)*nodeLength, terrainData.GetHeight(x+1, z), z*nodeLength));
		    v2 = transform.TransformPoint(new Vector3(x*nodeLength, terrainData.GetHeight(x, z+1), (z+1)*nodeLength));
		    v3 = transform.TransformPoint(new Vector3((x+1)*nodeLength, terrainData.GetHeight(x+1, z+1), (z+1)*nodeLength));

		    // Both triangles share the v1–v2 diagonal, the same split GetHeight(float, float) uses
		    // when it interpolates.
		    dvl[0] = v0;
		    dvl[1] = v2;
		    dvl[2] = v1;

		    dvr[0] = v1;
		    dvr[1] = v2;
		    dvr[2] = v3;

		    // Ids follow the same corner order as the vertices, so idl[i] labels dvl[i].
		    idl[0] = getId(x, z);
		    idl[1] = getId(x, z+1);
		    idl[2] = getId(x+1, z);
        
		    idr[0] = getId(x+1, z);
		    idr[1] = getId(x, z+1);
		    idr[2] = getId(x+1, z+1);
		}

        int collideTerrainUnitSphere(TFSphereCollider sphere, int x, int z, List<TFContactGeom> contactGeoms) {
			int s=0;
            
			// Set up the vertices
			getTwoTriangles(x, z, 
				dvl, dvr, 
				idl, idr);

			// Triangle index 0 is the left triangle and 1 the right; s is passed by reference and
			// returned as the cell's count.
			TFTrimeshCollider.dCollideSTL(dvl, 0, sphere, contactGeoms, ref s);
			TFTrimeshCollider.dCollideSTL(dvr, 1, sphere, contactGeoms, ref s);
        
			return s;
        }

		int collideTerrainUnitBox(int x, int z, TFTrimeshCollider.TrimeshBoxColliderData cData) {
			int s = 0;

			// Set up the vertices
			getTwoTriangles(x, z, 
				dvl, dvr, 
				idl, idr);

			int sl = cData.TestCollisionForSingleTriangle(s, 0, dvl);
			// The right triangle's test starts at the count after the left one, s + sl, and the
			// cell returns the sum.
			int sr = cData.TestCollisionForSingleTriangle(s+sl, 1, dvr);

			s = sl+sr;
			return s;
		}


		
        int collideTerrainUnitWheel(List<uint> collidedSegments, TFWheelCollider wheel, int x, int z, List<TFContactGeom> contactGeoms, ref int saving) {
			int s = 0;

			// Set up the vertices
			getTwoTriangles(x, z, 
			                dvl, dvr, 
			                idl, idr);

			// collidedSegments and saving come from the caller and carry across all cells of one
			// query.
			s += TFTrimeshCollider.dCollideWTL(dvl, idl, collidedSegments, wheel, contactGeoms, ref saving);
			s += TFTrimeshCollider.dCollideWTL(dvr, idr, collidedSegments, wheel, contactGeoms, ref saving);

			return s;
        }

		/// <summary>
		/// Bounds are taken in terrain-local space. The max index is +1 so the exclusive loops
		/// cover the partly overlapped last cell. Example: nodeLength 2 and x from 3 to 5 give
		/// cells 1 and 2. The range is kept to the grid's cells, 0 to width - 2 and height - 2.
		/// </summary>
		void getMinMax(TFCollider b, out Bounds bounds, out int nMinX, out int nMaxX, out int nMinZ, out int nMaxZ) {

			bounds = b.GetBounds(transform.worldToLocalMatrix);
            
			float nodeLength = terrainData.nodeLength;
			nMinX = Mathf.Max(0, Mathf.FloorToInt(bounds.min.x/nodeLength));
			nMaxX = Mathf.Min(terrainData.heightMap.width - 1, Mathf.FloorToInt(bounds.max.x/nodeLength) + 1);
			nMinZ = Mathf.Max(0, Mathf.FloorToInt(bounds.min.z/nodeLength));
			nMaxZ = Mathf.Min(terrainData.heightMap.height - 1, Mathf.FloorToInt(bounds.max.z/nodeLength) + 1);
		}

		/// <summary>
		/// If the bounds centre lies below the surface, one contact along -up is reported. Its
		/// depth is capped at the body's height. Callers then skip the per-triangle tests. A centre
		/// off the grid has no surface under it.
		/// </summary>
		bool testDeepPenetration(TFCollider b, Bounds bounds, List<TFContactGeom> contactGeoms) {
			float nodeLength = terrainData.nodeLength;
			// A centre beyond the grid's last full cell is rejected, because GetHeight reads the
			// next node along each axis.
			if(bounds.center.x < 0 || bounds.center.z < 0 || bounds.center.x >= (terrainData.heightMap.width - 1)*nodeLength || bounds.center.z >= (terrainData.heightMap.height - 1)*nodeLength)
				return false;
			// The bounds and GetHeight both work in terrain-local space, so this difference is how
			// far the centre lies below the surface.
			float maxDepth = terrainData.GetHeight(bounds.center.x, bounds.center.z)-bounds.center.y;
			if(maxDepth > 0) {
				TFContactGeom contactGeom = new TFContactGeom();
				// Example: a centre 5 below the surface with bounds height 2 gives depth 2.
				contactGeom.depth = Mathf.Min(maxDepth, bounds.size.y);
				contactGeom.pos = b.transform.position;
				contactGeom.normal = -transform.up;
				contactGeoms.Add(contactGeom);

				return true;
			}

			return false;
		}

		public static int dCollideTerrainSphere(TFTerrainCollider terrain, TFSphereCollider sphere, List<TFContactGeom> contactGeoms) {
			Bounds bounds;
			int nMinX;
			int nMaxX;
			int nMinZ;
			int nMaxZ;
			terrain.getMinMax(sphere, out bounds, out nMinX, out nMaxX, out nMinZ, out nMaxZ);
			if(terrain.testDeepPenetration(sphere, bounds, contactGeoms)) return 1;

			int nContactCount = 0;
			for(int x=nMinX; x<nMaxX; x++) {
				for(int z=nMinZ; z<nMaxZ; z++) {
					nContactCount += terrain.collideTerrainUnitSphere(sphere, x, z, contactGeoms);
				}
			}
        
			return nContactCount;
		}

		public static int dCollideTerrainBox(TFTerrainCollider terrain, TFBoxCollider box, List<TFContactGeom> contactGeoms) {
			Bounds bounds;
			int nMinX;
			int nMaxX;
			int nMinZ;
			int nMaxZ;

			terrain.getMinMax(box, out bounds, out nMinX, out nMaxX, out nMinZ, out nMaxZ);

			if(terrain.testDeepPenetration(box, bounds, contactGeoms)) return 1;

			// The box context is set up once with the box and the contact list, and every cell
			// shares it.
			TFTrimeshCollider.TrimeshBoxColliderData cData = new TFTrimeshCollider.TrimeshBoxColliderData();
			cData.SetupInitialContext(box, contactGeoms);

			int nContactCount = 0;
			for(int x=nMinX; x<nMaxX; x++) {
				for(int z=nMinZ; z<nMaxZ; z++) {
					nContactCount += terrain.collideTerrainUnitBox(x, z, cData);
				}
			}

			return nContactCount;
		}
		
		public static int dCollideTerrainWheel(TFTerrainCollider terrain, TFWheelCollider wheel, List<TFContactGeom> contactGeoms) {
			Bounds bounds;
			int nMinX;
			int nMaxX;
			int nMinZ;
			int nMaxZ;
			terrain.getMinMax(wheel, out bounds, out nMinX, out nMaxX, out nMinZ, out nMaxZ);

			if(terrain.testDeepPenetration(wheel, bounds, contactGeoms)) return 1;

			// The static segment list is emptied for each query, so entries from an earlier query
			// are not seen.
			TFWheelCollider.s_collidedSegments.Clear();

			int nContactCount = 0;
			int saving = 0;
			for(int x=nMinX; x<nMaxX; x++) {
				for(int z=nMinZ; z<nMaxZ; z++) {
					nContactCount += terrain.collideTerrainUnitWheel(TFWheelCollider.s_collidedSegments, wheel, x, z, contactGeoms, ref saving);
				}
			}
        
			return nContactCount;
		}

		public override bool CanHandleCollision(TFCollider other)
		{
			return canHandleCollisionSwtich.Switch(other);
		}
		
		public override int Collide(TFCollider other, List<TFContactGeom> contactGeoms)
		{
			// The terrain is passed as the first argument, so each case casts it to
			// TFTerrainCollider.
			return collideSwitch.Switch(this, other, contactGeoms);
		}
	}
}
