/*
 * Lays out and shows a generic popup: the bubble background is fitted to its content, the popup is
 * centred, and the dismiss button is shown only when asked for. The Dismissed flag records whether
 * it has been closed.
 */
using UnityEngine;
using TMPro;

public class SimplePopup : MonoBehaviour
{
    public TextMeshPro heading;
    public StretchyBubbleBackground background;
    public GameObject dismissButton;

    public bool editorAutoPosition;

    /// <summary>
    /// Dismissed is reset first, so an instance that is shown again reads as open. The method
    /// returns the same popup, so calls can be chained after GetInstance.
    /// </summary>
    public SimplePopup Show(bool showCancelButton = false)
    {
        Dismissed = false;
        background.MakeBubbleFitContent();
        GenericPopup.CenterPopup(gameObject, background, dismissButton, 1, heading == null ? null : heading.gameObject);

        dismissButton.SetActive(showCancelButton);

        return this;
    }

    public bool Dismissed { get; set; }

    public void Dismiss()
    {
        Dismissed = true;
        UIPopupMananger.Dismiss<SimplePopup>(this, UIMenuManager.TransitionType.Forward);
    }

    public void Dismiss(object metaData)
    {
        Dismissed = true;
        UIPopupMananger.Dismiss<SimplePopup>(this, UIMenuManager.TransitionType.Forward);
    }

    /// <summary>
    /// Creates the popup from the prefab named "GenericPopup" through the popup manager.
    /// </summary>
    public static SimplePopup GetInstance(UIMenuManager.StackOptions stackOptions = UIMenuManager.StackOptions.Pop)
    {
        return UIPopupMananger.ShowPopup<SimplePopup>("GenericPopup", stackOptions);
    }

    public static SimplePopup GetInstance(string popupPrefabName, UIMenuManager.StackOptions stackOptions = UIMenuManager.StackOptions.Pop)
    {
        return UIPopupMananger.ShowPopup<SimplePopup>(popupPrefabName, stackOptions);
    }

    void OnDrawGizmos()
    {
        // The flag is cleared before layout, so each tick of the inspector box lays the popup out
        // once.
        if (editorAutoPosition)
        {
            editorAutoPosition = false;
            Show(dismissButton != null);
        }
    }
}
