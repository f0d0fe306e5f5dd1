/*
 * Pops up a pin showing the level number and bronze, silver and gold star materials over an
 * unlocked level when the map camera comes close, and hides it when the camera moves away.
 * Initialise must run first to set the selector, map controller and unlock id that OnEnable and
 * Update use. While enabled, unlock state is refreshed through UnlockablesManager events. Update
 * runs the distance checks, the delayed deactivation after the Off animation, the camera-facing
 * rotation and the hint object.
 */
using UnityEngine;
using TMPro;

public class MapInfoPin : MonoBehaviour
{
    public TextMeshPro number;
    public TextMeshPro numberShadow;
    public Renderer star1;
    public Renderer star2;
    public Renderer star3;
    public Material starEmpty;
    public Material starBronze;
    public Material starSilver;
    public Material starGold;
    public GameObject hint;

    /// <summary>
    /// Seconds left before the animator object is deactivated after Hide; -1 means no deactivation
    /// is pending.
    /// </summary>
    float disableTimer = -1;

    public Animator Animator;
    private LevelMapController mapController;
    private MapLevelSelector selector;
    private bool unlocked = false;
    string unlockId = "";
    /// <summary>
    /// Shows below 11 units and hides above 11.5; at 11.2 the pin keeps its current state, so it
    /// does not flicker at the boundary.
    /// </summary>
    private MinMaxValue popDistance = new MinMaxValue(11f, 11.5f);
    private bool showing = false;
    private int onAnimationId;
    private int offAnimationId;

    public void Initialise(MapLevelSelector selector)
    {
        number.text = numberShadow.text = selector.levelDefinition.GetLocalisedLevelIndex();
        Animator.gameObject.SetActive(false);
        showing = false;
        this.selector = selector;
        mapController = selector.mapController;
        unlockId = selector.levelDefinition.unlockId;
        onAnimationId = Animator.StringToHash("On");
        offAnimationId = Animator.StringToHash("Off");
    }

    private void OnUnlockChanged()
    {
        unlocked = UnlockablesManager.IsUnlocked(unlockId);
    }

    private void OnEnable()
    {
        disableTimer = -1;
        OnUnlockChanged();
        UnlockablesManager.RegisterUnlockableEvent(unlockId, OnUnlockChanged);
    }

    private void OnDisable()
    {
        disableTimer = -1;
        UnlockablesManager.UnregisterUnlockableEvent(unlockId, OnUnlockChanged);
        showing = false;
    }

    public void Show()
    {
        // Each star uses its medal material when the level's matching target score is complete,
        // and the empty material otherwise.
        star1.sharedMaterial = (selector.levelDefinition.TargetScore1Complete ? starBronze : starEmpty);
        star2.sharedMaterial = (selector.levelDefinition.TargetScore2Complete ? starSilver : starEmpty);
        star3.sharedMaterial = (selector.levelDefinition.TargetScore3Complete ? starGold : starEmpty);
        disableTimer = -1;
        showing = true;
        Animator.gameObject.SetActive(true);
        Animator.Play(onAnimationId);
    }

    public void Hide()
    {
        // Lets the Off animation play for one second before Disable deactivates it; Show resets
        // this to -1 to cancel a pending deactivation.
        disableTimer = 1f;
        showing = false;
        Animator.Play(offAnimationId);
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

        // Locked levels and camera zooms skip the distance logic, but the disable countdown above
        // still runs.
        if (!unlocked || mapController == null || mapController.ZoomingToLevel || selector == null)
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
            // Aiming along the camera's forward vector makes the pin face the same way as the
            // camera.
            transform.LookAt(transform.position + mapController.mapCamera.transform.forward, mapController.mapCamera.transform.up);

            if (hint != null)
            {
                bool activeHint = MapObjectives.IsHintActive(selector.levelDefinition);

                if (hint.activeSelf != activeHint)
                {
                    hint.SetActive(activeHint);
                }
            }
        }
    }
}
