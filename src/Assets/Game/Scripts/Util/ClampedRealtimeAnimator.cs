using UnityEngine;
public class ClampedRealtimeAnimator : MonoBehaviour
{
  public Animator animator;

  private void Awake()
  {
    if ((Object) animator == (Object) null)
    {
      Debug.LogWarning((object) (((Object) gameObject).name + " GetComponent<Animator>()"), (Object) gameObject);
      animator = GetComponent<Animator>();
    }
    animator.updateMode = AnimatorUpdateMode.Normal;
  }

  private void Update()
  {
    if (animator.updateMode != AnimatorUpdateMode.Normal || (!TimeController.Paused && (double) Time.timeScale != 0.0))
      return;
    animator.Update(Mathf.Max(0.0f, TimeController.deltaRealtimeCapped - TimeController.deltaTime));
  }
}
