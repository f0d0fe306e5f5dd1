/*
 * Turns named objective events into progress on the objective on the same GameObject. While the
 * objective is active it listens to the static event stream. Each event must pass filters on the
 * hero's armour, vehicle, weapon and gameplay state, the current world and the selected game mode.
 * Only then, if its id matches, is the value updated by the chosen method, and the objective is
 * notified so its criteria can check again.
 */
using UnityEngine;

public class ObjectiveTrackerEvent : MonoBehaviour
{
    public string eventId;

    /// <summary>
    /// AccumulateValue adds the event value with negatives clamped to zero, OverwriteValue replaces
    /// the objective value with it, and EventCount adds one and ignores it.
    /// </summary>
    public enum ValueMethod
    {
        AccumulateValue,
        OverwriteValue,
        EventCount,
    }
    public ValueMethod valueMethod;

	[Space(10)]
    public bool requiresShitlessHero = false;
    public bool requiresHeroOnVehicle = false;
    public WeaponGroup requiredWeapons = null;
    public WeaponId specificWeaponId = WeaponId.None;
    public World requiredWorldId = World.None;
	public HeroGamePlayState requiredGameplayState = HeroGamePlayState.None;
    public GameMode requiredGameMode = GameMode.None;

    Objective objective;

    void Awake() 
    {
        objective = GetComponent<Objective>();
        objective.onStateChanged += OnStateChanged;

        OnStateChanged(objective);
    }


    bool tracking = false;
    void OnStateChanged(Objective objective)
    {
        if ( !tracking && objective.state == Objective.ObjectiveState.Active)
        {
            tracking = true;
            Objective.onObjectEvent += OnObjectiveEvent;
        }
        else if (tracking && objective.state != Objective.ObjectiveState.Active)
        {
            tracking = false;
            Objective.onObjectEvent -= OnObjectiveEvent;        
        }
    }

    
    /// <summary>
    /// Static, so every tracker shares one cached hero; it is fetched lazily and fetched again only
    /// while it is null.
    /// </summary>
    static Hero hero = null;
    void OnObjectiveEvent( string eventId, float value )
    {
        if( hero == null )
            hero = Hero.GetHero();
 
        if (requiresShitlessHero)
        {   
            if (hero == null || hero.ArmourController.HasArmour )
                return;
        }


		if (requiresHeroOnVehicle)
        {   
            if (hero == null || !hero.IsRidingVehicle )
                return;
        }

        // The filters run before the id check, so they are evaluated for every event, including
        // events meant for other trackers.
        if (!HeroHasValidWeapon())
        {
            return;
        }

        if (requiredWorldId != World.None)
        {
            if (LevelController.CurrentLevel == null || LevelController.CurrentLevel.world != requiredWorldId)
                return;
        }

        if( requiredGameMode != GameMode.None && GameModeController.SelectedMode != requiredGameMode )
        {
            return;
        }
            
        if (eventId == this.eventId)
        {
            switch (valueMethod)
            {
                case ValueMethod.AccumulateValue:
                    // Example: values 3, then -2, then 5 give 8, because the negative value is
                    // clamped to zero.
                    objective.value += Mathf.Max(0, value);
                    break;
                case ValueMethod.OverwriteValue:
                    objective.value = value;
                    break;
                case ValueMethod.EventCount:
                    objective.value++;
                    break;
            }
            objective.OnProgressChanged();
        }
    }

    public bool RequiresValidWeapon()
    {
        return requiredWeapons != null || specificWeaponId != WeaponId.None;
    }

    /// <summary>
    /// Every configured requirement must hold; with none set it returns true, and with any set a
    /// missing hero makes it fail.
    /// </summary>
    public bool HeroHasValidWeapon()
    {
        if (hero == null)
            hero = Hero.GetHero();

        if ( requiredGameplayState != HeroGamePlayState.None )
        {
            if (hero == null || hero.GamePlayState != requiredGameplayState )
                return false;
        }
        
        if (requiredWeapons != null)
        {
            if ( hero == null || !requiredWeapons.Contains(hero.Weapon.weaponId) )
                return false;
        }
        
        if (specificWeaponId != WeaponId.None)
        {
            if ( hero == null || specificWeaponId != hero.Weapon.weaponId )
                return false;
        }
        return true;
    }
}
