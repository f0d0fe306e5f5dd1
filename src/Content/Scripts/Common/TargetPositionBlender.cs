/*
 * Moves this object's local position toward per-axis targets with a timed, eased blend, and plays
 * start, looping and end sounds around each motion. The SetTarget methods record a start value,
 * start time and duration for each axis and call StartSound. Update then recomputes each axis from
 * the clock, adds the start offset and the accumulated global offset, and writes the transform.
 * The moving flag links the two sides: StartSound sets it and begins the loop, and Update clears
 * it, stops the loop and plays the end sound once all three axes have finished.
 */
using UnityEngine;

public class TargetPositionBlender : MonoBehaviour {
   float x,y,z;
   float xStart,yStart,zStart;
   float xTarget,yTarget,zTarget;
   float xBlendTime,yBlendTime,zBlendTime;
   float xBlendStartTime,yBlendStartTime,zBlendStartTime;

   public bool globalMovement;
   public bool relativeToStartPosition;

   Vector3 startOffset = Vector3.zero;
   Vector3 globalOffset = Vector3.zero;
   public bool realTime;

   [SoundDefinition]
   public Object startSound;

   [SoundDefinition]
   public Object endSound;

   [SoundDefinition]
   public Object motionSoundLoop;

   SoundEffectInstance moveSoundInstance;
   bool moving;

   public void Start() {
      if (relativeToStartPosition) {
         startOffset = this.transform.localPosition;
      } else {
         startOffset = Vector3.zero;
      }
   }

   float currentTime {
      get {
         if (realTime) {
            return Time.realtimeSinceStartup;
         }

         return Time.time;
      }
   }

   void OnDestroy() {
      if (moveSoundInstance != null) {
         moveSoundInstance.Stop();
         moveSoundInstance.Release();
         moveSoundInstance = null;
      }
   }

   // Update is called once per frame
   public void Update () {
      if (globalMovement) {
         float deltaTime = realTime ? TimeController.deltaRealtime : Time.deltaTime;
         globalOffset+= GlobalSettings.GlobalMovement * deltaTime;
      }

      // Progress runs from 0 at the blend start to 1 at its end, clamped. For example, start 10,
      // blend time 2 and clock 11 give InverseLerp(12,10,11) = 0.5, so progress is 0.5. A blend
      // time of 0 makes InverseLerp return 0 and progress 1, so the axis jumps straight to its
      // target. SmoothStep then eases the motion in and out.
      float lerpTargetX = 1 - Mathf.InverseLerp((xBlendStartTime + xBlendTime), xBlendStartTime, currentTime);
      this.x = Mathf.SmoothStep(xStart, xTarget, lerpTargetX);

      float lerpTargetY = 1 - Mathf.InverseLerp((yBlendStartTime + yBlendTime), yBlendStartTime, currentTime);
      this.y = Mathf.SmoothStep(yStart,yTarget, lerpTargetY);

      float lerpTargetZ = 1 - Mathf.InverseLerp((zBlendStartTime + zBlendTime), zBlendStartTime, currentTime);
      this.z = Mathf.SmoothStep(zStart, zTarget, lerpTargetZ);

      // The moving check means the end sound plays only once per motion, when the slowest axis
      // arrives.
      if (moving && Mathf.Min(lerpTargetX, Mathf.Min(lerpTargetY, lerpTargetZ)) >= 1) {
         moving = false;

         if (moveSoundInstance != null) {
            moveSoundInstance.Stop();
            moveSoundInstance.Release();
            moveSoundInstance = null;
         }

         SoundEffectManager.Play(endSound, this.gameObject);
      }

      this.transform.localPosition = this.startOffset + globalOffset + new Vector3(x,y,z);
   }

   public void SetTargetX(float target, float blendTime, bool relativeToCurrentTarget = false) {
      xBlendStartTime = currentTime;
      // Starting from the current blended value lets a target set mid-blend continue without a
      // jump. The relative form adds to the previous target, not to the current position.
      xStart = x;
      xBlendTime = blendTime;
      if (relativeToCurrentTarget) {
         xTarget = xTarget + target;
      } else {
         xTarget = target;
      }

      StartSound();
   }

   public void SetTargetY(float target, float blendTime, bool relativeToCurrentTarget = false) {
      yBlendStartTime = currentTime;
      yStart = y;
      yBlendTime = blendTime;
      if (relativeToCurrentTarget) {
         yTarget = yTarget + target;
      } else {
         yTarget = target;
      }

      StartSound();
   }

   public void SetTargetZ(float target, float blendTime, bool relativeToCurrentTarget = false) {
      zBlendStartTime = currentTime;
      zStart = z;
      zBlendTime = blendTime;
      if (relativeToCurrentTarget) {
         zTarget = zTarget + target;
      } else {
         zTarget = target;
      }

      StartSound();
   }

   public void SetTarget(Vector3 target, float blendTime, bool relativeToCurrentTarget = false) {
      SetTargetX(target.x, blendTime, relativeToCurrentTarget);
      SetTargetY(target.y, blendTime, relativeToCurrentTarget);
      SetTargetZ(target.z, blendTime, relativeToCurrentTarget);

      StartSound();
   }

   void StartSound() {
      if (moving) {
         return;
      }

      moving = true;
      SoundEffectManager.Play(startSound, this.gameObject);

      if (moveSoundInstance != null) {
         moveSoundInstance.Stop();
         moveSoundInstance.Release();
         moveSoundInstance = null;
      }

      moveSoundInstance = SoundEffectManager.Play(motionSoundLoop, this.gameObject);
      moveSoundInstance.Reserve();
   }
}
