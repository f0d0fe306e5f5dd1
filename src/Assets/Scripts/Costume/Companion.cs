using UnityEngine;

// The hero's companion who talks in speech bubbles; the current one comes with the hero avatar.
public class Companion : MonoBehaviour
{
	static Companion currentCompanion;

	public Material[] popupAvatars;
	public string textIdSuffix = "";

	public static void SetCurrentCompanion(Companion companion)
	{
		currentCompanion = companion;
	}

	public static Companion GetCurrentCompanion()
	{
		if (currentCompanion == null)
		{
			currentCompanion = FindObjectOfType<Companion>();
		}
		return currentCompanion;
	}

	public Material GetPopupAvatar(PopupAvatarType avatarType)
	{
		int index = (int)avatarType;
		if (popupAvatars == null || popupAvatars.Length == 0)
		{
			return null;
		}
		return popupAvatars[index < popupAvatars.Length ? index : 0];
	}

	// A companion may have its own version of a line: textId + its suffix, when the language has it.
	public static string ProcessString(string textId)
	{
		Companion companion = GetCurrentCompanion();
		if (companion == null || string.IsNullOrEmpty(companion.textIdSuffix) || string.IsNullOrEmpty(textId))
		{
			return textId;
		}

		string companionTextId = textId + companion.textIdSuffix;
		return LocalisationManager.GetLocalisedString(companionTextId) != companionTextId ? companionTextId : textId;
	}
}
