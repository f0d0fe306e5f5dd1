/*
 * Spins a transform, its own by default, about a local axis at a fixed rate, and restores the
 * rotation captured in Awake when disabled.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
   public Vector3 axis = Vector3.up;
   public Transform rotationTransform;

   public float anglePerSecond;
   public bool realTime;

   Quaternion initialRotation = Quaternion.identity;

   void Awake() {
      if (rotationTransform == null) {
         rotationTransform = transform;
      }

      this.initialRotation = this.rotationTransform.localRotation;
   }

   void OnDisable() {
      if (rotationTransform != null) {
         this.rotationTransform.localRotation = this.initialRotation;
      }
   }

   // Update is called once per frame
   void Update () {
      if (realTime) {
         // Real-time mode sets the rotation outright from the total elapsed time, so the Awake
         // rotation is not kept in this mode.
         this.rotationTransform.localRotation = Quaternion.AngleAxis(anglePerSecond * Time.realtimeSinceStartup, axis);
      } else {
         this.rotationTransform.Rotate(axis, anglePerSecond * Time.deltaTime,Space.Self);
      }
   }
}
