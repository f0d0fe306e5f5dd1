/*
 * Applies the chosen sorting order, or 0 when disabled, to a renderer on enable and, outside play
 * mode, whenever gizmos draw, so that inspector edits show in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingOrder : MonoBehaviour {
   public bool enableSortingOrder = true;
   public int sortingOrder;
   public Renderer Renderer;

   void Start() {
      if (Renderer == null) {
         // The warning shows that the renderer was not assigned and had to be looked up.
         Debug.LogWarning(gameObject.name + " SortingOrder GetComponent", gameObject);
         Renderer = GetComponent<Renderer>();
      }
   }

   void OnEnable() {
      SetRenderOrder();
   }

   public void SetRenderOrder() {
      if (Renderer != null) {
         if (enableSortingOrder) {
            Renderer.sortingOrder = sortingOrder;
         } else {
            Renderer.sortingOrder = 0;
         }
      }
   }

   void OnDrawGizmos() {
      if (Renderer == null) {
         Renderer = GetComponent<Renderer>();
      }

      if (Application.isPlaying) {
         return;
      }

      SetRenderOrder();
   }
}
