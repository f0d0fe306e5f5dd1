/*
 * Renders one weapon attribute row: its icon, a localised name or a locked message with the
 * required level, a tick or lock icon, and a background material. ShowHelpTip spawns a copy of the
 * help tip object using the key stored by the last DisplayAttribute call. Awake captures the
 * label's starting colour for use on locked rows.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeaponAttributeDisplay : MonoBehaviour
{
	private void Awake()
	{
		// This must run before DisplayAttribute, which applies the captured colour to locked rows
		// and white to unlocked ones.
		this.lockedColour = this.statName.color;
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public void DisplayAttribute(string nameId, Material icon, bool unlocked, bool canUpgrade, int requiredLevel)
	{
		base.gameObject.SetActive(true);
		this.iconRenderer.material = icon;
		this.helpTip = nameId + "_HELPTIP";
		// A locked but upgradable attribute still shows its real name and the unlocked background,
		// while keeping the lock icon and the locked colour.
		if (unlocked || canUpgrade)
		{
			this.statName.text = LocalisationManager.GetLocalisedString(nameId);
		}
		else
		{
			// Clearing the key makes ShowHelpTip do nothing for rows that show the required level.
			this.helpTip = "";
			this.statName.text = LocalisationManager.GetLocalisedString("ID_WEAPON_STAT_LOCKED", new string[]
			{
				requiredLevel.ToStringLookup("")
			});
		}
		this.tickIcon.SetActive(unlocked);
		this.lockIcon.SetActive(!unlocked);
		this.backgroundRenderer.sharedMaterial = ((unlocked || canUpgrade) ? this.backgroundUnlocked : this.backgroundLocked);
		this.statName.color = (unlocked ? Color.white : this.lockedColour);
	}

	public void ShowHelpTip()
	{
		if (string.IsNullOrEmpty(this.helpTip))
		{
			return;
		}
		string localisedString = LocalisationManager.GetLocalisedString(this.helpTip);
		if (string.IsNullOrEmpty(localisedString))
		{
			return;
		}
		// The text is set on the template object before it is instantiated, so the spawned copy
		// carries it.
		this.helpTipObject.GetComponentInChildren<TextMeshPro>().text = localisedString;
		UnityEngine.Object.Instantiate<GameObject>(this.helpTipObject, base.transform.position, base.transform.rotation);
	}

	public TextMeshPro statName;

	public Renderer backgroundRenderer;

	public Material backgroundLocked;

	public Material backgroundUnlocked;

	public Renderer iconRenderer;

	public GameObject tickIcon;

	public GameObject lockIcon;

	public GameObject helpTipObject;

	public string helpTip;

	private Color lockedColour;
}
