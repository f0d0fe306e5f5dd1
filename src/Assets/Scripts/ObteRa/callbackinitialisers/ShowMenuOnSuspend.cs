/*
 * Pushes the given menu whenever the application is paused.
 */
using UnityEngine;

public class ShowMenuOnSuspend : MonoBehaviour
{

    public UIMenu menu;

    void OnApplicationPause(bool pause)
    {
        if ( pause == true )
        {
            UIMenuManager.GetInstance().ShowMenu(menu.name, UIMenuManager.StackOptions.Push);
        }
    }
}
