/*
 * Drives the jump button. It keeps a UIElement enabled or disabled from the current level and the
 * hero's action state, and forwards presses to TryJump. While enabled it listens for action-state
 * changes and level resets, and it re-evaluates on enable and disable. The hero is fetched lazily
 * and cached in a static shared by all buttons.
 */
using UnityEngine;

public class ActionButton : MonoBehaviour
{
    /// <summary>
    /// Shared cache. Because Unity's null comparison treats a destroyed hero as null, the lookup
    /// runs again after the hero is gone.
    /// </summary>
    private static Hero hero = null;
    public UIElement uiElement;

    private static Hero HeroInstance
    {
        get
        {
            if (hero == null)
                hero = Hero.GetHero();
            return hero;
        }
    }

    private void UpdateState(HeroActionState state)
    {
        LevelDefinition currentLevel = LevelController.CurrentLevel;
        // Disabled with no level, in Default or FinalCutScene levels, while the hero is
        // NonInteractable, or in the Disabled state. Otherwise it is re-enabled only if currently
        // disabled, so Enable and Disable run only on change.
        if (currentLevel == null || currentLevel.levelType == LevelType.Default || currentLevel.levelType == LevelType.FinalCutScene)
        {
            if (uiElement.State != UIElement.UIElementState.Disabled)
                uiElement.Disable();
        }
        else if (HeroInstance != null && HeroInstance.NonInteractable)
        {
            if (uiElement.State != UIElement.UIElementState.Disabled)
                uiElement.Disable();
        }
        else if (state == HeroActionState.Disabled && uiElement.State != UIElement.UIElementState.Disabled)
        {
            uiElement.Disable();
        }
        else
        {
            if (state == HeroActionState.Disabled || uiElement.State != UIElement.UIElementState.Disabled)
                return;
            uiElement.Enable();
        }
    }

    public void ActionPressed()
    {
        if (!(HeroInstance != null))
            return;
        HeroInstance.TryJump();
    }

    private void OnDisable()
    {
        LevelController.onLevelReset -= new System.Action(ResetActionButtonInstance);
        Hero.onActionStateChanged -= new System.Action<HeroActionState>(UpdateState);
        ResetActionButtonInstance();
    }

    private void OnEnable()
    {
        LevelController.onLevelReset += new System.Action(ResetActionButtonInstance);
        Hero.onActionStateChanged += new System.Action<HeroActionState>(UpdateState);
        ResetActionButtonInstance();
    }

    public void ResetActionButtonInstance()
    {
        // With no hero, the button is treated as Disabled.
        if (HeroInstance != null)
            UpdateState(HeroInstance.HeroActionState);
        else
            UpdateState(HeroActionState.Disabled);
    }
}
