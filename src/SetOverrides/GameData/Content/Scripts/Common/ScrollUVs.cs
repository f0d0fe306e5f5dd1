/*
 * Scrolls a material's texture offset over time. Awake resolves the material from an assigned or
 * attached renderer, disables the component if the material or property is missing, and records
 * the starting offset. OnDestroy puts that offset back. Because sharedMaterial is edited, every
 * renderer that uses it scrolls together.
 */
using UnityEngine;

public class ScrollUVs : MonoBehaviour {
   public string propertyName = "_MainTex";
   public bool realTime;

   public float xTimeScale = 1.0f;
   public float xWrapTime = 1;
   public float xMin = 0.0f;
   public float xMax = 1;
   public float yTimeScale = 1.0f;
   public float yWrapTime = 1;
   public float yMin = 0.0f;
   public float yMax = 1;

   public Renderer targetRenderer;
   public Material sharedMaterial;

   Vector2 uvs = Vector2.zero;
   Vector2 originalUVs = Vector2.zero;
   int propertyId;

   void Awake() {
      if (sharedMaterial == null) {
         if (targetRenderer == null) {
            targetRenderer = GetComponent<Renderer>();
         }

         if (targetRenderer != null) {
            sharedMaterial = targetRenderer.sharedMaterial;
         }
      }

      propertyId = Shader.PropertyToID(propertyName);
      if (sharedMaterial == null || string.IsNullOrEmpty(propertyName) || !sharedMaterial.HasProperty(propertyId)) {
         enabled = false;
         return;
      }

      originalUVs = sharedMaterial.GetTextureOffset(propertyId);
   }

   void OnDestroy() {
      // The offset is restored only when Awake left the component enabled, which means it found a
      // valid material and property.
      if (enabled && sharedMaterial != null) {
         sharedMaterial.SetTextureOffset(propertyId, originalUVs);
      }
   }

   // Update is called once per frame
   void Update () {
      if (sharedMaterial != null) {
         float time = Time.time;
         if (realTime) {
            time = Time.realtimeSinceStartup;
         }

         // Time wraps into [0, wrapTime) and is then mapped from min to max. With a scale of 1, a
         // wrap of 1 and a time of 2.25, the point is 0.25 and x is a quarter of the way from xMin
         // to xMax.
         float xPoint = (time * xTimeScale) % xWrapTime;

         float yPoint = (time * yTimeScale) % yWrapTime;
         uvs.x = Mathf.Lerp(xMin, xMax, xPoint / xWrapTime);
         uvs.y = Mathf.Lerp(yMin, yMax, yPoint / yWrapTime);

         sharedMaterial.SetTextureOffset(propertyId, uvs);
      }
   }
}
