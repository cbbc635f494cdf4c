/*
 * Moves and rotates the camera from mouse drags, the wheel and arrow/Page keys, in one of two
 * control styles. Mouse motion is the pointer's change since the previous Update. After focus
 * returns, mouse input is ignored for two frames so the pointer jump is not applied as a drag.
 * Holding Control multiplies pan and wheel speed by five.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TF;

[RequireComponent (typeof (Camera))]
[ExecuteInEditMode]
public class MouseCameraControl : MonoBehaviour
{
    bool hasFocus = true;
    bool focusWasLost = false;

    private Vector3 mousePreviousPosition;

    /// <summary>
    /// Clears focusWasLost after waiting two frames, by which point the stored mouse position has
    /// caught up.
    /// </summary>
    IEnumerator focusOK() {
        yield return null;
        yield return null;
        focusWasLost = false;
    }
    void OnApplicationFocus( bool focusStatus )
    {
        // Resetting the stored position avoids a large delta on the next frame.
        mousePreviousPosition = Input.mousePosition;
        // The non-short-circuit & on bools is true only on a change from unfocused to focused.
        if (!hasFocus & focusStatus) {
            focusWasLost = true;
            StartCoroutine(focusOK());
        }
        hasFocus = focusStatus;
    }

    public enum ControlType
    {
        UnityEditorStyle,
        OpenDynamicsEngineStyle
    }
    public ControlType controlType;

    [Range (0, 1)]
    public float rotationSpeed = 0.25f;
    [Range (0, 0.1f)]
    public float translationSpeed = 0.025f;
    [Range (0, 40f)]
    public float translationSpeedKeyboard = 10f;
    [Range (0, 2f)]
    public float wheelSpeed = 0.5f;

    float TranslationSpeed {
      get {
        if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
          return translationSpeed * 5;
        else
          return translationSpeed;
      }
    }

    float WheelSpeed {
      get {
        if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
          return wheelSpeed * 5;
        else
          return wheelSpeed;
      }
    }
    // Update is called once per frame
    void Update ()
    {
      // Mouse input is skipped while unfocused, during the two-frame settle, or with the camera
      // disabled, but keyboard movement below still runs.
      if (hasFocus && !focusWasLost && gameObject.GetComponent<Camera>().enabled) {
        Vector3 mouseDelta = Input.mousePosition - mousePreviousPosition;

        switch (controlType) {
        case ControlType.UnityEditorStyle:
          if (Input.GetMouseButton (1)) {
            Vector3 t = transform.eulerAngles;
            t.y += mouseDelta.x * rotationSpeed;
            t.x -= mouseDelta.y * rotationSpeed;
            transform.eulerAngles = t;
          }
          if (Input.GetMouseButton (2)) {
            transform.position += transform.right * mouseDelta.x * -TranslationSpeed;
            transform.position += Vector3.up * mouseDelta.y * -TranslationSpeed;
          }
          break;
        case ControlType.OpenDynamicsEngineStyle:
          if (Input.GetMouseButton (0)) {
            Vector3 t = transform.eulerAngles;
            t.y -= mouseDelta.x * rotationSpeed;
            t.x += mouseDelta.y * rotationSpeed;
            transform.eulerAngles = t;
          }
          if (Input.GetMouseButton (1)) {
            transform.position += transform.right * mouseDelta.x * -TranslationSpeed;
            // Forward is flattened to the horizontal plane so a vertical drag moves over the
            // ground at constant height. Looking straight up or down gives a zero vector, and
            // Normalize leaves it zero.
            Vector3 v = transform.forward;
            v.y = 0;v.Normalize();
            transform.position += v * mouseDelta.y * -TranslationSpeed;
          } else
            if (Input.GetMouseButton (2)) {
            transform.position += transform.right * mouseDelta.x * -TranslationSpeed;
            transform.position += Vector3.up * mouseDelta.y * -TranslationSpeed;
          }
          break;
        }

        transform.position += transform.forward * Input.mouseScrollDelta.y * WheelSpeed;
      }
      moveWithKeyboard ();

      // This is stored every frame, even without focus, so the next delta starts from here.
      mousePreviousPosition = Input.mousePosition;

      if (TFEngine.Instance != null) {
        TFEngine.Instance.DrawContactGeoms();
      }
    }

    void moveWithKeyboard() {
      Vector3 side = new Vector3();
      float jump = 0;
      if (Input.GetKey (KeyCode.RightArrow))
        side += Vector3.right;
      if (Input.GetKey (KeyCode.LeftArrow))
        side -= Vector3.right;
      if (Input.GetKey (KeyCode.UpArrow))
        side += Vector3.forward;
      if (Input.GetKey (KeyCode.DownArrow))
        side -= Vector3.forward;

      if (Input.GetKey (KeyCode.PageUp))
        jump++;
      if (Input.GetKey (KeyCode.PageDown))
        jump--;

      // Arrow keys move in camera space and Page keys along world up, scaled by deltaTime, unlike
      // the mouse paths.
      transform.position += (transform.TransformDirection (side) + new Vector3 (0, jump, 0)) * translationSpeedKeyboard * Time.deltaTime;
    }
}
