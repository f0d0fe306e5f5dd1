/*
 * Spawns a pooled effect at this object's position on each frame it passes downward from above
 * waterLevel to at or below it; rising through the level does nothing.
 */
using UnityEngine;

public class SplashEffect : MonoBehaviour {
   public GameObject effectPrefab;
   
   public float waterLevel;
   
   Vector3 oldPosition;

   void Trigger() {
      ObjectPoolManager.InstantiatePooled(effectPrefab, transform.position, transform.rotation);
   }

   void Start() {
      oldPosition = this.transform.position;
   }

   // Update is called once per frame
   void Update () {

      if (oldPosition.y > waterLevel && this.transform.position.y <= waterLevel) {
         Trigger();
      }

      oldPosition = this.transform.position;
   }
}
