/*
 * In the editor outside play mode, keeps one child instance of the assigned prefab, rebuilds it on
 * enable and whenever the prefab field changes, and renames this object after the prefab.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SharedPrefab : MonoBehaviour {
   public GameObject prefab;

   [HideInInspector] public GameObject instance;
   [HideInInspector] public GameObject instancePrefab;

   void RenewPrefab() {
      if (instance != null) {
         // DestroyImmediate is used because Destroy is not allowed outside play mode.
         DestroyImmediate(instance);
      }

      if (prefab != null) {
         instance = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
         instance.transform.SetParent(transform);
         instance.transform.localScale = Vector3.one;
         instance.gameObject.name = prefab.name;

         gameObject.name = "Shared_" + prefab.name;
      }

      instancePrefab = prefab;
   }

   void OnEnable() {
      if (!Application.isPlaying) {
         RenewPrefab();
      }
   }

   void Update() {
      if (!Application.isPlaying && instancePrefab != prefab) {
         RenewPrefab();
      }
   }
}
