/*
 * Moves the object between the UI layer and the popup layer as the current popup changes. It
 * subscribes in Start and syncs at once to the current menu, then unsubscribes on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideWhenPopupsActive : MonoBehaviour
{
    public List<UIMenu> exceptions;

    private bool popupLayer = false;

    private void Start()
    {
        //update the uimenus;
        UIPopupMananger.GetInstance().onUIMenuChanged += PopupChanged;
        PopupChanged(UIPopupMananger.GetInstance().GetCurrentMenu(), null);
    }

    private void OnDestroy()
    {
        UIPopupMananger.GetInstance().onUIMenuChanged -= PopupChanged;
    }

    /// <summary>
    /// The branches reduce to one rule: use the popup layer exactly when a popup is current and its
    /// prefab is listed in exceptions. No popup, or an unlisted one, gives the UI layer.
    /// </summary>
    private void PopupChanged(UIMenu newPopup, UIMenu oldPopup)
    {
        if (newPopup == null)
        {
            this.popupLayer = false;
        }
        else if (this.popupLayer)
        {
            if (!this.exceptions.Contains(UIPopupMananger.GetInstance().GetMenuPrefab(newPopup)))
            {
                this.popupLayer = false;
            }
        }
        else if (this.exceptions.Contains(UIPopupMananger.GetInstance().GetMenuPrefab(newPopup)))
        {
            this.popupLayer = true;
        }

        if (this.popupLayer)
        {
            this.gameObject.SetLayerRecursively(LayerManager.uiPopupLayer);
        }
        else
        {
            this.gameObject.SetLayerRecursively(LayerManager.uiLayer);
        }
    }
}
