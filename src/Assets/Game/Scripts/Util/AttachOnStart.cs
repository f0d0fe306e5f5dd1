using UnityEngine;
public class AttachOnStart : MonoBehaviour
{
  public Transform parent;

  private void Awake()
  {
    transform.parent = parent;
    transform.localPosition = Vector3.zero;
    transform.rotation = Quaternion.identity;
    transform.localScale = Vector3.one;
  }
}
