using System;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class RadarCameraFollow : MonoBehaviour
    {
        // This camera smoothes out rotation around the y-axis and height.
        // Horizontal Distance to the target is always fixed.
        private RCC_Demo Rcc_demo;
        GameplayController gpc;
        // For every of those smoothed values we calculate the wanted value and the current value.
        // Then we smooth it using the Lerp function.
        // Then we apply the smoothed values to the transform's position.

        [SerializeField] public Transform target;
        // The target object to follow
        [SerializeField] private float distance = 1f;
        // The distance in the x-z plane to the target
        [SerializeField] private float height = 1f;
        // The height we want the camera to be above the target
        [SerializeField] private float rotationDamping;
        [SerializeField] private float heightDamping;

        /// <summary>
        /// Delayed so GameplayController has time to set SelectedLevel; gpc must exist then or this
        /// throws.
        /// </summary>
        private void Start()
        {
            gpc = FindObjectOfType<GameplayController>();
            Invoke("SetDestination", 5);
            
        }

        private void Update()
        {
        }

        private void SetDestination() { 
            if(gpc.SelectedLevel.levelNo==3)
            {
                // Level 3 centres the radar directly over the target instead of offset behind it.
                distance=0;
            }
        }
    

        /// <summary>
        /// Runs after movement so the camera uses the target's final position this frame.
        /// </summary>
        private void LateUpdate()
        {
            // Early out if we don't have a target
            if (!target)
                return;

            // Calculate the current rotation angles
            var wantedRotationAngle = target.eulerAngles.y;
            var wantedHeight = target.position.y + height;


            var currentRotationAngle = transform.eulerAngles.y;
            var currentHeight = transform.position.y;

            // Damp the rotation around the y-axis
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

            // Damp the height
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

            // Convert the angle into a rotation
            var currentRotation = Quaternion.Euler(90, currentRotationAngle, 0);

            // Set the position of the camera on the x-z plane to:
            // distance meters behind the target
            transform.position = target.position;

            // Offset follows the damped heading; with distance 1 and heading 0 the camera sits 1
            // unit toward negative z on the x-z plane.
            transform.position -= Quaternion.Euler(0, currentRotationAngle, 0) * Vector3.forward * distance;


            // Set the height of the camera
            transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

            // Always look at the target
            transform.rotation = currentRotation;
        }
    }
}
