/*
 * Tracks objects inside this trigger. On button A it toggles between parenting them under the
 * grabbed transform and detaching all of grabbed's children. Every frame it lists their names, red
 * when parented directly to this hand.
 */
using UnityEngine;
using System.Collections.Generic;
using TF;

public class Hand : MonoBehaviour {
  List<GameObject> gameObjects = new List<GameObject>();

  bool grabbing = false;
  public Transform grabbed = null;

  void Update() {
    if (Input.GetButtonDown("A")) {
      grabbing = !grabbing;
      if (grabbing) {
        foreach (GameObject g in gameObjects) {
          g.transform.parent = grabbed;
        }
      } else {
        grabbed.DetachChildren();
      }
    }
    foreach (GameObject g in gameObjects) {
      if (g.transform.parent == transform) {
        Singleton<TFGUI>.Instance.AddTextU(g.name, Color.red);
      } else {
        Singleton<TFGUI>.Instance.AddTextU(g.name, Color.white);
      }
    }
  }
  public virtual void OnTriggerEnter(Collider other) {
    gameObjects.Add(other.gameObject);
  }
  public virtual void OnTriggerExit(Collider other) {
    gameObjects.Remove(other.gameObject);
  }
}
