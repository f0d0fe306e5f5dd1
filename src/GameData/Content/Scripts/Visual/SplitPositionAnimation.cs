/*
 * Eases this object's local position toward the public x, y and z values, placed on top of its
 * starting position and an accumulated global offset.
 */
using UnityEngine;

public class SplitPositionAnimation : MonoBehaviour {
   public float x, y, z;
   public float smoothTime = 2.0f;

   public bool globalMovement;
   public bool smoothBlend;

   Vector3 startOffset = Vector3.zero;
   Vector3 velocity = Vector3.zero;
   Vector3 globalOffset = Vector3.zero;
   Vector3 smoothPosition = Vector3.zero;

   void Start() {
      this.startOffset = this.transform.localPosition;
      // Seeding with the targets keeps the first frame from blending in from zero.
      this.smoothPosition = new Vector3(x, y, z);
   }

   // Update is called once per frame
   void Update () {
      if (globalMovement) {
         globalOffset+= GlobalSettings.GlobalMovement * Time.deltaTime;
      }

      {
         var tarPosition = new Vector3(x, y, z);

         // SmoothDamp runs only within 10 units of the target; a bigger change, such as a jump of
         // 12, snaps at once.
         if (smoothBlend && Vector3.Distance(smoothPosition, tarPosition) < 10) {
            smoothPosition = Vector3.SmoothDamp(smoothPosition, tarPosition, ref velocity, smoothTime);

         } else {
            smoothPosition = tarPosition;
         }
      }

      this.transform.localPosition = this.startOffset + globalOffset + smoothPosition;
   }
}
