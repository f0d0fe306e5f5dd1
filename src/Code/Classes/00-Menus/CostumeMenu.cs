using System.Collections.Generic;
using UnityEngine;
using TMPro;

// The "CostumeMenu" UIMenu: the podium turns to the costume camera and the owned helmets and kevlars can be worn.
public class CostumeMenu : MonoBehaviour
{
	public TextMeshPro helmetName;
	public TextMeshPro kevlarName;

	public void DisplayCostumeMenu()
	{
		PodiumMenuBackground.TransitionsToCostumeState();
		ShowEquipped();
	}

	public void NextHelmet()
	{
		WearNext(LoadoutManager.helmetItems, LoadoutManager.EquippedHelmet);
	}

	public void NextKevlar()
	{
		WearNext(LoadoutManager.kevlarItems, LoadoutManager.EquippedKevlar);
	}

	void WearNext<T>(List<T> items, T equipped) where T : InventoryItem
	{
		int start = items.IndexOf(equipped);
		for (int i = 1; i <= items.Count; i++)
		{
			T item = items[(start + i) % items.Count];
			if (item.IsOwned())
			{
				item.Equip();
				LoadSaveManager.MarkDirty();
				break;
			}
		}
		ShowEquipped();
	}

	void ShowEquipped()
	{
		if (helmetName != null && LoadoutManager.EquippedHelmet != null)
		{
			helmetName.text = LoadoutManager.EquippedHelmet.GetLocalisedName();
		}
		if (kevlarName != null && LoadoutManager.EquippedKevlar != null)
		{
			kevlarName.text = LoadoutManager.EquippedKevlar.GetLocalisedName();
		}
	}
}
