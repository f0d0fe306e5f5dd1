/*
 * Keeps a name-keyed directory of UIMenu instances and a stack whose last entry is the current
 * menu. Awake fills the directory from the scene menus and, when preInstanceMenus is set, from
 * instantiated prefabs. Initialise runs once from the post-load message and shows the default
 * menu. TransitionToMenu, PopMenu and PopTransitionMenu change the stack, switch the stacked menu
 * and the shared background menu on or off, and raise onUIMenuChanged. The longest returned
 * transition time is stored in a countdown that Update runs down while it toggles
 * controlEnabledCameras.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMenuManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake by a manager whose mainUIMenuManager is true, so a later such manager replaces
    /// an earlier one; the static helpers return null or do nothing while it is unset.
    /// </summary>
    private static UIMenuManager uiMenuManagerInstance;
    public UIMenu defaultMenu;
    public bool mainUIMenuManager = true;
    /// <summary>
    /// Initialise deactivates the GameObject of every directory menu before the default menu is
    /// shown.
    /// </summary>
    public bool hideAllOnStart;
    /// <summary>
    /// When true, prefabs are instantiated in Awake, and TransitionToMenu maps any passed menu to
    /// the directory instance of the same name, so an unregistered menu becomes null.
    /// </summary>
    public bool preInstanceMenus = true;
    /// <summary>
    /// GetMenuPrefab matches these by GameObject name, and each one needs a UIMenu component to be
    /// instanced in Awake.
    /// </summary>
    public GameObject[] menusPrefabs;
    public UIMenu[] menus;
    public Transform menuTransform;
    public TransitionType defaultTransitionType;
    public AudioSource AudioSource;
    public Camera mainUICamera;
    /// <summary>
    /// Switched together in Update: enabled while a transition runs or the top stack entry is a
    /// menu.
    /// </summary>
    public Camera[] controlEnabledCameras;

    public enum TransitionType {
        Forward,
        Back,
        ForwardAlternative
    }

    public enum StackOptions {
        Push,
        Pop,
        Clear
    }

    public enum TransitionOptions {
        TransitionBoth,
        TransitionOnOnly,
        TransitionOffOnly,
        BothInstant
    }

    public static Camera UICamera {
        get {
            if (uiMenuManagerInstance != null) {
                return uiMenuManagerInstance.mainUICamera;
            }
            return null;
        }
    }

    /// <summary>
    /// Seconds left in the latest transition, taken as the longest duration returned by the
    /// Transition calls; Update counts it down and PopMenu zeroes it.
    /// </summary>
    private float transitioning;

    public bool Transitioning
    {
        // Also true while the popup manager's own transition runs.
        get { return SelfTransitioning || UIPopupMananger.SelfTransitioning;}
    }
    public bool SelfTransitioning
    {
        get { return transitioning > 0;}
    }
    public float TransitionTime
    {
        get { return transitioning;}
    }
    public bool DontDetectInputBecauseOfTransition
    {
        // Input is blocked only during a transition, and even then not when the current menu sets
        // DetectInputOnTransition; an empty stack counts as not setting it.
        get { return (GetCurrentMenu() == null || !GetCurrentMenu().DetectInputOnTransition) && Transitioning;}
    }

    /// <summary>
    /// Last state written to controlEnabledCameras, so Update touches the cameras only when the
    /// wanted state changes.
    /// </summary>
    private bool camerasEnabled = true;

    /// <summary>
    /// The last element is the current menu. Entries may be null: an empty menu name pushes null,
    /// which stands for no menu shown.
    /// </summary>
    private List<UIMenu> menuStack = new List<UIMenu>(10);

    /// <summary>
    /// Keyed by GameObject name; values are UIMenu instances read back with "as".
    /// </summary>
    private Dictionary<string, System.Object> menusDirectory = new Dictionary<string, System.Object>();

    /// <summary>
    /// Background shown behind the stacked menu. Menus that share a background by name leave it
    /// running instead of replaying its transitions.
    /// </summary>
    private UIMenu menuBackground;

    /// <summary>
    /// Kept apart from postLoadMenu so that a null menu can also be requested; OnPostLoad then
    /// clears the stack and pushes a null entry.
    /// </summary>
    private bool postLoadMenuSet;
    private UIMenu postLoadMenu;

    public event Action<UIMenu, UIMenu> onUIMenuChanged;
    public event Action<UIMenu, UIMenu> onUIBackgroundChanged;

    public static UIMenuManager GetInstance() {
        return uiMenuManagerInstance;
    }
    
    /// <summary>
    /// An unknown name leaves defaultMenu unchanged; the change only matters before Initialise
    /// runs.
    /// </summary>
    public void SetDefaultMenu(string defaultMenuName) {
        if (menusDirectory.ContainsKey(defaultMenuName)) {
            defaultMenu = menusDirectory[defaultMenuName] as UIMenu;
        }
    }
    
    /// <summary>
    /// SelectClip is called even with no instance; the clip plays at the definition's volume on the
    /// main manager's AudioSource, and nothing plays when the instance or the clip is missing.
    /// </summary>
    public static void PlayUISound(SoundEffectDefinition soundDefinition) {
        AudioClip uiClip = soundDefinition.SelectClip();
        
        if (uiMenuManagerInstance != null && uiClip != null) {
            uiMenuManagerInstance.AudioSource.PlayOneShot(uiClip, soundDefinition.Volume);
        }
    }

    public static void PlayUISound(AudioClip uiClip) {
        if (uiMenuManagerInstance != null && uiClip != null) {
            uiMenuManagerInstance.AudioSource.PlayOneShot(uiClip);
        }
    }
    
    /// <summary>
    /// Scene menus are registered before prefab instances, so on a name clash the first registered
    /// entry stays and the later one is logged and skipped.
    /// </summary>
    void Awake() {
        if (mainUIMenuManager) {
            uiMenuManagerInstance = this;
        }

        // Lets UI sounds keep playing while AudioListener.pause is set.
        AudioSource.ignoreListenerPause = true;
        

        for (int i = 0; i < menus.Length; i++) {
            UIMenu menu = menus[i];
            if (menu == null) {
                continue;
            }
            if (!menusDirectory.ContainsKey(menu.name)) {
                // Scene menus get their manager here; prefab instances get it in InstanceMenu.
                menu.currentMenuManager = this;
                menusDirectory.Add(menu.name, menu);
            } else {
                Debug.LogError(GetType().Name + ".Start() Two menus are called " + menu.name + ". This menu will be skipped.");
            }
        }

        if (preInstanceMenus) {
            for (int i = 0; i < menusPrefabs.Length; i++) {
                if (menusPrefabs[i] == null) {
                    continue;
                }
                UIMenu menu = InstanceMenu(menusPrefabs[i].GetComponent<UIMenu>());
                if (menu == null) {
                    Debug.LogError(menusPrefabs[i].name + " does not have a UIMenu component.");
                    continue;
                }
                if (!menusDirectory.ContainsKey(menu.name)) {
                    menusDirectory.Add(menu.name, menu);
                } else {
                    Debug.LogError(GetType().Name + ".Start() Two menus are called " + menu.name + ". This menu will be skipped.");
                }
            }
        }

        // Directory setup stays in Awake, but showing the first menu waits for OnPostLoad; the
        // handler is removed again in OnDestroy.
        InitialisationController.RegisterPostLoadMessageObject(OnPostLoad);
    }

    /// <summary>
    /// Returns null for a null prefab, which Awake uses to report a prefab without a UIMenu
    /// component.
    /// </summary>
    public UIMenu InstanceMenu(UIMenu prefab) {
        if (prefab == null) {
            return null;
        }

        UIMenu menu = ObjectPoolManager.InstantiateChild<UIMenu>(prefab, menuTransform, false);
        // The instance must carry the prefab's name, because GetUIMenuInstance, AreUIMenusTheSame
        // and the directory all match menus by name.
        menu.gameObject.name = prefab.gameObject.name;
        menu.currentMenuManager = this;
        
        return menu;
    }

    void OnDestroy() {
        InitialisationController.UnregisterPostLoadMessageObject(OnPostLoad);
    }

    /// <summary>
    /// Initialise does nothing after its first call. A menu set through SetPostLoadMenu replaces
    /// the whole stack, and the request is consumed whether or not one was set.
    /// </summary>
    public void OnPostLoad() {
        Initialise();
        
        if (postLoadMenuSet) {
            TransitionToMenu(postLoadMenu, defaultTransitionType, StackOptions.Clear, TransitionOptions.TransitionBoth);
        }
        
        postLoadMenu = null;
        postLoadMenuSet = false;
    }
    
    public void SetPostLoadMenu(UIMenu newPostLoadMenu) {
        postLoadMenuSet = true;
        postLoadMenu = newPostLoadMenu;
    }

    void OnEnable() {
    }

    private bool initialised = false;
    /// <summary>
    /// Only the first call does any work. With no default menu, an empty name pushes a null entry
    /// instantly.
    /// </summary>
    public void Initialise() {
        if (initialised) {
            return;
        }

        initialised = true;

        foreach (UIMenu menu in menusDirectory.Values) {
            if (hideAllOnStart && menu != null) {
                menu.gameObject.SetActive(false);
            }
        }

        if (defaultMenu != null) {
            if (!menusDirectory.ContainsKey(defaultMenu.name)) {
                Debug.LogWarning(GetType().Name + " " + name + " default menu " + defaultMenu.GetType().Name + " " + defaultMenu.name + " is not contained in the menus list. Adding default menu to menus.");
                menusDirectory.Add(defaultMenu.name, defaultMenu);
            }
            // Pop only removes an entry when the stack is not empty, so on a fresh stack this
            // simply pushes the default menu.
            TransitionToMenu(defaultMenu.name, TransitionType.Forward, StackOptions.Pop, TransitionOptions.TransitionBoth);
        } else {
            ShowMenu("", StackOptions.Pop);
        }
    }

    /// <summary>
    /// BothInstant sets neither transitionIn nor transitionOut, so the old menu is only deactivated
    /// and the new one only activated.
    /// </summary>
    public void ShowMenu(string menuName, StackOptions stackOption) {
        TransitionToMenu(menuName, defaultTransitionType, stackOption, TransitionOptions.BothInstant);
    }

    public float TransitionToMenu(TransitionToMenuParameters parameters) {
        return TransitionToMenu(parameters.menuName, parameters.transitionType, parameters.stackOption, parameters.transitionOption);
    }

    public float TransitionToMenu(string menuName, TransitionType transitionType = TransitionType.Forward, StackOptions stackOption = StackOptions.Push) {
        return TransitionToMenu(menuName, transitionType, stackOption, TransitionOptions.TransitionBoth);
    }

    /// <summary>
    /// Compares by name, so a prefab and its instance count as the same menu; two nulls also match.
    /// </summary>
    bool AreUIMenusTheSame(UIMenu one, UIMenu two) {
        if (one == null && two == null) {
            return true;
        } else if (one == null || two == null) {
            return false;
        }

        return one.name == two.name;
    }

    /// <summary>
    /// Maps a prefab or instance to the registered instance with the same name, or null when no
    /// such name is registered.
    /// </summary>
    public UIMenu GetUIMenuInstance(UIMenu menuOrPrefab) {
        if (menuOrPrefab == null) {
            return null;
        }

        if (menusDirectory.ContainsKey(menuOrPrefab.name)) {
            return menusDirectory[menuOrPrefab.name] as UIMenu;
        }

        return null;
    }

    /// <summary>
    /// Null or empty names go to the UIMenu overload as null and return 0. Unknown names return 0
    /// with no stack change and no warning.
    /// </summary>
    public float TransitionToMenu(string menuName, TransitionType transitionType, StackOptions stackOption, TransitionOptions transitionOption) {
        if (string.IsNullOrEmpty(menuName)) {
            TransitionToMenu((UIMenu)null, transitionType, stackOption, transitionOption);
        } else if (menusDirectory.ContainsKey(menuName)) {
            return TransitionToMenu(menusDirectory[menuName] as UIMenu, transitionType, stackOption, transitionOption);
        }
        
        return 0;
    }

    /// <summary>
    /// The old top transitions off or is deactivated, then stackOption is applied, then the new
    /// menu is pushed, activated and transitioned on, and the background is swapped if needed. The
    /// return value is the longest duration: old menu off 0.3, old background off 0.5 and new menu
    /// on 0.4 give 0.5.
    /// </summary>
    public float TransitionToMenu(UIMenu newMenu, TransitionType transitionType = TransitionType.Forward, StackOptions stackOption = StackOptions.Push, TransitionOptions transitionOption = TransitionOptions.TransitionBoth) {
        if (preInstanceMenus) {
            newMenu = GetUIMenuInstance(newMenu);
        }

        // TransitionOnOnly deactivates the old menu at once and animates only the new one;
        // TransitionOffOnly does the reverse.
        bool transitionOut = transitionOption == TransitionOptions.TransitionOffOnly ||  transitionOption == TransitionOptions.TransitionBoth;
        bool transitionIn = transitionOption == TransitionOptions.TransitionOnOnly ||  transitionOption == TransitionOptions.TransitionBoth;

        bool handlingBackground = true;

        string menuName = "";
        if (newMenu != null) {
            menuName = newMenu.gameObject.name;
            
            // && binds tighter than ||: the background stays when the new menu asks to keep an
            // existing one, or when both backgrounds share a name (including both null).
            if (newMenu.keepCurrentBackground && menuBackground != null || AreUIMenusTheSame(newMenu.menuBackground, menuBackground)) {
                handlingBackground = false;
            }
        }

        UIMenu oldMenu = null;
        float transitionTime = 0;

        // On an empty stack nothing is transitioned out, and Pop and Clear do nothing.
        if (menuStack.Count > 0) {
            UIMenu oldStackedMenu = oldMenu = menuStack[menuStack.Count - 1];
            if (oldStackedMenu != null) {
                if (transitionOut) {
                    transitionTime = oldStackedMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off);
                } else {
                    oldStackedMenu.Deactivate();
                }
                
                // The old background is cleared here only when the top entry is a real menu, so
                // the branch below can assign the new one.
                if (handlingBackground && menuBackground != null) {
                    if (transitionOut) {
                        transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
                    } else {
                        menuBackground.Deactivate();
                    }
                    
                    menuBackground = null;
                }
            }

            // Push keeps the old entry below the new one, Pop replaces it, and Clear drops every
            // entry.
            switch (stackOption) {
            case StackOptions.Pop:
                menuStack.RemoveAt(menuStack.Count - 1);
                break;
            case StackOptions.Clear:
                menuStack.Clear();
                break;
            }
        }

        if (newMenu != null) {
            // The new menu is added on top whatever stackOption was.
            menuStack.Add(newMenu);
            newMenu.Activate(this);
            
            if (transitionIn) {
                transitionTime = Mathf.Max(transitionTime, newMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
            }
            
            if (handlingBackground && newMenu.menuBackground != null) {
                // The background is looked up by name. Without preInstanceMenus, an unregistered
                // background is instanced and registered on first use; with it, an unregistered
                // background is not shown.
                if (menusDirectory.ContainsKey(newMenu.menuBackground.name)) {
                    menuBackground = menusDirectory[newMenu.menuBackground.name] as UIMenu;
                    menuBackground.Activate(this);
                    
                    if (transitionIn) {
                        transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
                    }
                } else if (!preInstanceMenus) {
                    menuBackground = InstanceMenu(newMenu.menuBackground);
                    menusDirectory.Add(newMenu.menuBackground.name, menuBackground);
                    menuBackground.Activate(this);

                    if (transitionIn) {
                        transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
                    }
                }
            }
        } else if (menuName == "") {
            menuStack.Add(null);
        } else {
            Debug.LogWarning(GetType().Name + ".TransitionToMenu(): " + typeof(UIMenu).Name + " " + menuName + " is not contained in " + GetType().Name + " " + gameObject.name + ".");
        }

        // Replaces any time left from an earlier transition.
        transitioning = transitionTime;

        if (onUIMenuChanged != null) {
            onUIMenuChanged(newMenu, oldMenu);
        }

        if (onUIBackgroundChanged != null && handlingBackground) {
            onUIBackgroundChanged(menuBackground, menuBackground);
        }

        return transitionTime;
    }

    public float TransitionMenuBackground(string backgroundName, TransitionType transitionType, TransitionOptions transitionOption) {
        if (menusDirectory.ContainsKey(backgroundName)) {
            return TransitionMenuBackground(menusDirectory[backgroundName] as UIMenu, transitionType, transitionOption);
        }
        return 0;
    }

    /// <summary>
    /// Swaps only the background and leaves the stack alone. Passing the current instance does
    /// nothing and returns 0; passing null removes the current background.
    /// </summary>
    public float TransitionMenuBackground(UIMenu newMenuBackground, TransitionType transitionType, TransitionOptions transitionOption) { 
        float transitionTime = 0;
        
        // Also needs a current background, so Off is never called on null.
        bool transitionOut = menuBackground != null && (transitionOption == TransitionOptions.TransitionOffOnly ||  transitionOption == TransitionOptions.TransitionBoth);
        bool transitionIn = transitionOption == TransitionOptions.TransitionOnOnly ||  transitionOption == TransitionOptions.TransitionBoth;

        bool handlingBackground = true;
        if (newMenuBackground == menuBackground) {
            handlingBackground = false;
        }
        
        if (handlingBackground) {
            if (transitionOut) {
                transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
            } else if (menuBackground != null) {
                menuBackground.Deactivate();
            }
                    
            menuBackground = null;
        }
        
        if (handlingBackground && newMenuBackground != null) {
            menuBackground = newMenuBackground;
            menuBackground.Activate(this);
            
            if (transitionIn) {
                transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
            }
        }

        return transitionTime;
    }

    /// <summary>
    /// Instant pop: the top is deactivated and removed, and the entry below is activated with its
    /// background swapped, all without transitions. transitioning is zeroed, so SelfTransitioning
    /// ends at once.
    /// </summary>
    public void PopMenu() {
        if (menuStack.Count <= 0) {
            Debug.LogWarning(GetType().Name + ".PopMenu(): Trying to Pop to a menu when the menu stack is empty.");
            return;
        }
        UIMenu oldStackedMenu = null;
        UIMenu oldMenu = oldStackedMenu = menuStack[menuStack.Count - 1];
        if (oldStackedMenu != null) {
            oldStackedMenu.Deactivate();
        }

        menuStack.RemoveAt(menuStack.Count - 1);

        UIMenu newMenu = null;
        oldStackedMenu = null;
        if (menuStack.Count > 0) {
            oldStackedMenu = newMenu = menuStack[menuStack.Count - 1];
        }
        bool handlingBackground = false;
        if (menuStack.Count > 0 && oldStackedMenu != null) {
            oldStackedMenu.Activate(this);
            
            UIMenu newMenuBackgroundInstance = GetUIMenuInstance(oldStackedMenu.menuBackground);
            
            // The background changes when the revealed menu's background differs by name and the
            // menu does not keep the current one; keepCurrentBackground only counts while a
            // background exists.
            if (!AreUIMenusTheSame(menuBackground, newMenuBackgroundInstance) && (!oldStackedMenu.keepCurrentBackground || menuBackground == null)) {
                if (menuBackground != null) {
                    menuBackground.Deactivate();
                    menuBackground = null;
                }
                
                if (newMenuBackgroundInstance != null) {
                    menuBackground = newMenuBackgroundInstance;
                    menuBackground.Activate(this);
                }
                handlingBackground = true;
            }
        } else if (menuBackground != null) {
            menuBackground.Deactivate();
            menuBackground = null;
        }

        transitioning = 0;

        if (onUIMenuChanged != null) {
            onUIMenuChanged(newMenu, oldMenu);
        }

        if (onUIBackgroundChanged != null && handlingBackground) {
            onUIBackgroundChanged(menuBackground, menuBackground);
        }
    }

    public float PopTransitionMenu() {
        return PopTransitionMenu(defaultTransitionType);
    }

    public float PopTransitionMenu(TransitionType transitionType) {
        return PopTransitionMenu(transitionType, 1);
    }

    /// <summary>
    /// Keeps only the bottom and top entries, then pops the top so the bottom menu appears with one
    /// transition. [A,B,C,D] becomes [A,D], then D goes off and A comes on. With one entry or none
    /// it returns 0.
    /// </summary>
    public float TransitionToBottomMenu(TransitionType transitionType) {
        if (menuStack.Count <= 1) {
            return 0;
        }
        
        UIMenu topMenu = menuStack[menuStack.Count - 1];
        UIMenu bottomMenu = menuStack[0];
        
        menuStack.Clear();
        menuStack.Add(bottomMenu);
        menuStack.Add(topMenu);
        
        return PopTransitionMenu(transitionType);
    }
    
    /// <summary>
    /// Only the top menu plays Off; the other popped entries are just removed. A popCount larger
    /// than the stack empties it.
    /// </summary>
    public float PopTransitionMenu(TransitionType transitionType, int popCount) {
        if (menuStack.Count <= 0) {
            Debug.LogWarning(GetType().Name + ".PopMenu(): Trying to Pop to a menu when the menu stack is empty.");
            return 0;
        }

        float transitionTime = 0;

        UIMenu oldStackedMenu = null;
        UIMenu oldMenu = oldStackedMenu = menuStack[menuStack.Count - 1];
        
        if (oldStackedMenu != null) {
            transitionTime = oldStackedMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off);
        }

        while (menuStack.Count > 0 && popCount > 0) {
            popCount--;
            
            menuStack.RemoveAt(menuStack.Count - 1);
        }

        UIMenu newMenu = null;
        oldStackedMenu = null;
        if (menuStack.Count > 0) {
            oldStackedMenu = newMenu = menuStack[menuStack.Count - 1];
        }

        bool handlingBackground = false;
        if (oldStackedMenu != null) {
            oldStackedMenu.Activate(this);
            transitionTime = Mathf.Max(transitionTime, oldStackedMenu.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));

            UIMenu newMenuBackgroundInstance = GetUIMenuInstance(oldStackedMenu.menuBackground);
            
            // Backgrounds are compared by reference here rather than by name as in PopMenu.
            if (menuBackground != newMenuBackgroundInstance && (!oldStackedMenu.keepCurrentBackground || menuBackground == null)) {
                if (menuBackground != null) {
                    transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
                    menuBackground = null;
                }
                
                if (newMenuBackgroundInstance != null) {
                    menuBackground = newMenuBackgroundInstance;
                    menuBackground.Activate(this);
                    transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
                }
                handlingBackground = true;
            }
        } else if (menuBackground != null) {
            transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
            menuBackground = null;
        }

        transitioning = transitionTime;

        if (onUIMenuChanged != null) {
            onUIMenuChanged(newMenu, oldMenu);
        }

        if (onUIBackgroundChanged != null && handlingBackground) {
            onUIBackgroundChanged(menuBackground, menuBackground);
        }

        return transitionTime;
    }

    public void ClearMenuStack() {
        ClearMenuStack(false);
    }

    /// <summary>
    /// Removes the first matching entry without deactivating it or showing another menu.
    /// </summary>
    public void RemoveFromMenuStack(UIMenu menu) {
        menuStack.Remove(menu);
    }
    
    /// <summary>
    /// keepCurrentMenu leaves the top as the only entry without changing its state. Otherwise the
    /// top is deactivated without a transition and the stack is emptied; the background is left as
    /// it is.
    /// </summary>
    public void ClearMenuStack(bool keepCurrentMenu) {
        if (menuStack.Count <= 0) {
            return;
        }

        if (keepCurrentMenu) {
            UIMenu currentMenu = menuStack[menuStack.Count - 1];
            menuStack.Clear();
            menuStack.Add(currentMenu);
            return;
        }
        
        UIMenu newStackedMenu = menuStack[menuStack.Count - 1];
        if (newStackedMenu != null) {
            newStackedMenu.Deactivate();
        }
        menuStack.Clear();
    }

    /// <summary>
    /// An unregistered name resolves to null, so this is also true when the stack is empty or its
    /// top entry is null.
    /// </summary>
    public bool IsCurrentMenu(string menuName) {
        UIMenu currentMenu = GetCurrentMenu();
        UIMenu menu = GetMenu(menuName);

        return GetUIMenuInstance(menu) == currentMenu;
    }
    
    public bool IsCurrentMenu(UIMenu menu) {
        UIMenu currentMenu = GetCurrentMenu();
        return GetUIMenuInstance(menu) == currentMenu;
    }

    public UIMenu GetCurrentMenu() {
        if (menuStack.Count > 0) {
            return menuStack[menuStack.Count - 1];
        }
        return null;
    }

    /// <summary>
    /// The countdown may go below zero and is only compared with zero.
    /// </summary>
    void Update() {
        if (transitioning > 0) {
            transitioning -= TimeController.deltaRealtime;
        }

        // Cameras stay on while the last menu transitions off and turn off once the countdown runs
        // out with nothing on the stack.
        bool enableCameras = transitioning > 0 || GetCurrentMenu() != null;

        if (enableCameras != camerasEnabled) {
            for (int i = 0; i < controlEnabledCameras.Length; i++) {
                controlEnabledCameras[i].enabled = enableCameras;
            }

            camerasEnabled = enableCameras;
        }
    }

    public UIMenu GetMenu(string name) {
        if (menusDirectory.ContainsKey(name)) {
            return  menusDirectory[name] as UIMenu;
        }

        return null;
    }

    /// <summary>
    /// Uses the menu's name, so an instance finds the prefab it was made from.
    /// </summary>
    public UIMenu GetMenuPrefab(UIMenu menu) {
        return GetMenuPrefab(menu.name);
    }

    /// <summary>
    /// Linear search by GameObject name; returns null when no prefab matches.
    /// </summary>
    public UIMenu GetMenuPrefab(string name) {
        for (int i = 0; i < menusPrefabs.Length; i++) {
            if (menusPrefabs[i] != null && name == menusPrefabs[i].name) {
                return menusPrefabs[i].GetComponent<UIMenu>();
            }
        }

        return null;
    }
    
    public void InsertIntoStack(string name, int depth) {
        InsertIntoStack(GetMenu(name), depth);
    }

    /// <summary>
    /// depth counts from the top. With 3 entries, depth 1 gives index 2, just below the current
    /// menu, and depth 0 gives index 3, a new top that is not activated. Depths above the count go
    /// to the bottom.
    /// </summary>
    public void InsertIntoStack(UIMenu menu, int depth) {
        int index = Mathf.Max(0, menuStack.Count - depth);
        
        menuStack.Insert(index, menu);
    }
}
