/*
 * Flies this transform from gamepad axes every frame, in edit mode too, and mirrors the pose into
 * an optional asset. It also toggles the physics engine on Start and draws its contact geometry.
 */
using UnityEngine;
using TF;

[ExecuteInEditMode]
public class CameraControl : MonoBehaviour {
  public float velLinPad = 2f;
  public float velRotPad = 50f;
  private float smoothDeltaTime = 0.01f;

  public CameraSavePosRot cameraSavePosRot = null;

  void Update() {
    if (cameraSavePosRot != null) {
      transform.position = cameraSavePosRot.position;
      transform.eulerAngles = cameraSavePosRot.eulerAngles;
    }

    // This is an exponential average of frame time. Each frame keeps 99% of the old value, so a
    // one-frame 0.1 s spike from 0.01 moves it only to 0.0109.
    smoothDeltaTime = 0.99f * smoothDeltaTime + 0.01f*Time.unscaledDeltaTime;

    transform.eulerAngles += new Vector3(Input.GetAxis("R_Y"),Input.GetAxis("R_X"),0)* velRotPad* smoothDeltaTime;
    transform.position += 
      (transform.right*Input.GetAxis("L_X")+
       new Vector3(0, 1, 0)*(Input.GetAxis("LTrigger")-Input.GetAxis("RTrigger"))+
       transform.forward*-Input.GetAxis("L_Y")
       )*velLinPad*smoothDeltaTime;
    
    if (cameraSavePosRot != null) {
      cameraSavePosRot.position = transform.position;
      cameraSavePosRot.eulerAngles = transform.eulerAngles;
    }
    
    if (TFEngine.Instance != null) {
      if (Input.GetButtonDown("Start")) {
        TFEngine.Instance.enabled = !TFEngine.Instance.enabled;
      }
      TFEngine.Instance.DrawContactGeoms();
    }
  }

}
