/*
 * Shows a weapon unlock or upgrade popup: the static helpers open the popup through the popup
 * manager, then Show mounts the weapon and its blueprint and plays a clip. When dismissal is
 * requested, a coroutine equips the item, waits out the clip in unscaled time and dismisses the
 * popup. Separately, SetAnchor and LateUpdate keep the popup's position and yaw on an anchor
 * transform, easing towards a new anchor over an optional blend time.
 */
using System.Collections;
using UnityEngine;

public class WeaponUpgradePopup : MonoBehaviour
{
    public WeaponUIMount weapon;
    public WeaponUIMount blueprint;

    public Animator Animator;
    public AnimationClip unlock;
    public AnimationClip upgrade;

    public GameObject screenFlash;

    WeaponItem item;

    public void ScreenFlash()
    {
        ObjectPoolManager.InstantiatePooled(screenFlash, weapon.transform.position, Quaternion.identity);
    }

    public static WeaponUpgradePopup ShowUnlockWeapon(WeaponItem displayWeapon)
    {
        // The two helpers differ only in stack option and clip; both ask for automatic dismissal.
        WeaponUpgradePopup popup = UIPopupMananger.ShowPopup<WeaponUpgradePopup>("WeaponUpgradePopup", UIMenuManager.StackOptions.Pop);
        popup.Show(displayWeapon, popup.unlock, true);
        return popup;
    }

    public static WeaponUpgradePopup ShowUpgradeWeapon(WeaponItem displayWeapon)
    {
        WeaponUpgradePopup popup = UIPopupMananger.ShowPopup<WeaponUpgradePopup>("WeaponUpgradePopup", UIMenuManager.StackOptions.Push);
        popup.Show(displayWeapon, popup.upgrade, true);
        return popup;
    }

    public void Show(WeaponItem displayWeapon, AnimationClip clip = null, bool dismiss = true, float normalisedTime = 0f)
    {
        item = displayWeapon;

        weapon.MountInstanceOfWeapon(displayWeapon.weaponPrefab);
        blueprint.MountBlueprintOfWeapon(displayWeapon.weaponPrefab);
        if (clip != null)
        {
            // Plays on layer 0 by clip name, so the Animator must have a state named like the
            // clip.
            Animator.Play(clip.name, 0, normalisedTime);
            if (dismiss)
            {
                // Dismissal happens only when a clip was given, since its length sets the delay.
                StartCoroutine(Dismiss(clip.length));
            }
        }
    }
    IEnumerator Dismiss(float delay)
    {
        // Equips immediately, when the popup opens, not after the wait.
        if (item != null) item.Equip(true, true);
        float waitForDelay = delay;
        while (waitForDelay > 0f)
        {
            // Unscaled time keeps the countdown running while Time.timeScale is zero.
            waitForDelay -= Time.unscaledDeltaTime;
            yield return null;
        }
        UIPopupMananger.Dismiss<WeaponUpgradePopup>(this, UIMenuManager.TransitionType.Forward);
    }

    public Transform currentAnchor;
    float blendTime;
    float startBlendTime;
    Vector3 startPosition;
    Quaternion startRotation;
    /// <summary>
    /// Records the start pose and time so LateUpdate can blend from where the popup was, then
    /// applies the first frame at once.
    /// </summary>
    public void SetAnchor(Transform anchor, float blendTime = 0f)
    {
        currentAnchor = anchor;
        this.blendTime = blendTime;
        startBlendTime = Time.unscaledTime;
        startPosition = transform.position;
        startRotation = transform.rotation;
        LateUpdate();
    }
    void Awake()
    {
        // With no anchor set, anchoring to itself keeps the position but drops pitch and roll.
        if (currentAnchor == null)
        {
            SetAnchor(transform);
        }
        else
        {
            SetAnchor(currentAnchor);
        }
    }

    void LateUpdate()
    {
        // Only yaw is copied from the anchor, so the popup stays upright.
        if (blendTime == 0f)
        {
            transform.position = currentAnchor.position;
            transform.rotation = Quaternion.Euler(0f, currentAnchor.eulerAngles.y, 0f);
        }
        else
        {
            // InverseLerp clamps to 0..1 and SmoothStep eases it; with blendTime 0.5, after 0.25 s
            // blend is 0.5, and after the blend ends it stays 1, so the popup then follows the
            // anchor.
            float blend = Mathf.SmoothStep(0, 1, Mathf.InverseLerp(startBlendTime, startBlendTime + blendTime, Time.unscaledTime));
            transform.position = Vector3.Lerp(startPosition, currentAnchor.position, blend);
            // LerpAngle turns the shortest way, so 350 to 10 degrees passes through 0.
            transform.rotation = Quaternion.Euler(0, Mathf.LerpAngle(startRotation.eulerAngles.y, currentAnchor.eulerAngles.y, blend), 0);
        }
    }
}
