/*
 * A two-axis hinge between two TF bodies: axis0 is the joint's up in node0 space and axis1 its
 * right in node1 space, captured by InitAfterResetScales, which must run first. getInfo1 reports
 * four base constraint rows plus limit/motor rows, and getInfo2 fills them. setBall3 builds three
 * rows holding node1 to the anchor, a fourth keeps the axes at their initial angle, and then come
 * the limot rows.
 */
using System;
using UnityEngine;
using TF;

public class TFHinge3 : TFJoint {
  Vector3 anchor0 = new Vector3();
  Vector3 axis0 = new Vector3();
  Vector3 axis1 = new Vector3();

  Vector3 v0 = new Vector3();
  Vector3 v1 = new Vector3();

  /// <summary>
  /// The count must match what getInfo2 writes: 4 fixed rows, one more if limot0 is at a limit or
  /// has a motor (fmax &gt; 0), one more if limot1 has a motor.
  /// </summary>
  public override void getInfo1 (ref Info1 info) {
    info.m = 4;

    int limit = 0;
    if (limot0.HasRotationalLimits) {
      float angle = MeasureHinge2Angle();
      if (limot0.testRotationalLimit(angle))
      {
        limit = 1;
      }
    }
    if (limit != 0 || limot0.fmax > 0f) {
      info.m++;
    }

    limot1.limit = 0; // always powered, no limits
    if (limot1.fmax > 0f) {
      info.m++;
    }
  }

  float c0 = 0, s0 =0;

  /// <summary>
  /// Measures node1's axis1 around axis0 against the v0/v1 basis in node0's frame. At setup q
  /// equals v0, so c=1, s=0 and the angle is 0.
  /// </summary>
  public float MeasureHinge2Angle() {
    // change v12 into axis 0 frame and find projection
    Vector3 ax1 = node1.body.transform.TransformDirection(axis1);
    Vector3 q = node0.body.transform.InverseTransformDirection(ax1);
    float c = Vector3.Dot(v0,q);
    float s = Vector3.Dot(v1,q);
    return -Mathf.Atan2(s,c);
  }

  void HINGE2_GET_AXIS_INFO(out Vector3 wax0, out Vector3 wax1, out Vector3 wforward, out float sin_angle, out float cos_angle) {
    wax0 = node0.body.transform.TransformDirection(axis0);
    wax1 = node1.body.transform.TransformDirection(axis1);
    wforward = Vector3.Cross(wax0, wax1);
    sin_angle = wforward.magnitude;
    cos_angle = Vector3.Dot(wax0, wax1);
    wforward.Normalize();
  }

  public float rake;

  [Tooltip("suspension parameters (erp,cfm)")]
  public float susp_erp;
  [Tooltip("suspension parameters (erp,cfm)")]
  public float susp_cfm;
  [Tooltip("suspension parameters (erp,cfm)")]
  public float susp_preload;

  public Vector3 WorldAxis0 {
    get {
      return node0.body.transform.TransformDirection (axis0);
    }
  }
  /// <summary>
  /// The sine and cosine come from |wax0×wax1| and the dot product. wforward blends that cross
  /// product with the direction from the nearest point on the wax0 line to node1's origin: rotToPos
  /// 0 gives the pure cross product, 1 the radial direction.
  /// </summary>
  void HINGE3_GET_AXIS_INFO(out Vector3 wax0, out Vector3 wax1, out Vector3 wforward, out float sin_angle, out float cos_angle) {
    wax0 = node0.body.transform.TransformDirection(axis0);
    wax1 = node1.body.transform.TransformDirection(axis1);

    Vector3 q = Vector3.Cross(wax0, wax1);
    sin_angle = q.magnitude;
    cos_angle = Vector3.Dot(wax0, wax1);

    Vector3 anchorWorld = node0.body.transform.TransformPoint(anchor0);
    Vector3 closeAnchor = Vector3.Dot(node1.body.transform.position - anchorWorld, wax0) * wax0 + anchorWorld;
    Vector3 rotToAnchor = node1.body.transform.position - closeAnchor;
    rotToAnchor.Normalize();

    wforward = q*(1-rotToPos)+rotToAnchor*rotToPos;
    wforward.Normalize();
   }

  public float rotToPos = 0;

  public override void getInfo2(ArraySegment<Constraint> J) {
    float k1, k2;
    Vector3 wax0, wax1, wforward;
    HINGE3_GET_AXIS_INFO (out wax0, out wax1, out wforward, out k1, out k2);
    wforward.Normalize();
    setBall3(J,anchor0,rake,wax1,wax0,wforward,susp_erp,susp_cfm, susp_preload);

    J.Array[J.Offset+3].J1a = wforward;
    if (node1.body != null) {
      J.Array[J.Offset+3].J2a = -wforward;
    }
    // With c0=0 and s0=1 from init, this is -k·cos, driving the axes back to perpendicular; axes
    // at 90° give cos 0 and no correction.
    float k = Constraint.fps * erp;
    J.Array[J.Offset+3].c = k*(c0*k1 - s0*k2);
    J.Array[J.Offset+3].cfm = cfm;

    // Limit/motor rows start at 4; each addLimot return is added to row so limot1 follows limot0's
    // rows.
    int row = 4 + limot0.addLimot(this,J,4,wax0,true);
    row += limot1.addLimot(this,J,row,wax1,true);
  }

  public override void InitAfterResetScales ()
  {
    TFRigidbody tfRigidBody0 = node0.body;
    TFRigidbody tfRigidBody1 = node1.body;
    if (tfRigidBody0 == null || tfRigidBody1 == null)
      return;
    // The anchor is the joint's own position in node0 space, and rake is node1's offset along the
    // joint's local z.
    anchor0 = tfRigidBody0.transform.InverseTransformPoint(this.transform.position);

    rake = transform.InverseTransformPoint(tfRigidBody1.transform.position).z;

    axis0 = node0.body.transform.InverseTransformDirection(this.transform.up);
    axis1 = tfRigidBody1.transform.InverseTransformDirection(this.transform.right);
    s0 = 1;c0 = 0;

    makeHinge2V0andV1();
   }

  void makeHinge2V0andV1() {
    Vector3 ax0 = node0.body.transform.TransformDirection(axis0);
    Vector3 ax1 = node1.body.transform.TransformDirection(axis1);

    if (ax0 != Vector3.zero && ax1 != Vector3.zero && ax0 != ax1) {
      Vector3 v1;
      float c = Vector3.Dot(ax0,ax1);
      // This removes ax1's component along ax0, making v0, v1 and ax0 mutually perpendicular.
      ax1 -= c * ax0;
      ax1.Normalize();
      v1 = Vector3.Cross(ax0,ax1);
      // make all the vectors relative, because the bodies may have rotated since
      // the call to make_hinge
      this.v0 = node0.body.transform.InverseTransformDirection(ax1);
      this.v1 = node0.body.transform.InverseTransformDirection(v1);
    }
  }

  /// <summary>
  /// Rows 0–2 restrict node1's origin relative to node0's anchor along wup, wright and wforward.
  /// Row 0 uses its own erp1, cfm1 and preload1; the others use the joint's erp and cfm.
  /// </summary>
  internal void setBall3(ArraySegment<Constraint> J, Vector3 anchor0, float rake, Vector3 wright, Vector3 wup, Vector3 wforward, float erp1,  float cfm1, float preload1) {

    J.Array[J.Offset+0].J1l = wup;
    J.Array[J.Offset+1].J1l = wright;
    J.Array[J.Offset+2].J1l = wforward;

    Vector3 ltd;
    Vector3 anchor = node0.body.transform.TransformDirection(anchor0);
    J.Array[J.Offset+0].J1a = Vector3.Cross(anchor,wup);
    J.Array[J.Offset+1].J1a = Vector3.Cross(anchor,wright);
    J.Array[J.Offset+2].J1a = Vector3.Cross(anchor,wforward);

    float fps = Constraint.fps;
    float k1 = fps * erp1;
    float k = fps * erp;

    anchor += node0.body.transform.position;

    J.Array[J.Offset+0].J2l = -wup;
    J.Array[J.Offset+1].J2l = -wright;
    J.Array[J.Offset+2].J2l = -wforward;
    J.Array[J.Offset+0].J2a = Vector3.zero;
    // Row 1's body-2 angular term is the lever arm -rake·wforward crossed with wright.
    ltd = Vector3.Cross(-rake * wforward, wright);	// ltd = -rake * wfwd X wright
    J.Array[J.Offset+1].J2a = ltd;
    J.Array[J.Offset+2].J2a = Vector3.zero;

    Vector3 p2 = node1.body.transform.position;
    J.Array[J.Offset+0].c = k1 * (Vector3.Dot(wup, p2) - Vector3.Dot(wup, anchor) + preload1);
    J.Array[J.Offset+1].c = k * (Vector3.Dot(wright, p2) - Vector3.Dot(wright, anchor));
    J.Array[J.Offset+2].c = k * (Vector3.Dot(wforward, p2) - Vector3.Dot(wforward, anchor) + rake);
    J.Array[J.Offset+0].cfm = cfm1;
    J.Array[J.Offset+1].cfm = cfm;
    J.Array[J.Offset+2].cfm = cfm;
  }
  public TFJointLimitMotor limot0 = new TFJointLimitMotor();
  public TFJointLimitMotor limot1 = new TFJointLimitMotor();
}
