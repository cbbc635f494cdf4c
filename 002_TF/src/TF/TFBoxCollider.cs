using System;
using System.Collections.Generic;
using UnityEngine;

namespace TF
{
	/// <summary>
	/// A Box collider
	/// </summary>
	public class TFBoxCollider : TFCollider
	{
		/// <summary>
		/// Edge-axis separations are scaled by this before comparing, so an edge axis wins only if
		/// clearly shallower than the current face axis.
		/// </summary>
		private const float FUDGE_FACTOR = 1.05f;
		
		// Switches
		// ----------------------------------------------------
		private static TFCollider.CanHandleCollisionSwitch canHandleCollisionSwtich = null;
		private static TFCollider.CollideSwitch collideSwitch = null;
		
		public override void Awake ()
		{
			base.Awake ();
			
			// Built once by the first box to wake and shared by all instances afterwards.
			if (canHandleCollisionSwtich == null) {
				canHandleCollisionSwtich = new TFCollider.CanHandleCollisionSwitch()
					.Case<TFBoxCollider>((TFCollider other) => true)
						.Default(false);
				
				collideSwitch = new TFCollider.CollideSwitch()
					.Case<TFBoxCollider>((TFCollider a, TFCollider b, List<TFContactGeom> contactGeoms) => { return dCollideBoxBox((TFBoxCollider)a, (TFBoxCollider)b, contactGeoms); })
						.Default(0);
			}
		}

		/// <summary>
		/// Only box-box pairs are handled; any other collider type gets false.
		/// </summary>
		public override bool CanHandleCollision (TFCollider other)
		{
			return canHandleCollisionSwtich.Switch(other);
		}
		
		/// <summary>
		/// Non-box partners yield 0 contacts.
		/// </summary>
		public override int Collide (TFCollider other, List<TFContactGeom> contactGeoms)
		{
			return collideSwitch.Switch(this, other, contactGeoms);
		}

		public override void InitAfterResetScales ()
		{
			// The size and mass below depend on scales already having been reset by the base.
			base.InitAfterResetScales ();
			
			BoxCollider box = gameObject.GetComponent<BoxCollider> ();
			if (box != null) {
				// Without a BoxCollider the serialized size is kept.
				size = box.size;
			}

			TFMassBehaviour massBehaviour = gameObject.GetComponent<TFMassBehaviour>();
			if (massBehaviour != null) {
				
				// Mass is recomputed from the final size; any other mode leaves it untouched.
				switch (massBehaviour.computeMode) {
					case TFMassBehaviour.ComputeMode.ValueIsDensity:
						massBehaviour.mass.SetBox(massBehaviour.value, size);
						break;
						
						case TFMassBehaviour.ComputeMode.ValueIsFinalMass:
						massBehaviour.mass.SetBoxTotal(massBehaviour.value, size);
						break;
				}
			}
		}

		/***** Collision *****/
		
		private static void dLineClosestApproach (Vector3 pa,Vector3 ua,Vector3 pb,Vector3 ub,out float alpha,out float beta)
	  {
		  Vector3 p = pb-pa;
		  float uaub = Vector3.Dot(ua, ub);
		  float q1 = Vector3.Dot(ua, p);
		  float q2 = -Vector3.Dot(ub, p);
		  float d = 1-uaub*uaub;
		  // Near-parallel lines (sin squared at most 1e-4, about 0.57 degrees) keep the given
		  // points. Assumes ua and ub are unit vectors.
		  if (d <= 0.0001f) {
		    alpha = 0;
		    beta  = 0;
		  }
		  else {
		    d = 1.0f/d;
		    alpha = (q1 + uaub*q2)*d;
		    beta  = (uaub*q1 + q2)*d;
		  }
	  }

	  // find all the intersection points between the 2D rectangle with vertices
  // at (+/-h[0],+/-h[1]) and the 2D quadrilateral with vertices (p[0],p[1],
  // p[2],p[3]).
  //
  // the intersection points are returned as x,y pairs in the 'ret' array.
  // the number of intersection points is returned by the function (this will
  // be in the range 0 to 8).
  private static List<Vector2> intersectRectQuad (Vector2 h,Vector2[] p)
  {
	  // Clips the quad against each of the four rectangle edges in turn; each pass feeds the next.
	  List<Vector2> ret = new List<Vector2>();

	  int nq = 4;
	  Vector2[] q = p;
	  // q (and r) contain nq (and nr) coordinate points for the current (and
	  // chopped) polygons
	  for (int dir=0; dir <= 1; ++dir) {
		  // direction notation: xy[0] = x axis, xy[1] = y axis
		  for (int sign=-1; sign <= 1; sign += 2) {
			  // chop q along the line xy[dir] = sign*h[dir]
		  	int i = 0;
			  ret = new List<Vector2>();
			  for (int i2=nq; i2 > 0; i2--) {
				  // go through all points in q and all lines between adjacent points
				  if (sign*q[i][dir] < h[dir]) {
					// this point is inside the chopping line
					  ret.Add(q[i]);

					  // Stops at 8 points, the size of the caller's buffers.
					  if ((ret.Count & 8)!=0) return ret;
				  }
				  
				  int next = i2 > 1  ? i+1 : 0;
				  
				  if ((sign*q[i][dir] < h[dir]) ^ (sign*q[next][dir] < h[dir])) {
					// this line crosses the chopping line
					  Vector2 v = new Vector2();
					  // Linear interpolation to the chopping line; the endpoints lie on opposite
					  // sides, so the divisor is nonzero.
					  v[1-dir] = q[i][1-dir] + (q[next][1-dir]-q[i][1-dir]) / 
						(q[next][dir]-q[i][dir]) * (sign*h[dir]-q[i][dir]);
					  v[dir] = sign*h[dir];
					  ret.Add(v);
					  if ((ret.Count & 8)!=0) return ret;
				  }
				  i++;
			  }
			  q=ret.ToArray();
			  nq = q.Length;
		  }
	  }
	  return ret;
  }

  // given n points in the plane (array p, of size 2*n), generate m points that
  // best represent the whole set. the definition of 'best' here is not
  // predetermined - the idea is to select points that give good box-box
  // collision detection behavior. the chosen point indexes are returned in the
  // array iret (of size m). 'i0' is always the first entry in the array.
  // n must be in the range [1..8]. m must be in the range [1..n]. i0 must be
  // in the range [0..n-1]. 
  private static void cullPoints (int n, Vector2[] p, int m, int i0, int[] iret)
  {
	// compute the centroid of the polygon in cx,cy
	  int i, j;
	  float a, cx, cy, q;
	  Vector2 h = new Vector2();

	  // One or two points have no area, so their mean stands in for the centroid.
	  if (n==1) {
		h = p[0];
	  }
	  else if (n==2) {
		h = 0.5f*(p[0] + p[1]);
	  }
	  else {
		a=0;
		cx=0;
		cy=0;
		for (i=0; i<(n-1); i++) {
		  q = p[i].x*p[i+1].y - p[i+1].x*p[i].y;
		  a += q;
		  cx += q*(p[i].x+p[i+1].x);
		  cy += q*(p[i].y+p[i+1].y);
		}
		q = p[n-1].x*p[0].y - p[0].x*p[n-1].y;
		// Polygon-area centroid: 1/(3*sum) is 1/(6*signed area). Collinear points give zero area
		// and an infinite result.
		a = 1f/(3f*(a+q));
		cx = a*(cx + q*(p[n-1].x+p[0].x));
		cy = a*(cy + q*(p[n-1].y+p[0].y));
		h.x = cx;
		h.y = cy;
	  }

	  // compute the angle of each point w.r.t. the centroid
	  float[] A = new float[8];
	  for (i=0; i<n; i++) {
		  A[i] = Mathf.Atan2(p[i].y-h.y,p[i].x-h.x);
	  }


	  // search for points that have angles closest to A[i0] + i*(2*pi/m).
	  int[] avail = new int[8];
	  for (i=0; i<n; i++) avail[i]=1;
	  avail[i0]=0;
	  iret[0] = i0;
	  int iret_count = 1;
	  for (j=1; j<m; j++) {
		  q = j*(2*Mathf.PI/m) + A[i0];
		  // Wraps the target into the (-pi, pi] range that Atan2 returns.
		  if (q > Mathf.PI) q -= 2*Mathf.PI;
		  float dmax = 1e9f;
		  // Falls back to i0 if no available point is found.
		  iret[iret_count] = i0;
		  for (i=0; i<n; i++) {
			  if (avail[i] != 0) {
				  float d = Mathf.Abs(A[i]-q);
				  if (d > Mathf.PI) d = 2*Mathf.PI - d;
				  if (d<dmax) {
					  dmax=d;
					  iret[iret_count] = i;
				  }
			  }
			}
		  avail[iret[iret_count]]=0;
		  iret_count++;
	  }
	}

	  // do collision between boxes - it tries to find the planes that separate boxes, and if that
	  // fails then it tries to find points of closest approach along separating axes.
	  // normal,depth = normal and depth returned by dBoxBox
	  // return_code = 1 to 3 if colliding along the face axes of box 1
	  // return_code = 4 to 6 if colliding along the face axes of box 2
	  // return_code = 7 to 15 if colliding along edge cross axes
	  // the function returns the number of contacts added
  public static int dCollideBoxBox (TFBoxCollider box1, TFBoxCollider box2, List<TFContactGeom> contacts)
  {
	  Vector3 n;
	  float d;
	  int code;
	  int count = contacts.Count;
	  int r = dBoxBox(box1, box2, out n, out d, out code, contacts);

	  // Only contacts appended by this call are touched. The normal is flipped to point from box 2
	  // towards box 1.
	  for (int update = count; update < contacts.Count; update++) {
		TFContactGeom temp = contacts[update];
		temp.normal = -n;
		contacts[update] = temp;
	  }

	  return r;
  }

  public static int dBoxBox(TFBoxCollider box1, TFBoxCollider box2, out Vector3 normal,out float depth,out int return_code, List<TFContactGeom> contacts)
  {
  	Vector3 p1 = box1.transform.position;
  	Vector3 p2 = box2.transform.position;
  	Vector3 p = p2 - p1;
	// Half extents, which the separating-axis tests compare against.
	Vector3 size1 = box1.size / 2;
	Vector3 size2 = box2.size / 2;
	Matrix4x4 R1 = box1.transform.localToWorldMatrix;
	Matrix4x4 R2 = box2.transform.localToWorldMatrix;
	// Box 2's frame expressed in box 1's local space; column 3 is box 2's origin there.
	Matrix4x4 R1t = box1.transform.worldToLocalMatrix * R2;
	Matrix4x4 R2t = TFMath.Abs3x3(R1t);
	Vector3 pp = R1t.GetColumn3(3);
	
	normal = new Vector3();
	depth = 0;
	
	  int code = 0;
	  return_code = 0;
	  // Starts at MinValue so the first overlapping axis always replaces it; ends as the
	  // shallowest penetration.
	  float s = float.MinValue;

	  // separating axis theorem tests

	  Vector3 t;
	  // Box 2's half extents projected onto box 1's axes.
	  t = R2t.MultiplyVector(size2);
	  // box 1 faces
	  if (TST (pp.x, (size1.x + t.x), ref R1, 0, 1, ref s, ref normal, ref code) == 0) return 0;
	  if (TST (pp.y, (size1.y + t.y), ref R1, 1, 2, ref s, ref normal, ref code) == 0) return 0;
	  if (TST (pp.z, (size1.z + t.z), ref R1, 2, 3, ref s, ref normal, ref code) == 0) return 0;

	 	// box 2 faces
	 	Vector3 m1 = R2.MultiplyVectorByTranspose(p); // 'p' relative to box 2, that is, R2'*p
	  t = R2t.MultiplyVectorByTranspose(size1);	  // size1 projected onto the axes of box 2
	  if (TST (m1.x, (size2.x + t.x), ref R2, 0, 4, ref s, ref normal, ref code) == 0) return 0;
	  if (TST (m1.y, (size2.y + t.y), ref R2, 1, 5, ref s, ref normal, ref code) == 0) return 0;
	  if (TST (m1.z, (size2.z + t.z), ref R2, 2, 6, ref s, ref normal, ref code) == 0) return 0;
	
	  // note: cross product axes need to be scaled when s is computed.
	  // normal (n1,n2,n3) is relative to box 1.

	  if (TST(pp.z * R1t.m10 - pp.y * R1t.m20, size1.y * R2t.m20 + size1.z * R2t.m10 + size2.y * R2t.m02 + size2.z * R2t.m01,
		  ref R1, new Vector3(0,-R1t.m20,R1t.m10), 7, ref s, ref normal, ref code) == 0) return 0;
	  if (TST(pp.z * R1t.m11 - pp.y * R1t.m21, size1.y * R2t.m21 + size1.z * R2t.m11 + size2.x * R2t.m02 + size2.z * R2t.m00,
		  ref R1, new Vector3(0, -R1t.m21, R1t.m11), 8, ref s, ref normal, ref code)==0) return 0;
	  if (TST(pp.z * R1t.m12 - pp.y * R1t.m22, size1.y * R2t.m22 + size1.z * R2t.m12 + size2.x * R2t.m01 + size2.y * R2t.m00,
		  ref R1, new Vector3(0, -R1t.m22, R1t.m12), 9, ref s, ref normal, ref code)==0) return 0;

	  if (TST(pp.x * R1t.m20 - pp.z * R1t.m00, size1.x * R2t.m20 + size1.z * R2t.m00 + size2.y * R2t.m12 + size2.z * R2t.m11,
		  ref R1, new Vector3(R1t.m20, 0, -R1t.m00), 10, ref s, ref normal, ref code)==0) return 0;
	  if (TST(pp.x * R1t.m21 - pp.z * R1t.m01, size1.x * R2t.m21 + size1.z * R2t.m01 + size2.x * R2t.m12 + size2.z * R2t.m10,
		  ref R1, new Vector3(R1t.m21, 0, -R1t.m01), 11, ref s, ref normal, ref code)==0) return 0;
	  if (TST(pp.x * R1t.m22 - pp.z * R1t.m02, size1.x * R2t.m22 + size1.z * R2t.m02 + size2.x * R2t.m11 + size2.y * R2t.m10,
		  ref R1, new Vector3(R1t.m22, 0, -R1t.m02), 12, ref s, ref normal, ref code)==0) return 0;

	  if (TST(pp.y * R1t.m00 - pp.x * R1t.m10, size1.x * R2t.m10 + size1.y * R2t.m00 + size2.y * R2t.m22 + size2.z * R2t.m21,
		  ref R1, new Vector3(-R1t.m10, R1t.m00, 0), 13, ref s, ref normal, ref code) == 0) return 0;
	  if (TST(pp.y * R1t.m01 - pp.x * R1t.m11, size1.x * R2t.m11 + size1.y * R2t.m01 + size2.x * R2t.m22 + size2.z * R2t.m20,
		  ref R1, new Vector3(-R1t.m11, R1t.m01, 0), 14, ref s, ref normal, ref code)==0) return 0;
	  if (TST(pp.y * R1t.m02 - pp.x * R1t.m12, size1.x * R2t.m12 + size1.y * R2t.m02 + size2.x * R2t.m21 + size2.y * R2t.m20,
		  ref R1, new Vector3(-R1t.m12, R1t.m02, 0), 15, ref s, ref normal, ref code)==0) return 0;

	  if (code==0) return 0;

	  // if we get to this point, the boxes interpenetrate. compute the normal
	  // in global coordinates.
	  depth = -s;

	  if (code > 6)
		{
		Vector3 pa,pb;
		// An edge from box 1 touches an edge from box 2.
		// Find a point pa on the intersecting edge of box 1
		pa = box1.transform.position;
		float sign = 1;
		int j;
		for (j=0 ; j < 3; j++) {
			// Steps to the corner of box 1 furthest along the normal.
			sign = (Vector3.Dot(normal, R1.GetColumn3(j)) > 0) ? 1 : -1; 
			for (int i = 0; i < 3; i++) pa[i] = pa[i] + sign * size1[j] * R1[i,j];
		}
	
		// Find a point pb on the intersecting edge of box 2
		pb = box2.transform.position;
		for (j=0; j<3; j++) {
			// Opposite sign: the corner of box 2 furthest back against the normal.
			sign = (Vector3.Dot(normal, R2.GetColumn3(j)) > 0) ? -1 : 1;
			for (int i=0; i<3; i++) pb[i] = pb[i]+sign*size2[j]*R2[i,j];
		}

		Vector3 u = new Vector3(), v = new Vector3();
		// Edge codes 7..15 encode 7 + 3*box1Axis + box2Axis; e.g. code 11 uses axis 1 of each.
		for (int i=0; i<3; i++) u[i] = R1[i,((code-7)/3)];
		for (int i=0; i<3; i++) v[i] = R2[i,((code-7)%3)];
		float alpha, beta;
		dLineClosestApproach (pa,u,pb,v,out alpha,out beta);
		pa = pa + u * alpha;
		pb = pb + v * beta;
		
		TFContactGeom temp = new TFContactGeom();
		// Contact lies midway between the closest points of the two edges.
		temp.pos = 0.5f * (pa + pb);
		temp.depth = depth;
		contacts.Add(temp);
		
		return_code = code;
		return 1;
		}

	  // okay, we have a face-something intersection (because the separating
	  // axis is perpendicular to a face). define face 'a' to be the reference
	  // face (i.e. the normal vector is perpendicular to this) and face 'b' to be
	  // the incident face (the closest face of the other box).

	  Matrix4x4 Ra;
	  Matrix4x4 Rb;
	  Vector3 pa0;
	  Vector3 pb0;
	  Vector3 Sa;
	  Vector3 Sb;
	  // The reference face belongs to whichever box owned the winning face axis.
	  if (code <= 3) {
		Ra = R1;
		Rb = R2;
		pa0 = p1;
		pb0 = p2;
		Sa = size1;
		Sb = size2;
	  }
	  else {
		Ra = R2;
		Rb = R1;
		pa0 = p2;
		pb0 = p1;
		Sa = size2;
		Sb = size1;
	  }

		Vector3 A;
		// A points from the reference box toward the incident box.
		if (code <= 3) A = normal; else { A = -normal;}

		// Q = normal vector of reference face dotted with axes of incident box.
		// Qa = absolute values of dot products.
		// axis = index of face axis that is most anti-parallel to `normal'.
		// axis1, axis2 = the other two axes of the incident box.
		// normal1 = center of the incident face relative to the reference box.
		
		Vector3 Q = Rb.MultiplyVectorByTranspose(A);
		Vector3 Qa = TFMath.Abs3(Q);
		int axis, axis1, axis2;
		Vector3 normal1;
		// Picks the incident-box axis most aligned with A; ties fall to the later axis.
		if (Qa[1] > Qa[0]) {
		    if (Qa[1] > Qa[2]) { axis1 = 0; axis = 1; axis2 = 2; } else { axis1 = 0; axis2 = 1; axis = 2; }
		  }
		else {
		    if (Qa[0] > Qa[2]) { axis = 0; axis1 = 1; axis2 = 2; } else { axis1 = 0; axis2 = 1; axis = 2; }
		  }
		// compute center of incident face, relative to the reference box:
	if (Q[axis] < 0) {
			normal1 = pb0 - pa0 + Sb[axis] * Rb.GetColumn3(axis);
		} else {
		  normal1 = pb0 - pa0 - Sb[axis] * Rb.GetColumn3(axis);
		}

		int code1;		// axis of the reference face normal
		if (code > 3)	// code1 = 0 to 2
			code1 = code - 4;
		else			// code1 = 0 to 2
			code1 = code - 1;

		int code2;
		// code2 and code3 are the two in-plane axes: 0 gives (1,2), 1 gives (0,2), 2 gives (0,1).
		if (code1==0) { code2=1; } else if (code1==1) { code2=0; } else { code2=0; }
		int code3 = 3 - code1 - code2;
		// getting collision points
		
		Vector2[] rect = new Vector2[4];
		float a1 = Vector3.Dot (normal1, Ra.GetColumn3 (code2));
		float a2 = Vector3.Dot (normal1, Ra.GetColumn3 (code3));

		float c1 = Vector3.Dot (Ra.GetColumn3 (code2), Rb.GetColumn3 (axis1));
		float c2 = Vector3.Dot (Ra.GetColumn3 (code2), Rb.GetColumn3 (axis2));
		float c3 = Vector3.Dot (Ra.GetColumn3 (code3), Rb.GetColumn3 (axis1));
		float c4 = Vector3.Dot (Ra.GetColumn3 (code3), Rb.GetColumn3 (axis2));

		float k1 = c1 * Sb[axis1];
		float k2 = c3 * Sb[axis1];
		float k3 = c2 * Sb[axis2];
		float k4 = c4 * Sb[axis2];

		// Incident face corners projected into the reference face's 2D coordinates.
		rect[0].x = a1 - k1 - k3;
		rect[0].y = a2 - k2 - k4;
		rect[1].x = a1 - k1 + k3;
		rect[1].y = a2 - k2 + k4;
		rect[2].x = a1 + k1 + k3;
		rect[2].y = a2 + k2 + k4;
		rect[3].x = a1 + k1 - k3;
		rect[3].y = a2 + k2 - k4;

		// Reference face half extents serve as the clipping rectangle.
		Vector2 aa = new Vector2 { [0] = Sa[code2], [1] = Sa[code3] };
		// intersectRectQuad() here is special because it takes advantage of a
		// shortcut when intersecting a rectangle with a cube. the general
		// dIntersectConvexConvex() algorithm would be able to process this case,
		// but less efficiently.
		List<Vector2> quad = intersectRectQuad (aa, rect);

		// No overlap on the face means no contacts.
		if (quad.Count < 1) return 0; // can not intersect

		Vector3[] point = new Vector3[8];
		float[] dep = new float[8];
		
		// convert the intersection points into reference-face coordinates

		float det1 = 1f / (c1 * c4 - c2 * c3);
		c1 *= det1;
		c2 *= det1;
		c3 *= det1;
		c4 *= det1;
		int cnum = 0;

		for (int j = 0; j < quad.Count; j++) {
			float xx = c4 * (quad[j].x - a1) - c2 * (quad[j].y - a2);
			float yy = -c3 * (quad[j].x - a1) + c1 * (quad[j].y - a2);
			for (int i = 0; i < 3; i++) point[cnum][i] = normal1[i] + xx * Rb[i,axis1] + yy * Rb[i,axis2];
			// Penetration below the reference face; points above it are dropped.
			dep[cnum] = Sa[code1] - Vector3.Dot(A, point[cnum]);
			if (dep[cnum] >= 0) {
				// keep this point
				quad[cnum] = quad[j];
				cnum++;
			}
		}

		if (cnum < 1) {
			return 0; // this should not happen, yet does at times
		}

		for (int j=0; j < cnum; j++) {
			TFContactGeom temp = new TFContactGeom();
			// Points were built relative to pa0, so this moves them to world space.
			temp.pos = point[j] + pa0;
			temp.depth = dep[j];
			contacts.Add(temp);
		}
		
		return_code = code;
		return cnum;
	  }


	static int TST (float expr1, float expr2, ref Matrix4x4 normR, int normCol, int cc, ref float s, ref Vector3 normal, ref int code) {
		
	  // Positive s2 means a gap along this axis, so the boxes cannot touch.
	  float s2 = Mathf.Abs(expr1) - expr2;
	  if (s2 > 0) return 0;
	  if (s2 > s) {
		  s = s2;
		// Sign follows expr1 so the normal points from box 1 toward box 2.
		if (expr1 < 0) normal = -normR.GetColumn3(normCol); else normal = normR.GetColumn3(normCol);
		code = cc;
	  }
	  
	  return 1;
	}

	static  int TST (float expr1, float expr2, ref Matrix4x4 R1, Vector3 n1, int cc, ref float s, ref Vector3 normal, ref int code) 
	{
	  float l;
	  float s2 = Mathf.Abs(expr1) - expr2;
	  if (s2 > 0) return 0;
	  // Cross-product axes are not unit length; dividing gives a true distance. Zero length, from
	  // parallel edges, never updates the best axis.
	  l = n1.magnitude;
	  if (l > 0) {
		s2 /= l;
		if (s2*FUDGE_FACTOR > s) {
		  s = s2;
		  n1 /= l;
	    if (expr1 < 0) normal = -R1.MultiplyVector(n1); else normal = R1.MultiplyVector(n1);
		  code = cc;
		}
	  }
	  return 1;
	}

	// Bounds
	// ----------------------------------------------------

	public override Bounds GetBounds (Matrix4x4 worldToTriMesh)
	{
		// get bounds in the TM's space
		Matrix4x4 localToTriMesh = worldToTriMesh * transform.localToWorldMatrix;

		Vector3 min = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3 (float.MinValue, float.MinValue, float.MinValue);
		
		// The three loops each take only -0.5 and 0.5, so they visit the 8 corners.
		for (float k=-0.5f; k<=0.5f; k+=1.0f) {
			for (float j=-0.5f; j<=0.5f; j+=1.0f) {
				for (float i=-0.5f; i<=0.5f; i+=1.0f) {
					
					Vector3 p = localToTriMesh.MultiplyPoint(new Vector3(size.x*i, size.y*j, size.z*k));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}
		
		// Axis-aligned in the trimesh's space, centred between the extremes.
		return new Bounds((min + max)/2, max - min);
	}
	
	/// <summary>
	/// Default unit cube, replaced from a BoxCollider when one exists.
	/// </summary>
	public Vector3 size = new Vector3 (1.0F, 1.0F, 1.0F);
}
}
