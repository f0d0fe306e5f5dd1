using System.Collections.Generic;
using UnityEngine;
public class AttachedEffect : MonoBehaviour
{
  public RecycleObject recycler;
  public bool allowMultipleInstances;
  public bool attachToTaggedObject;
  public Renderer[] visibilityRenderers;
  private Transform attachedTo;
  private bool attached;
  public bool destroyOnSceneChange;
  private RendererExtra visibilityController;
  public bool followPosition = true;
  public bool followRotation = true;
  public string taggedAttachToObject = "";
  private Vector3 offsetPosition = Vector3.zero;
  private Quaternion offsetRotation = Quaternion.identity;
  private static List<AttachedEffect> liveEffects = new List<AttachedEffect>();

  private void OnEnable()
  {
    offsetRotation = Quaternion.identity;
    offsetPosition = Vector3.zero;
    attachedTo = null;
    attached = false;
    if (attachToTaggedObject && taggedAttachToObject != "")
    {
      Transform attachParent = (Transform) CachedUniqueTagObjectMap.GetObject(taggedAttachToObject).transform;
      if ((Object) attachParent != (Object) null)
      {
        transform.position = attachParent.position;
        transform.rotation = attachParent.rotation;
        Attach(attachParent);
      }
    }
    if (!destroyOnSceneChange)
      return;
    LevelController.onLevelStart += new System.Action(Recycle);
  }

  private void Recycle()
  {
    if ((Object) recycler != (Object) null)
      recycler.Recycle();
    else
      Object.Destroy((Object) gameObject);
  }

  private void OnEndOfLevelAutoPool() => Recycle();

  private void OnDisable()
  {
    if (destroyOnSceneChange)
      LevelController.onLevelStart -= new System.Action(Recycle);
    offsetRotation = Quaternion.identity;
    offsetPosition = Vector3.zero;
    attachedTo = null;
    attached = false;
    if (!((Object) visibilityController != (Object) null))
      return;
    visibilityController.StopControllingVisibility(visibilityRenderers);
    visibilityController = (RendererExtra) null;
  }

  public void Attach(Transform attachParent)
  {
    if ((Object) attachParent == (Object) null)
    {
      Debug.LogError((object) "attachParent transform to attach to is null");
      return;
    }
    if ((Object) recycler == (Object) null)
    {
      Debug.LogWarning((object) (((Object) gameObject).name + " GetComponent<RecycleObject>()"), (Object) gameObject);
      recycler = GetComponent<RecycleObject>();
    }
    attached = true;
    if (!allowMultipleInstances)
    {
      for (int index = liveEffects.Count - 1; index >= 0; --index)
      {
        if ((Object) liveEffects[index] == (Object) null)
        {
          liveEffects.RemoveAt(index);
        }
        else
        {
          if ((Object) liveEffects[index].attachedTo == (Object) attachParent)
          {
            liveEffects[index].attachedTo = (Transform) null;
            liveEffects[index].attached = false;
            liveEffects[index].recycler.Recycle();
            liveEffects.RemoveAt(index);
          }
        }
      }
    }
    if (visibilityRenderers == null || visibilityRenderers.Length != 0)
    {
      visibilityController = attachParent.GetComponentInParent<RendererExtra>();
      if ((Object) visibilityController != (Object) null)
        visibilityController.ControlVisibility(visibilityRenderers);
    }
    offsetPosition = Quaternion.Inverse(attachParent.rotation) * (transform.position - attachParent.position);
    offsetRotation = Quaternion.Inverse(attachParent.rotation) * transform.rotation;
    attachedTo = attachParent;
    if (liveEffects == null)
      return;
    liveEffects.Add(this);
  }

  private void Update()
  {
    if (!attached)
      return;
    if ((Object) attachedTo == (Object) null || !attachedTo.gameObject.activeInHierarchy)
    {
      attachedTo = (Transform) null;
      liveEffects.Remove(this);
      Recycle();
    }
    else
    {
      if (followPosition)
        transform.position = attachedTo.rotation * offsetPosition + attachedTo.position;
      if (!followRotation)
        return;
      transform.rotation = attachedTo.rotation * offsetRotation;
    }
  }
}
