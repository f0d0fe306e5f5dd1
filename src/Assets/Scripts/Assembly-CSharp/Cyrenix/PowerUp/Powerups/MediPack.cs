/*
 * A power-up that restores one armour layer to the hero and is blocked while the hero's armour is
 * full. PowerUp's initialise hook fetches the hero and subscribes to armour changes, and its reset
 * hook checks the block again, so the flag follows the armour state.
 */
using UnityEngine;

public class MediPack : MonoBehaviour
{
    public int healthPoints = 1;

    public GameObject activationEffect;

    public Blinker activationBlink;

    public AudioClip activatedClip;

    private PowerUp powerUp;

    private Hero hero;

    public void Awake()
    {
        powerUp = GetComponent<PowerUp>();
        powerUp.onActivate += OnActivate;
        powerUp.onReset += OnArmourChanged;
        powerUp.onInitialise += OnInitialise;
    }

    private void OnDisable()
    {
        if (powerUp != null)
        {
            powerUp.Reset();
        }
    }

    private void OnInitialise()
    {
        hero = Hero.GetHero();
        hero.ArmourController.onArmourChanged += OnArmourChanged;
        OnArmourChanged();
    }

    private void OnArmourChanged()
    {
        if (hero == null)
        {
            return;
        }

        // Before initialisation hero is null, so the block stays as it is until OnInitialise runs.
        powerUp.BlockActivate = hero.ArmourController.FullArmour;
    }

    private void OnActivate()
    {
        if (hero == null)
        {
            return;
        }

        SoundEffectManager.PlayUISound(activatedClip);
        if (activationEffect != null)
        {
            Transform attachPoint = hero.GetAttachPoint(HeroAttachPointId.Chest);
            EffectManager.SpawnEffect(activationEffect, attachPoint.position, Quaternion.identity, null);
        }

        // A pooled blinker flashes the hero's extra renderer as visual feedback.
        ObjectPoolManager.InstantiatePooled<Blinker>(activationBlink, Vector3.zero, Quaternion.identity).Blink(hero.rendererExtra);

        hero.ArmourController.AddLowestLayerArmour();
    }
}
