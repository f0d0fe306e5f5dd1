/*
 * Shows a case model with its tier label in a given rarity colour or in grey. SetCase(null) hides
 * the whole object, and Awake does the same if no case was set beforehand. While flashing is on,
 * Update alternates the label between the open text and the tier text.
 */
using UnityEngine;
using TMPro;

public class CaseMenuItemSimple : MonoBehaviour
{
	public WeaponUIMount uiMount;

	public TextMeshPro caseTier;

	public RaritySettings raritySettings;
	
	string caseTierText = "";

	/// <summary>
	/// Set by SetCase so that an Awake running after a case was assigned doesn't hide the object.
	/// </summary>
	bool caseSet;
	
	void Awake()
	{
		if (!caseSet)
		{
			SetCase(null);
		}
	}

	bool flashOpen;

	public void FlashOpenText(bool flash = true)
	{
		flashOpen = flash;
	}

	void Update()
	{
		// The integer part of time × 0.66 flips parity about every 1.52 s. The label shows the
		// open text for the first 1.52 s, then the tier for the next 1.52 s, and so on.
		if (flashOpen && (int)(Time.unscaledTime * 0.66) % 2 ==  0)
		{
			caseTier.SetText(LocalisationManager.GetLocalisedString("ID_OPEN"));
		}
		else
		{
			caseTier.SetText(caseTierText);
		}
	}

	public void SetCase(RewardCase rewardCase, bool greyScale = false)
	{
		// A new case always starts with flashing off.
		flashOpen = false;

		if (rewardCase == null)
		{
			gameObject.SetActive(false);
			return;
		}

		caseSet = true;

		gameObject.SetActive(true);

		uiMount.ClearWeaponMount();

		uiMount.MountInstanceOfPrefab(rewardCase.gameObject, greyScale);

		caseTierText = rewardCase.GetLocalisedShortName();
		caseTier.text = caseTierText;

		if (!greyScale)
		{
			// The label colour follows the rarity in rewards.atLeastOneOfTeir, unless the case is
			// shown greyed.
			caseTier.colorGradient = raritySettings.GetRaritySettings(rewardCase.rewards.atLeastOneOfTeir).textGradient;
		}
		else
		{
			caseTier.colorGradient = raritySettings.greyScale;
		}
	}

	public void SetGreyScalar(float grey)
	{
		// Sets _GreyScalar on each child renderer whose material has that property and skips the
		// others.
		foreach (var filter in GetComponentsInChildren<MeshFilter>())
		{
			var renderer = filter.GetComponent<Renderer>();

			if (renderer != null && renderer.material.HasProperty("_GreyScalar"))
			{
				renderer.material.SetFloat("_GreyScalar", grey);	
			}
		}
	}
}
