/*
 * Routes pointer and touch input to UIElement components through one scene-wide manager. Each
 * frame, Update reads InputManager's input list in three steps. First it advances elements that
 * are already pressed and whose input id matches. Then it casts rays from each configured camera
 * to press new elements. Last it rebuilds hover state from InputManager.HoverData. The
 * activeElements, hoverElements and ignoreInputElements lists and the one shared uiInputData
 * object carry state between these steps and across frames. Camera references are filled in by tag
 * only once the post-load callback registered in Awake has run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIElementManager : MonoBehaviour
{
  /// <summary>
  /// One camera that input rays are cast from, the tag used to find it when the reference is
  /// missing or mismatched, and the layers its rays may hit; raycastAllCheck makes activation
  /// consider every hit along the ray, sorted by layer priority, instead of only the nearest.
  /// </summary>
  [Serializable]
  public class InputCameraParameters
  {
    public Camera camera;
    public string cameraTag;
    public LayerMask layers;
    public bool raycastAllCheck = false;
  }

  public bool warnOnNonUIHit = true;

  public InputCameraParameters[] inputCameras;
  /// <summary>
  /// When false, only the first entry of the input list is used, both for updating pressed elements
  /// and for pressing new ones.
  /// </summary>
  public bool multiTouchUI = false;
  /// <summary>
  /// Only the first layer index taken from this mask is used, as the layer handed to elements being
  /// disabled.
  /// </summary>
  public LayerMask disabledUILayer = 0;
  /// <summary>
  /// Order sets priority: earlier masks rank higher when raycastAllCheck sorts hits, and each mask
  /// contributes only its first layer index.
  /// </summary>
  public LayerMask[] priorityLayers;
  /// <summary>
  /// Extra hit radius for an element already being hovered or pressed, as a fraction of viewport
  /// height, converted to world units at the element's activation distance.
  /// </summary>
  public float activeElementPhysicsBuffer = 0.1f;

  private List<int> layerPriority = new List<int>();
  private static UIElementManager uiManagerInstance;

  public bool dontDetectInputOnTransition = true;

  private static bool debugInstance = false;

  static UIElementManager()
  {

  }

  public static UIElementManager GetInstance()
  {
    return uiManagerInstance;
  }

  /// <summary>
  /// Drops the element from the pressed and hovered lists and, unless it is already Ignored,
  /// disables it onto the first layer of disabledUILayer. It does nothing without a manager
  /// instance, and if the mask yields no index the element is only dropped from the lists.
  /// </summary>
  public static void DisableUIElement(UIElement element, bool instantTransition)
  {
    if (uiManagerInstance == null)
    {
      return;
    }

    UIElementManager manager = GetInstance();

    if (manager.activeElements.Contains(element))
    {
      manager.activeElements.Remove(element);
    }

    if (manager.hoverElements.Contains(element))
    {
      manager.hoverElements.Remove(element);
    }

    if (element.State != UIElement.UIElementState.Ignored)
    {
      if (manager.disabledUILayer == 0)
      {
        Debug.LogWarning("Disabled UI Layer is set to " + LayerMask.LayerToName(manager.disabledUILayer) +
                         ". This should probably be a custom layer.");
      }

      int[] indices = LayerMaskUtility.MaskToIndcies(manager.disabledUILayer);

      if (indices != null && indices.Length > 0)
      {
        element.Disable(indices[0], instantTransition);
      }
    }
  }

  /// <summary>
  /// Takes the element out of pressed and hovered tracking and parks it in ignoreInputElements
  /// until a frame with no input, when Update calls RecieveInput on it. If valid input is passed,
  /// its phase is forced to Began and activation is rerun, so the same touch can press whatever its
  /// ray hits now.
  /// </summary>
  public static void IgnoreUIElement(UIElement element, UIElementInputData input)
  {
    UIElementManager manager = GetInstance();

    if (manager.activeElements.Contains(element))
    {
      manager.activeElements.Remove(element);
    }

    if (manager.hoverElements.Contains(element))
    {
      manager.hoverElements.Remove(element);
    }

    // The contains check keeps each element listed once, so it gets one RecieveInput call.
    if (!manager.ignoreInputElements.Contains(element))
    {
      manager.ignoreInputElements.Add(element);
    }

    element.IgnoreInput();

    if (input != null && input.valid)
    {
      input.phase = TouchPhase.Began;
      manager.ActivateElementCheck(input);
    }
  }

  /// <summary>
  /// A second manager destroys its own GameObject and keeps the first. Otherwise priority layers
  /// become layer indices, the hit comparer is built from them, and the instance is published last.
  /// </summary>
  void Awake()
  {
    if (uiManagerInstance != null && uiManagerInstance != this)
    {
      if (debugInstance)
      {
        Debug.Log("UIManager already exists. Deleting new UIManager and keeping the old one.");
      }

      DestroyImmediate(gameObject);
      return;
    }

    // Build layer priorities
    for (int index = 0; index < priorityLayers.Length; ++index)
    {
      int[] indices = LayerMaskUtility.MaskToIndcies(priorityLayers[index]);

      if (indices != null && indices.Length > 0)
      {
        // Only the first index per mask is taken, so a mask naming several layers adds a single
        // priority entry.
        layerPriority.Add(indices[0]);
      }
    }

    hitsComparer = new HitComparer(layerPriority);

    InitialisationController.RegisterPostLoadMessageObject(OnPostLoad);

    uiManagerInstance = this;
  }

  /// <summary>
  /// Pairs with the registration in Awake, so the post-load callback is not left pointing at a
  /// destroyed manager.
  /// </summary>
  void OnDestroy()
  {
    InitialisationController.UnregisterPostLoadMessageObject(OnPostLoad);
  }

  /// <summary>
  /// Looks a camera up by its tag when the slot is empty or holds a camera with a different tag. An
  /// empty tag leaves the slot alone, and a tag that finds no object keeps the old reference.
  /// </summary>
  void OnPostLoad()
  {
    for (int index = 0; index < inputCameras.Length; ++index)
    {
      // Check if tags are valid
      if (!inputCameras[index].camera || inputCameras[index].camera.tag != inputCameras[index].cameraTag)
      {
        if (inputCameras[index].cameraTag != "")
        {
          GameObject cameraObject = CachedUniqueTagObjectMap.GetObject(inputCameras[index].cameraTag);

          if (cameraObject != null)
          {
            inputCameras[index].camera = cameraObject.GetComponent<Camera>();
          }
        }
      }
    }
  }

  /// <summary>
  /// The overloads without a recursive flag collect recursively.
  /// </summary>
  private void GetUIElementChildren(UIElement current, ref List<UIElement> childElements)
  {
    GetUIElementChildren(current.transform, ref childElements);
  }
  private void GetUIElementChildren(UIElement current, ref List<UIElement> childElements, bool recursive)
  {
    GetUIElementChildren(current.transform, ref childElements, recursive);
  }
  private void GetUIElementChildren(Transform current, ref List<UIElement> childElements)
  {
    GetUIElementChildren(current, ref childElements, true);
  }

  /// <summary>
  /// Recursive mode collects every UIElement in the subtree except the one on current itself, which
  /// GetComponentsInChildren also returns. Non-recursive mode collects only the nearest UIElements
  /// on each branch: it descends through transforms without one and stops at the first it finds, so
  /// their descendants are left out.
  /// </summary>
  private void GetUIElementChildren(Transform current, ref List<UIElement> childElements, bool recursive)
  {
    if (recursive)
    {
      childElements.AddRange(current.GetComponentsInChildren<UIElement>());
      UIElement parent = current.GetComponent<UIElement>();

      if (parent != null)
      {
        childElements.Remove(parent);
      }
    }
    else
    {
      for (int index = 0; index < current.childCount; ++index)
      {
        Transform child = current.GetChild(index);
        UIElement uiElement = child.GetComponent<UIElement>();

        if (uiElement != null)
        {
          childElements.Add(uiElement);
        }
        else
        {
          GetUIElementChildren(child, ref childElements, recursive);
        }
      }
    }
  }

  /// <summary>
  /// Advances one pressed element by one input with a matching id. It turns the touch phase into
  /// down, move, stationary, up, tap and cancel calls, and removes the element from activeElements
  /// when the press ends or is cancelled. CheckElementWithInput refills the shared uiInputData, and
  /// processed is copied back onto the input at the end.
  /// </summary>
  private void ActiveElementUpdate(UIElement activeElement, InputData inputData)
  {
    // Nearest child elements can be pressed by the same input while the parent stays pressed.
    if (activeElement.activateChildrenWhileActive)
    {
      scratchElements.Clear();
      GetUIElementChildren(activeElement, ref scratchElements, false);
      scratchElements.Remove(activeElement);

      ActivateElementCheck(scratchElements, inputData);
    }

    if (debugActiveElement)
    {
      Debug.Log("DebugActiveElement: Updating element with input phase " + inputData.phase);
    }

    float inputRadius = activeElementPhysicsBuffer;

    // The buffer applies only while the element is hovered or pressed; once the pointer has left,
    // the radius is zero, so it must come back over the collider itself to re-enter.
    if (activeElement.State != UIElement.UIElementState.Hover && activeElement.State != UIElement.UIElementState.Active)
    {
      inputRadius = 0.0f;
    }

    bool inBounds = CheckElementWithInput(activeElement, inputData, inputRadius, ref uiInputData);
    // An input already consumed elsewhere counts as outside, so this element is cancelled or left
    // rather than released.
    inBounds = inBounds && inputData.processed == false;

    // During a menu transition the press is cancelled and the input consumed, so nothing else
    // reacts to it this frame.
    if (uiMenuManager != null && uiMenuManager.DontDetectInputBecauseOfTransition == true)
    {
      inputData.processed = true;
      activeElement.InputCancel(uiInputData);

      if (activeElement.State == UIElement.UIElementState.Hover)
      {
        activeElement.InputHoverEnd(uiInputData);
      }

      activeElements.Remove(activeElement);
      return;
    }

    switch (inputData.phase)
    {
      case TouchPhase.Began:
        // Removed hover begin on began input as began is never used and there are some bugs with this.
        activeElement.InputDown(uiInputData);
        break;

      case TouchPhase.Moved:
        // Example: a press that slid out in an earlier frame left the element neither hovered nor
        // active; sliding back in bounds restarts hover and press.
        if (activeElement.State != UIElement.UIElementState.Hover && activeElement.State != UIElement.UIElementState.Active && inBounds)
        {
          activeElement.InputHoverBegin(uiInputData);
          activeElement.InputDown(uiInputData);
        }
        else if (activeElement.State == UIElement.UIElementState.Hover || activeElement.State == UIElement.UIElementState.Active)
        {
          if (!inBounds)
          {
            activeElement.InputCancel(uiInputData);
            activeElement.InputHoverEnd(uiInputData);

            // The element stays in activeElements unless the input was consumed, so it can be
            // re-entered later in the same drag.
            if (inputData.processed)
            {
              activeElements.Remove(activeElement);
            }
          }
        }

        activeElement.InputMoved(uiInputData);
        break;

      case TouchPhase.Stationary:
        activeElement.InputStationary(uiInputData);

        break;

      case TouchPhase.Ended:
        // A release inside the bounds completes the press; InputTapped follows InputUp only when
        // the input carries wasTap.
        if (inBounds)
        {
          activeElement.InputUp(uiInputData);
          activeElements.Remove(activeElement);

          if (inputData.wasTap)
          {
            activeElement.InputTapped(uiInputData);
          }
        }
        else
        {
          activeElement.InputCancel(uiInputData);
          activeElements.Remove(activeElement);
        }

        if (debugActiveElement)
        {
          Debug.Log("DebugActiveElement: Deactivating element " + activeElement.name);
        }

        break;
    }

    // Lets a consuming element stop new activation from using this input.
    if (uiInputData.processed)
    {
      inputData.processed = true;
    }
  }

  /// <summary>
  /// Starts hover on each UIElement ancestor that is not yet hovered, passing the child that caused
  /// it. Ancestors already hovered are skipped, but the walk continues past them to the root.
  /// </summary>
  private void HoverParentUIElements(UIElement element)
  {
    Transform currentTransform = element.gameObject.transform.parent;

    while (currentTransform != null)
    {
      UIElement currentElement = currentTransform.gameObject.GetComponent<UIElement>();

      if (currentElement != null)
      {
        if (hoverElements.Contains(currentElement))
        {
          currentTransform = currentTransform.transform.parent;
          continue;
        }

        currentElement.InputHoverBegin(element);
        hoverElements.Add(currentElement);
      }

      currentTransform = currentTransform.transform.parent;
    }
  }

  /// <summary>
  /// Variant used for children of a pressed element. For each camera it takes only the nearest hit
  /// and presses it only if it is in the given list, not already pressed and not Ignored, starting
  /// hover first when needed. Unlike the other overload it ignores phase and does not set
  /// ActivationDistance.
  /// </summary>
  private void ActivateElementCheck(List<UIElement> elements, InputData inputData)
  {
    for (int index = 0; index < inputCameras.Length; ++index)
    {
      Camera camera = inputCameras[index].camera;

      if (camera == null)
      {
        continue;
      }

      RaycastHit hit;

      if (Physics.Raycast(camera.ScreenPointToRay(inputData.position), out hit,
                          Mathf.Infinity, inputCameras[index].layers.value))
      {
        uiInputData.Initialise(inputData, camera, hit.point);

        UIElement hitElement = hit.collider.gameObject.GetComponent<UIElement>();

        if (hitElement == null)
        {
          if (warnOnNonUIHit)
          {
            Debug.LogWarning(hit.collider.gameObject.name + " has no UIElement. Consider optimising the UI layer masks.");
          }
        }
        else
        {
          if (!activeElements.Contains(hitElement) && hitElement.State != UIElement.UIElementState.Ignored &&
              elements.Contains(hitElement))
          {
            if (!hoverElements.Contains(hitElement))
            {
              hitElement.InputHoverBegin(uiInputData);
              hoverElements.Add(hitElement);
            }

            if (debugActiveElement)
            {
              Debug.Log("DebugActiveElement: Activating element " + hitElement.name);
            }

            hitElement.InputDown(uiInputData);
            activeElements.Add(hitElement);
          }
        }
      }
    }
  }

  /// <summary>
  /// Tells whether the input still touches the element, trying each camera whose layers include the
  /// element's layer: first a plain ray, then, unless the element opts out, a sphere cast with the
  /// buffer radius. On a hit uiInputData is refilled from it; on a miss only its valid flag is
  /// cleared.
  /// </summary>
  private bool CheckElementWithInput(UIElement element, InputData inputData, float inputRadius, ref UIElementInputData uiInputData)
  {
    for (int index = 0; index < inputCameras.Length; ++index)
    {
      Camera camera = inputCameras[index].camera;

      if (camera == null)
      {
        continue;
      }

      if (!LayerMaskUtility.Contains(inputCameras[index].layers, element.gameObject.layer))
      {
        continue;
      }

      Ray ray = camera.ScreenPointToRay(inputData.position);
      // ActivationDistance is set when the element is pressed, as the world distance from the
      // camera to the hit point.
      float inputDepth = element.ActivationDistance;

      // Strict collider check
      RaycastHit[] hits = PhysicsNoAllocHelper.raycastResults;
      int hitCount = Physics.RaycastNonAlloc(ray, hits, Mathf.Infinity, inputCameras[index].layers.value);

      for (int hitIndex = 0; hitIndex < hitCount; ++hitIndex)
      {
        RaycastHit hit = hits[hitIndex];
        UIElement hitElement = hit.collider.gameObject.GetComponent<UIElement>();

        if (hitElement != null && hitElement == element)
        {
          uiInputData.Initialise(inputData, camera, hit.point);
          return true;
        }
      }

      if (!element.ignorePhysicsBuffer)
      {
        // Buffered sphere cast collider check
        Vector3 mod = camera.ViewportToWorldPoint(new Vector3(0.0f, inputRadius, inputDepth));
        // The buffer fraction is measured as viewport height at the element's depth. Example: a
        // perspective camera with a 60 degree vertical field of view and an element 10 units away
        // sees about 11.55 units of height there, so a buffer of 0.1 gives a radius near 1.15.
        Vector3 org = camera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, inputDepth));

        inputRadius = Vector3.Distance(mod, org);

        int sphereHitCount = Physics.SphereCastNonAlloc(ray, inputRadius, hits, Mathf.Infinity, inputCameras[index].layers.value);

        for (int hitIndex = 0; hitIndex < sphereHitCount; ++hitIndex)
        {
          RaycastHit hit = hits[hitIndex];
          // A sphere cast reports contact on the collider surface; moving the point onto the ray
          // keeps it under the pointer.
          hit.point = ray.GetPoint(hit.distance);

          UIElement hitElement = hit.collider.gameObject.GetComponent<UIElement>();

          if (hitElement != null && hitElement == element)
          {
            uiInputData.Initialise(inputData, camera, hit.point);
            return true;
          }
        }
      }
    }

    uiInputData.valid = false;

    return false;
  }

  /// <summary>
  /// Orders hits by the position of their layer in layerPriority, earlier first. Layers not in the
  /// list sort after all listed ones, and two unlisted layers compare equal. Example: with
  /// priorities [8, 5], a layer 5 hit against a layer 3 hit gives indices 1 and -1, so it returns
  /// -1 and the layer 5 hit comes first.
  /// </summary>
  public static int CompareLayerPriority(RaycastHit hit1, RaycastHit hit2, List<int> layerPriority)
  {
    int hit1Layer = hit1.collider.gameObject.layer;
    int hit2Layer = hit2.collider.gameObject.layer;

    int hit1Index = layerPriority.IndexOf(hit1Layer);
    int hit2Index = layerPriority.IndexOf(hit2Layer);

    if (hit1Index == hit2Index)
    {
      return 0;
    }

    if (hit2Index < 0)
    {
      return -1;
    }

    if (hit1Index < 0)
    {
      return 1;
    }

    if (hit1Index < hit2Index)
    {
      return -1;
    }

    return 1;
  }

  /// <summary>
  /// Presses new elements for an input that nothing has consumed; only the Began phase presses. The
  /// element is added to hoverElements and activeElements, gets InputDown and records its hit
  /// distance as ActivationDistance for later buffer checks. If it consumes the input the whole
  /// search stops; otherwise later hits and cameras can press more elements.
  /// </summary>
  private void ActivateElementCheck(InputData inputData)
  {
    for (int index = 0; index < inputCameras.Length; ++index)
    {
      Camera camera = inputCameras[index].camera;

      if (camera == null)
      {
        continue;
      }

      Ray inputRay = camera.ScreenPointToRay(inputData.position);

      int hitCount = 0;

      if (inputCameras[index].raycastAllCheck)
      {
        // At most the 10 entries of hits are filled, and only that range is sorted by layer
        // priority.
        hitCount = Physics.RaycastNonAlloc(inputRay, hits, Mathf.Infinity, inputCameras[index].layers.value);

        if (hitCount == 0)
        {
          continue;
        }

        Array.Sort(hits, 0, hitCount, hitsComparer);
      }
      else
      {
        // Writes into hits[0] so both branches are read by the same loop.
        if (!Physics.Raycast(inputRay, out hits[0], Mathf.Infinity, inputCameras[index].layers.value))
        {
            continue;
        }

        hitCount = 1;
      }

      for (int hitIndex = 0; hitIndex < hitCount; ++hitIndex)
      {
        RaycastHit hit = hits[hitIndex];

        uiInputData.Initialise(inputData, camera, hit.point);

        UIElement hitElement = hit.collider.gameObject.GetComponent<UIElement>();

        if (hitElement == null)
        {
          if (warnOnNonUIHit)
          {
            Debug.LogWarning(hit.collider.gameObject.name + " has no UIElement. Consider optimising the UI layer masks.");
          }
        }
        else
        {
          if (activeElements.Contains(hitElement))
          {
            continue;
          }

          if (debugActiveElement)
          {
            Debug.Log("DebugActiveElement: Activating element " + hitElement.name);
          }

          if (hitElement.State == UIElement.UIElementState.Ignored)
          {
            continue;
          }

          switch (inputData.phase)
          {
            case TouchPhase.Began:
              // Removed hover begin on began input as began is never used and there are some bugs with this.
              if (!hoverElements.Contains(hitElement))
              {
                hoverElements.Add(hitElement);
              }
              activeElements.Add(hitElement);

              hitElement.InputDown(uiInputData);
              hitElement.ActivationDistance = Vector3.Distance(uiInputData.worldPoint, camera.transform.position);

              if (uiInputData.processed)
              {
                inputData.processed = true;
                return;
              }
              break;

            default:
              break;
          }

          if (inputData.processed)
          {
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Rebuilds hover state from the hover pointer. tempHoverElements starts as every hovered
  /// element, and each element still under a ray from any camera is struck off it. New hovers
  /// start, with their ancestors, only while nothing is pressed. What remains, minus pressed
  /// elements, is dropped from hoverElements and gets InputHoverEnd with null. With invalid hover
  /// data no ray is cast, so every hovered element that is not pressed ends its hover.
  /// </summary>
  private void HoverElementsUpdate(InputData hoverData)
  {
    tempHoverElements.Clear();

    tempHoverElements.AddRange(hoverElements);

    // Show hovering
    if (hoverData.valid)
    {
      for (int cameraIndex = 0; cameraIndex < inputCameras.Length; ++cameraIndex)
      {
        Camera camera = inputCameras[cameraIndex].camera;

        if (camera == null)
        {
          continue;
        }

        Ray inputRay = camera.ScreenPointToRay(hoverData.position);

        // Strict collider check
        RaycastHit[] hits = PhysicsNoAllocHelper.raycastResults;
        int hitCount = Physics.RaycastNonAlloc(inputRay, hits, Mathf.Infinity, inputCameras[cameraIndex].layers.value);
    
        for (int hitIndex = 0; hitIndex < hitCount; ++hitIndex)
        {
          RaycastHit hit = hits[hitIndex];

          uiInputData.Initialise(hoverData, camera, hit.point);
          UIElement hitElement = hit.collider.gameObject.GetComponent<UIElement>();

          if (hitElement != null)
          {
            if (hoverElements.Contains(hitElement))
            {
              tempHoverElements.Remove(hitElement);
              continue;
            }

            // Don't start hovering while elements are active.
            if (activeElements.Count > 0)
            {
              continue;
            }

            hitElement.InputHoverBegin(uiInputData);
            hoverElements.Add(hitElement);
            HoverParentUIElements(hitElement);
          }
          else
          {
            if (warnOnNonUIHit)
            {
              Debug.LogWarning(hit.collider.gameObject.name + " has no UIElement. Consider optimising the UI layer masks.");
            }
          }
        }
      }
    }

    // Don't disable state on activeElements which are also hoverElements
    for (int hoverIndex = 0; hoverIndex < hoverElements.Count; ++hoverIndex)
    {
      UIElement hoverElement = hoverElements[hoverIndex];

      if (activeElements.Contains(hoverElement))
      {
        tempHoverElements.Remove(hoverElement);
      }
    }

    // Disable state on hoverElements that are no longer being hovered
    for (int hoverIndex = 0; hoverIndex < tempHoverElements.Count; ++hoverIndex)
    {
      UIElement hoverElement = tempHoverElements[hoverIndex];

      hoverElements.Remove(hoverElement);

      // Elements destroyed while hovered are still removed from the list, but get no call.
      if (!activeElements.Contains(hoverElement) && hoverElement != null)
      {
        hoverElement.InputHoverEnd(null);
      }
    }
  }

  /// <summary>
  /// Turning the component off stops Unity calling Update, so no input is routed.
  /// </summary>
  void Disable()
  {
    enabled = false;
  }

  void Enable()
  {
    enabled = true;
  }

  /// <summary>
  /// Pressed elements are advanced before any new press is searched, so an input they consume
  /// cannot press another element. Ignored elements get input back only on a frame with no input at
  /// all.
  /// </summary>
  void Update()
  {
    List<InputData> inputList = InputManager.inputData;

    UIElement.UpdateUIElements();

    // Input check
    if (inputList.Count > 0)
    {
      // Active elements check
      if (activeElements.Count > 0)
      {
        // A copy is iterated because ActiveElementUpdate removes entries from activeElements.
        tempActiveElements.Clear();

        tempActiveElements.AddRange(activeElements);

        for (int index = 0; index < tempActiveElements.Count; ++index)
        {
          UIElement activeElement = tempActiveElements[index];

          // Remove null and disabled objects
          if (activeElement == null)
          {
            activeElements.Remove(activeElement);
            continue;
          }

          if (!activeElement.gameObject.activeInHierarchy)
          {
            activeElements.Remove(activeElement);
            continue;
          }

          for (int inputIndex = 0; inputIndex < inputList.Count; ++inputIndex)
          {
            InputData input = inputList[inputIndex];

            if (activeElement.LastUIElementInputData.id == input.id)
            {
              ActiveElementUpdate(activeElement, input);
            }

            // Without multiTouchUI only the first input is compared, even when its id does not
            // match, so that element waits for a later frame.
            if (!multiTouchUI)
            {
              break;
            }
          }
        }
      }

      for (int index = 0; index < inputList.Count; ++index)
      {
        InputData input = inputList[index];

        // Marking every input processed during a menu transition blocks all new presses.
        if (uiMenuManager != null && uiMenuManager.DontDetectInputBecauseOfTransition == true)
        {
          input.processed = true;
        }

        if (!input.processed)
        {
          ActivateElementCheck(input);
        }

        if (!multiTouchUI)
        {
          break;
        }
      }
    }
    else
    {
      for (int index = 0; index < ignoreInputElements.Count; ++index)
      {
        UIElement element = ignoreInputElements[index];

        if (element == null)
        {
          continue;
        }

        element.RecieveInput();
      }

      ignoreInputElements.Clear();
    }

    // Hover check
    InputData hoverData = InputManager.HoverData;

    HoverElementsUpdate(hoverData);
  }

    //Sends a cancel to all UI elements and flushes all input
    public void Flush()
    {
        scratchElements.Clear();
        // A copy is iterated because entries are removed inside the loop; each non-null pressed
        // element is cancelled with uiInputData marked invalid. Hovered elements keep their hover.
        scratchElements.AddRange(activeElements);

        for(int i = 0; i < scratchElements.Count; i++)
        {
            if (scratchElements[i] != null)
            {
                uiInputData.valid = false;
                scratchElements[i].InputCancel(uiInputData);
                activeElements.Remove(scratchElements[i]);
            }
        }

        InputManager.GetInstance().Flush();
    }

    /// <summary>
    /// activeElements holds pressed elements and may overlap hoverElements; ignoreInputElements
    /// waits for a frame with no input.
    /// </summary>
    List<UIElement> activeElements = new List<UIElement>(4);
  List<UIElement> tempActiveElements = new List<UIElement>(4);
  List<UIElement> hoverElements = new List<UIElement>(8);
  List<UIElement> ignoreInputElements = new List<UIElement>(8);
  List<UIElement> tempHoverElements = new List<UIElement>(8);
  List<UIElement> scratchElements = new List<UIElement>(16);
  /// <summary>
  /// One instance is reused for every element call and refilled by each check, so read it before
  /// the next one.
  /// </summary>
  UIElementInputData uiInputData = new UIElementInputData();
  /// <summary>
  /// The fixed size of 10 caps how many hits raycastAllCheck considers per camera.
  /// </summary>
  RaycastHit[] hits = new RaycastHit[10];

  public bool debugActiveElement;

  /// <summary>
  /// Optional; when set, its transition flag cancels presses and blocks new ones.
  /// </summary>
  public UIMenuManager uiMenuManager;
  HitComparer hitsComparer;
}
