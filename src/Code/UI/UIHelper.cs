/*
 * Lets scene UI drive menu navigation through one UIMenuManager, fetched lazily from
 * UIMenuManager.GetInstance and cached in a field. The show, transition and pop methods first read
 * that cached manager and forward their arguments to it. When no manager exists they do nothing,
 * and the float-returning ones return 0. The UIMenu overload of ShowMenu may also request an
 * interstitial ad. The page-opening methods never touch the manager.
 */
using UnityEngine;

public class UIHelper : MonoBehaviour
{
    /// <summary>
    /// Starts null and is filled on the first successful lookup through CurrentMenuManager.
    /// </summary>
    UIMenuManager currentMenuManager;

    /// <summary>
    /// Calls GetInstance again on every read while the cache is still null, so a manager that
    /// appears later is still found. Once a lookup succeeds, the cached reference is reused.
    /// </summary>
    UIMenuManager CurrentMenuManager
    {
        get
        {
            if (currentMenuManager == null)
            {
                currentMenuManager = UIMenuManager.GetInstance();
            }

            return currentMenuManager;
        }
    }

    /// <summary>
    /// Instance method wrapping the static version, so both open the same fixed page via
    /// Application.OpenURL.
    /// </summary>
    public void ShowPrivacyPolicy()
    {
        ShowPrivacyPolicyStatic();
    }

    public static void ShowPrivacyPolicyStatic()
    {
        Application.OpenURL("https://www.studio-site.example/privacy");
    }

    #region Show
    /// <summary>
    /// Passes menu.name rather than the object. A null menu or a missing manager returns before
    /// anything happens, so no ad is requested. Otherwise an interstitial is requested when the
    /// current level's displayIndex is 3 or more: a displayIndex of 2 shows only the menu, and 3
    /// also requests an ad.
    /// </summary>
    public void ShowMenu(UIMenu menu, UIMenuManager.StackOptions stackOption)
    {
        if (CurrentMenuManager == null || menu == null)
        {
            return;
        }

        CurrentMenuManager.ShowMenu(menu.name, stackOption);

        if (LevelController.CurrentLevel.displayIndex >= 3)
        {
            AdManager.ShowInterstitial("");
        }
    }

    /// <summary>
    /// The string overload never requests an ad.
    /// </summary>
    public void ShowMenu(string menuName, UIMenuManager.StackOptions stackOption)
    {
        if (CurrentMenuManager == null)
        {
            return;
        }

        CurrentMenuManager.ShowMenu(menuName, stackOption);
    }
    #endregion


    #region Transition
    /// <summary>
    /// Each transition method returns the manager's result unchanged, and callers get 0 when no
    /// manager exists.
    /// </summary>
    public float TransitionToMenu(TransitionToMenuParameters parameters)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.TransitionToMenu(parameters);
    }

    /// <summary>
    /// Passes the UIMenu object itself, unlike the three-argument overload below, which passes
    /// menu.name.
    /// </summary>
    public float TransitionToMenu(UIMenu menu,
                                  UIMenuManager.TransitionType transitionType,
                                  UIMenuManager.StackOptions stackOption,
                                  UIMenuManager.TransitionOptions transitionOption)
    {

        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.TransitionToMenu(menu, transitionType, stackOption, transitionOption);
    }

    public float TransitionToMenu(UIMenu menu, UIMenuManager.TransitionType transitionType, UIMenuManager.StackOptions stackOption)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.TransitionToMenu(menu.name, transitionType, stackOption);
    }

    public float TransitionToMenu(string menuName, UIMenuManager.TransitionType transitionType, UIMenuManager.StackOptions stackOption)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.TransitionToMenu(menuName, transitionType, stackOption);
    }

    public float TransitionToMenu(string menuName,
                                  UIMenuManager.TransitionType transitionType,
                                  UIMenuManager.StackOptions stackOption,
                                  UIMenuManager.TransitionOptions transitionOption)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.TransitionToMenu(menuName, transitionType, stackOption, transitionOption);
    }

    public float TransitionMenuBackground(string backgroundName,
                                          UIMenuManager.TransitionType transitionType,
                                          UIMenuManager.TransitionOptions transitionOption)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.TransitionMenuBackground(backgroundName, transitionType, transitionOption);
    }
    #endregion


    #region Pop
    /// <summary>
    /// This pop returns nothing, unlike the PopTransitionMenu overloads.
    /// </summary>
    public void PopMenu()
    {
        if (CurrentMenuManager == null)
        {
            return;
        }

        CurrentMenuManager.PopMenu();
    }

    public float PopTransitionMenu()
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.PopTransitionMenu();
    }

    public float PopTransitionMenu(UIMenuManager.TransitionType transitionType)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.PopTransitionMenu(transitionType);
    }

    public float TransitionToBottomMenu(UIMenuManager.TransitionType transitionType)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.TransitionToBottomMenu(transitionType);
    }

    /// <summary>
    /// popCount is forwarded unchanged, and no range check is done here.
    /// </summary>
    public float PopTransitionMenu(UIMenuManager.TransitionType transitionType, int popCount)
    {
        if (CurrentMenuManager == null)
        {
            return 0;
        }

        return CurrentMenuManager.PopTransitionMenu(transitionType, popCount);
    }
    #endregion
}
