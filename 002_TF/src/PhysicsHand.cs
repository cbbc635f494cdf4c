/*
 * Drags rigid bodies with the mouse. On left press, Update casts a ray from the main camera
 * through the cursor, tests every TF collider and then PhysX hits, and keeps the nearest dynamic
 * body with the hit point in that body's local space. While held, FixedUpdate pulls that anchor
 * toward the point at the grab distance on the current cursor ray, using a spring force plus
 * damping on the anchor's velocity, and draws the link with a LineRenderer. Release clears the
 * selection.
 */
using System;
using UnityEngine;
using TF;

[RequireComponent(typeof(TFRayCollider))]
public class PhysicsHand : MonoBehaviour {
  TFRayCollider rayCollider = null;
  TFCollision collision = new TFCollision();

  TFRigidbody tfRigidBody = null;
  Rigidbody physxRigidBody = null;

  Vector3 anchor = new Vector3();

  float currentDistance = 0f;

  [Range (0, 20f)]
  public float force = 0.1f;
  [Range (0, 2f)]
  public float friction = 0.1f;

  public bool showHelp = false;

  void Awake() {
    rayCollider = gameObject.GetComponent<TFRayCollider>();
    // The ray collider stays disabled and is used here only through explicit Collide calls.
    rayCollider.enabled = false;
    lineRenderer = gameObject.GetComponent<LineRenderer>();
  }
  void Start() {
    lineRenderer.enabled = false;
  }

  LineRenderer lineRenderer;

  void FixedUpdate() {
    if (Input.GetMouseButton(0)) {
      if (tfRigidBody != null) {
        Vector3 anchorPosition = tfRigidBody.transform.TransformPoint(anchor);
        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 mousePosition = r.origin+r.direction*currentDistance;

        // This is the spring force: a 2-unit gap with force 0.1 pushes with 0.2 toward the cursor
        // point.
        tfRigidBody.AddForceAtPosition((mousePosition-anchorPosition)*force, anchorPosition);
        Debug.DrawLine(anchorPosition, mousePosition, Color.white);
        Vector3 pointVel = tfRigidBody.GetPointVel(anchorPosition);
        // Damping opposes the anchor point's velocity, scaled by friction.
        tfRigidBody.AddForceAtPosition(-pointVel*friction,anchorPosition);
        lineRenderer.enabled = true;
        lineRenderer.useWorldSpace = true;
        lineRenderer.SetPosition(0, mousePosition);
        lineRenderer.SetPosition(1, anchorPosition);
      }
      if (physxRigidBody != null) {
        Vector3 anchorPosition = physxRigidBody.transform.TransformPoint(anchor);
        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 mousePosition = r.origin+r.direction*currentDistance;
        physxRigidBody.AddForceAtPosition((mousePosition-anchorPosition)*force, anchorPosition);
        Debug.DrawLine(anchorPosition, mousePosition, Color.white);
        // GetRelativePointVelocity takes the local anchor, matching the world point used on the TF
        // path.
        Vector3 pointVel = physxRigidBody.GetRelativePointVelocity(anchor);
        physxRigidBody.AddForceAtPosition(-pointVel*friction,anchorPosition);
        lineRenderer.enabled = true;
        lineRenderer.useWorldSpace = true;
        lineRenderer.SetPosition(0, mousePosition);
        lineRenderer.SetPosition(1, anchorPosition);
      }
    } else {
      tfRigidBody = null;
      physxRigidBody = null;
      anchor = Vector3.zero;
      // MaxValue lets the next press accept any hit distance.
      currentDistance = float.MaxValue;

      lineRenderer.enabled = false;
    }
  }

  void Update() {
    if (Input.GetMouseButtonDown(0)) {
      Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
      transform.position = Camera.main.transform.position;
      transform.forward = r.direction;
      currentDistance = float.MaxValue;
      foreach (TFCollider tfCollider in Singleton<TFEngine>.Instance.colliders) {
        // Cleared per collider so that contactGeoms[0] is this collider's first contact.
        collision.contactGeoms.Clear();
        int n = collision.Collide(rayCollider, tfCollider);
        if (n > 0) {
          float distance = (collision.contactGeoms[0].pos-transform.position).magnitude;
          // Only colliders with a TF rigid body can be grabbed, and the nearest one wins.
          if (distance < currentDistance && tfCollider.tfRigidbody != null) {
            currentDistance = distance;
            tfRigidBody = tfCollider.tfRigidbody;
            anchor = tfRigidBody.transform.InverseTransformPoint(collision.contactGeoms[0].pos);
          }
        }
      }
      // PhysX hits are limited to the ray collider's length. A non-kinematic PhysX body closer
      // than the best TF hit replaces it and clears the TF selection.
      RaycastHit[] hits = Physics.RaycastAll (r, rayCollider.length);
      foreach (RaycastHit hit in hits) {
        if (hit.distance < currentDistance) {
          Rigidbody rigidbody = hit.collider.attachedRigidbody;
          if (rigidbody != null && !rigidbody.isKinematic) {
            currentDistance = hit.distance;

            physxRigidBody = rigidbody;
            anchor = physxRigidBody.transform.InverseTransformPoint(hit.point);
            tfRigidBody = null;
          }
        }
      }
    }
  }

  void OnGUI() {
    if (showHelp) {
      Rect r = new Rect(0,Screen.height-25, Screen.width, 25);
      GUI.Box(r, "PhysicsHand: Left click, move mouse, to move objects around ");
    }
  }
}
