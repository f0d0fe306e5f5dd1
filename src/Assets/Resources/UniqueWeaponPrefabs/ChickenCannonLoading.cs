/*
 * Shows the loading chicken only while the weapon is reloading, syncing once at Start and then on
 * each reloading change.
 */
using UnityEngine;

public class ChickenCannonLoading : MonoBehaviour
{
    public Weapon weapon;
    public Renderer loadingChickenRenderer;

    private void Start()
    {
        weapon.onReloadingChanged += OnReloadingChanged;
        OnReloadingChanged();
    }

    void OnReloadingChanged()
    {
        loadingChickenRenderer.gameObject.SetActive(weapon.Reloading);
    }
}
