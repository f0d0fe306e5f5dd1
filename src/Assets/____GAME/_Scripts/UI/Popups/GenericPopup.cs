/*
 * Runs a reusable message popup with a heading, an info bubble, and up to two side buttons or one
 * centre button. Show works out which buttons are visible from which label strings are empty, and
 * stores the callbacks they will run. It then sizes the backgrounds and repositions the whole
 * popup with CenterPopup. Each button handler runs its stored callback and then dismisses through
 * UIPopupMananger. The Dismissed flag is cleared on every Show and set on every Dismiss.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class GenericPopup : MonoBehaviour
{
	public TextMeshPro heading;
    public TextMeshPro info;
    public TextMeshPro leftText;
    public TextMeshPro rightText;
	public TextMeshPro centerText;
	public UIElement leftButton;
    public UIElement rightButton;
	public UIElement centerButton;
    public StretchyBubbleBackground textBubbleBackground;
    public StretchyBubbleBackground background;
    public GameObject dismissButton;
	public GameObject loadingIcon;

    /// <summary>
    /// Callbacks stored by Show. A new Show replaces only the callbacks for the buttons it lays
    /// out, so hidden buttons can keep stale ones.
    /// </summary>
    private Action leftAction;
    private Action rightAction;
	private Action centerAction;

    public void LeftPressed()
    {
        if (leftAction != null)
        {
            leftAction();
        }

        Dismiss();
    }

    public void RightPressed()
    {
        if (rightAction != null)
        {
            rightAction();
        }

        Dismiss();
    }

	public void CenterPressed()
	{
		if (centerAction != null)
		{
			centerAction();
		}

		Dismiss();
	}

	public GenericPopup ShowLocalisedWithNoOptions(string infoText, bool showCancelButton = false, string headingText = "")
	{
		return Show(LocalisationManager.GetLocalisedString(infoText), "", null, "", null, showCancelButton, LocalisationManager.GetLocalisedString(headingText));
	}

    public GenericPopup Show(string infoText, string leftButtonText, Action leftButtonAction, string rightButtonText, Action rightButtonAction, bool showCancelButton = false, string headingText = "")
    {
        Dismissed = false;

        textBubbleBackground.gameObject.SetActive(infoText != "");
        info.gameObject.SetActive(infoText != "");
        if (infoText != "")
        {
            info.text = infoText;
            info.ForceMeshUpdate();
        }

		if (headingText != "") 
		{
			heading.gameObject.SetActive (true);
			heading.text = headingText;
		}
		else
		{
			heading.gameObject.SetActive (false);
		}
        if (textBubbleBackground != null)
        {
            textBubbleBackground.MakeBubbleFitContent();
        }

        // Both labels set gives left and right buttons. Both empty gives no buttons. Exactly one
        // set gives a single centre button that takes that label and its action.
        if (leftButtonText != "" && rightButtonText != "")
        {
            centerButton.gameObject.SetActive(false);
            leftButton.gameObject.SetActive(true);
            leftAction = leftButtonAction;
            leftText.text = leftButtonText;
            rightButton.gameObject.SetActive(true);
            rightAction = rightButtonAction;
            rightText.text = rightButtonText;
        } 
        else if (leftButtonText == "" && rightButtonText == "")
        {
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
			centerButton.gameObject.SetActive(false);
        } 
        else
        {
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
            centerAction = leftButtonAction;
			centerText.text = leftButtonText;

			if (rightButtonText != "")
			{
				// Only one label is non-empty in this branch, so the right-hand values replace the
				// left-hand ones when the right label is the one that is set.
				centerAction = rightButtonAction;
				centerText.text = rightButtonText;
			}

			centerButton.gameObject.SetActive(true);
        }
		// The loading icon appears only when there are no buttons and no cancel button. In that
		// case the background shows only if the info bubble does.
		loadingIcon.SetActive(leftButtonText == "" && rightButtonText == "" && !showCancelButton);
		background.gameObject.SetActive(!loadingIcon.activeSelf || info.gameObject.activeSelf);

        background.MakeBubbleFitContent();
		CenterPopup(gameObject, background, dismissButton, 1, heading.gameObject);

		dismissButton.SetActive(showCancelButton);

		var dif = transform.position;
		Bounds bb = background.MeshFilter.GetComponent<Renderer>().bounds;
		Vector3 c = dif - bb.center + background.offset;
		c.z = dif.z;

        return this;
    }

    /// <summary>
    /// Moves the popup so the background's render bounds land at background.offset, lowered by
    /// 0.25, provided the renderer moves with the popup. Example: popup at (0,0,5) with bounds
    /// centred at (1,2,5) and a zero offset gives (-1,-2.25,5). The bounds are read again after the
    /// move. The dismiss button goes to the top-right front corner, with x negated when
    /// dismissAlignment is below zero. The heading takes the mirrored left corner, moved 0.75
    /// inward and 0.1 down.
    /// </summary>
    public static void CenterPopup(GameObject popup, StretchyBubbleBackground background, GameObject dismissButton, int dismissAlignment = 1, GameObject heading = null)
    {
        var position = popup.transform.position;
        var rendererComponent = background.MeshFilter.GetComponent<Renderer>();
        var bounds = rendererComponent.bounds;
        var center = position - bounds.center + background.offset;
        center.z = position.z;
        center.y -= 0.25f;
        popup.transform.position = center;

        if (dismissButton != null)
        {
            bounds = rendererComponent.bounds;
            var newButtonPosition = bounds.center + bounds.extents;
            if (dismissAlignment < 0)
            {
                newButtonPosition.x = -newButtonPosition.x;
            }
            newButtonPosition.z = (bounds.center - bounds.extents).z;
            dismissButton.transform.position = newButtonPosition;
        }

		if (heading != null)
		{
			bounds = rendererComponent.bounds;

			var newHeadingPosition = bounds.center + bounds.extents;
			newHeadingPosition.x = -newHeadingPosition.x + 0.75f;
			newHeadingPosition.y = newHeadingPosition.y - 0.1f;
			newHeadingPosition.z = (bounds.center - bounds.extents).z;

			heading.transform.position = newHeadingPosition;
		}
    }

    public bool Dismissed
    {get; set;}
	public void Dismiss()
	{
		Dismissed = true;
		UIPopupMananger.Dismiss<GenericPopup>(this, UIMenuManager.TransitionType.Forward);
	}

	public void Dismiss(object metaData)
	{
		Dismissed = true;
		UIPopupMananger.Dismiss<GenericPopup>(this, UIMenuManager.TransitionType.Forward);
	}

    public GenericPopup ShowPopupAndTranslate(string infoText)
    {
        return ShowPopupAndTranslate(infoText, "", null, "", null, false);
    }

    public GenericPopup ShowPopupAndTranslate(string infoText, bool showCancelButton)
    {
        return ShowPopupAndTranslate(infoText, "", null, "", null, showCancelButton);
    }

    public GenericPopup ShowPopupAndTranslate(string infoText, string leftButtonText, Action leftButtonAction, string rightButtonText, Action rightButtonAction = null, bool showCancelButton = false)
	{
		return Show(LocalisationManager.GetLocalisedString(infoText), LocalisationManager.GetLocalisedString(leftButtonText), leftButtonAction, LocalisationManager.GetLocalisedString(rightButtonText), rightButtonAction, showCancelButton);
    }

	/// <summary>
	/// Both overloads get the instance through UIPopupMananger.ShowPopup, so calling either one
	/// also opens the popup.
	/// </summary>
	public static GenericPopup GetInstance(UIMenuManager.StackOptions stackOptions = UIMenuManager.StackOptions.Pop)
    {
		return UIPopupMananger.ShowPopup<GenericPopup>("GenericPopup", stackOptions);
    }

	public static GenericPopup GetInstance(string popupPrefabName, UIMenuManager.StackOptions stackOptions = UIMenuManager.StackOptions.Pop)
    {
		return UIPopupMananger.ShowPopup<GenericPopup>(popupPrefabName, stackOptions);
    }
}
