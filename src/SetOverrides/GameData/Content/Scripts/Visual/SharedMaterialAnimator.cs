/*
 * Copies the color field onto the renderer's shared material every frame, which changes every
 * renderer that uses that material.
 */
using UnityEngine;

public class SharedMaterialAnimator : MonoBehaviour {
   Renderer Renderer;

   public Color color;

   void Start() {
      Renderer = GetComponent<Renderer>();
   }

   void Update() {
      Renderer.sharedMaterial.color = color;
   }
}
