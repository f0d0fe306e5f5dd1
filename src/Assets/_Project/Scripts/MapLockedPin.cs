/*
 * Shows a pin on a locked level with the number of medals still needed, but only while the level
 * is locked and the level before it is complete. Initialise reads the medal count, the unlock id
 * and the previous level's completion id. OnEnable subscribes to both ids, so OnUnlockChanged can
 * show or hide the pin as soon as either changes. While the pin is eligible, Update pops it in and
 * out by camera distance using the 11 and 11.5 thresholds, runs the one-second delayed
 * deactivation after Hide, and keeps the pin turned toward the camera's line of sight.
 */
using UnityEngine;
using TMPro;

public class MapLockedPin : MonoBehaviour
{
    public TextMeshPro number;

    float disableTimer = -1;

    public Animator Animator;
    private LevelMapController mapController;
    private MapLevelSelector selector;
    private bool unlocked = false;
    private bool previousCompleted = false;
    string unlockId = "";
    string previousCompletedId = "";
    private MinMaxValue popDistance = new MinMaxValue(11f, 11.5f);
    private bool showing = false;
    private int onAnimationId;
    private int offAnimationId;

    public void Initialise(MapLevelSelector selector)
    {
        // Medals still required, never below zero: with 12 required, 9 earned shows 3 and 15
        // earned shows 0.
        number.text = LocalisationManager.GetLocalisedString("ID_MEDAL_REQUIRED_UNLOCK", Mathf.Max(0, selector.levelDefinition.requiredMedals - LevelController.GetMedalEarnedCount()).ToStringLookup());
        Animator.gameObject.SetActive(false);
        showing = false;
        this.selector = selector;
        mapController = selector.mapController;
        unlockId = selector.levelDefinition.unlockId;

        if (selector.previousLevel != null)
        {
            previousCompletedId = selector.previousLevel.levelDefinition.completeId;
        }
        else
        {
            // The first level has no previous level, so its previous level counts as complete and
            // no completion id is tracked.
            previousCompletedId = "";
            previousCompleted = true;
        }

        unlocked = UnlockablesManager.IsUnlocked(unlockId);

        if (previousCompletedId != "")
        {
            previousCompleted = UnlockablesManager.IsUnlocked(previousCompletedId);
        }

        onAnimationId = Animator.StringToHash("On");
        offAnimationId = Animator.StringToHash("Off");
    }

    /// <summary>
    /// Refreshes both flags and reacts at once, regardless of camera distance. It hides a shown pin
    /// once the level unlocks or the previous level is not complete, and shows a hidden pin when
    /// the level is locked and the previous one is complete.
    /// </summary>
    private void OnUnlockChanged()
    {
        unlocked = UnlockablesManager.IsUnlocked(unlockId);

        if (previousCompletedId != "")
        {
            previousCompleted = UnlockablesManager.IsUnlocked(previousCompletedId);
        }

        if (showing)
        {
            if (unlocked || !previousCompleted)
            {
                this.Hide();
            }
        }
        else if (!unlocked && previousCompleted)
        {
            this.Show();
        }
    }

    private void OnEnable()
    {
        disableTimer = -1;
        OnUnlockChanged();
        UnlockablesManager.RegisterUnlockableEvent(unlockId, OnUnlockChanged);
        
        // An empty id marks the first level, which has no previous-level event to subscribe to.
        if (previousCompletedId != "")
        {
            UnlockablesManager.RegisterUnlockableEvent(previousCompletedId, OnUnlockChanged);
        }
    }

    private void OnDisable()
    {
        disableTimer = -1;
        UnlockablesManager.UnregisterUnlockableEvent(unlockId, OnUnlockChanged);

        if (previousCompletedId != "")
        {
            UnlockablesManager.UnregisterUnlockableEvent(previousCompletedId, OnUnlockChanged);
        }

        showing = false;
    }

    public void Show()
    {
        // No pin is shown for a level that is unlocked and follows a completed level.
        if (unlocked == true && previousCompleted == true)
        {
            return;
        }

        // Recomputes the medal count on each show, because medals earned since Initialise change
        // it.
        number.text = LocalisationManager.GetLocalisedString("ID_MEDAL_REQUIRED_UNLOCK", Mathf.Max(0, selector.levelDefinition.requiredMedals - LevelController.GetMedalEarnedCount()).ToString());
        disableTimer = -1;
        showing = true;
        Animator.gameObject.SetActive(true);
        Animator.Play(onAnimationId);
    }

    public void Hide()
    {
        showing = false;
        Animator.Play(offAnimationId);
        disableTimer = 1f;
    }

    void Disable()
    {
        Animator.gameObject.SetActive(false);
    }

    void Update()
    {
        if (disableTimer > 0)
        {
            disableTimer -= Time.deltaTime;

            if (disableTimer < 0)
            {
                Disable();
            }
        }

        // Unlocked levels and levels whose previous level is incomplete skip distance handling;
        // the disable countdown above still runs.
        if (unlocked == true || previousCompleted == false || mapController == null || mapController.ZoomingToLevel || selector == null)
        {
            return;
        }
        
        float distance = Vector3.Distance(transform.position, mapController.mapCamera.transform.position);

        if (showing)
        {
            if (distance > popDistance.Max)
            {
                this.Hide();
            }
        }
        else if (distance < popDistance.Min)
        {
            this.Show();
        }

        if (Animator.gameObject.activeSelf)
        {
            // Looks at a point beyond the pin on the line from the camera, so the pin's forward
            // axis points away from the camera.
            transform.LookAt(transform.position + (transform.position - mapController.mapCamera.transform.position), mapController.mapCamera.transform.up);
        }
    }
}
