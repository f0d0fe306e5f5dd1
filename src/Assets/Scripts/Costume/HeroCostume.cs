/*
 * Builds the hero's current armour pieces and wigs into two arrays indexed by ArmourPieceId and
 * WigId. Each slot starts from this component's default piece, and any non-null piece from the
 * equipped kevlar or helmet item replaces it. Awake builds the arrays and then subscribes to the
 * static loadout events, which rebuild them whenever kevlar or a helmet changes. OnDestroy removes
 * these subscriptions. The preview methods write single entries into the current arrays without
 * touching the loadout, and they do nothing until the arrays exist. Every successful build or
 * preview raises onCostumeChanged.
 */
using System;
using UnityEngine;

public class HeroCostume : MonoBehaviour
{
	public ArmourPiece fullWig;

	public ArmourPiece hatWig;

	public ArmourPiece helmetWig;

	public ArmourPiece hatWigAlt;

	public ArmourPiece naked;

	public ArmourPiece pants;

	public ArmourPiece kevlar;

	public ArmourPiece helmet;

	public ArmourPiece roboMayhem;

	public Action onCostumeChanged;

	public ArmourPiece[] ArmourPieces { get; private set; }

	public ArmourPiece[] Wigs { get; private set; }

	private void Awake()
	{
		UpdateCostumeFromLoadout();
		LoadoutManager.onKevlarChanged += UpdateCostumeFromLoadout;
		LoadoutManager.onHelmetChanged += UpdateCostumeFromLoadout;
	}

	private void OnDestroy()
	{
		// The events are static, so without this they would keep calling into this component after
		// it is destroyed.
		LoadoutManager.onKevlarChanged -= UpdateCostumeFromLoadout;
		LoadoutManager.onHelmetChanged -= UpdateCostumeFromLoadout;
	}

	public void UpdateCostumeFromLoadout(bool newItemEffect = false)
	{
		// Fresh arrays are made on every call, so any preview written earlier is lost when the
		// loadout changes.
		ArmourPieces = new ArmourPiece[HeroArmourHelper.Int(ArmourPieceId.Count)];
		ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Naked)] = naked;
		ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Pants)] = pants;
		ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Kevlar)] = kevlar;
		ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Helmet)] = helmet;
		ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.RoboMayhem)] = roboMayhem;
		KevlarItem equippedKevlar = LoadoutManager.EquippedKevlar;
		if (equippedKevlar.naked != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Naked)] = equippedKevlar.naked;
		}
		if (equippedKevlar.pants != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Pants)] = equippedKevlar.pants;
		}
		if (equippedKevlar.kevlar != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Kevlar)] = equippedKevlar.kevlar;
		}
		if (equippedKevlar.robo != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.RoboMayhem)] = equippedKevlar.robo;
		}
		HelmetItem equippedHelmet = LoadoutManager.EquippedHelmet;
		if (equippedHelmet.helmet != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Helmet)] = equippedHelmet.helmet;
		}
		// Every wig slot starts null and is filled only where the kevlar item supplies a wig. If
		// the item has no hatWig, for example, Wigs[HatWig] stays null while the hatWig field
		// keeps its earlier value.
		Wigs = new ArmourPiece[HeroArmourHelper.Int(WigId.Count)];
		if (equippedKevlar.fullWig != null)
		{
			Wigs[HeroArmourHelper.Int(WigId.FullWig)] = (fullWig = equippedKevlar.fullWig);
		}
		if (equippedKevlar.hatWig != null)
		{
			Wigs[HeroArmourHelper.Int(WigId.HatWig)] = (hatWig = equippedKevlar.hatWig);
		}
		if (equippedKevlar.helmetWig != null)
		{
			Wigs[HeroArmourHelper.Int(WigId.HelmetWig)] = (helmetWig = equippedKevlar.helmetWig);
		}
		if (equippedKevlar.hatWigAlt != null)
		{
			Wigs[HeroArmourHelper.Int(WigId.HatWigAlt)] = (hatWigAlt = equippedKevlar.hatWigAlt);
		}
		if (this.onCostumeChanged != null)
		{
			this.onCostumeChanged();
		}
	}

	public void PreviewKevlarItem(KevlarItem kevlarItem)
	{
		if (ArmourPieces == null || Wigs == null)
		{
			return;
		}
		// A null part keeps whatever entry is already there, which can be a piece from an earlier
		// preview, because the array is not rebuilt here.
		if (kevlarItem.naked != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Naked)] = kevlarItem.naked;
		}
		if (kevlarItem.pants != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Pants)] = kevlarItem.pants;
		}
		if (kevlarItem.kevlar != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Kevlar)] = kevlarItem.kevlar;
		}
		if (kevlarItem.robo != null)
		{
			ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.RoboMayhem)] = kevlarItem.robo;
		}
		// Unlike the armour parts, wigs are written even when null, so a preview can clear a wig
		// slot together with its field.
		Wigs[HeroArmourHelper.Int(WigId.FullWig)] = (fullWig = kevlarItem.fullWig);
		Wigs[HeroArmourHelper.Int(WigId.HatWig)] = (hatWig = kevlarItem.hatWig);
		Wigs[HeroArmourHelper.Int(WigId.HelmetWig)] = (helmetWig = kevlarItem.helmetWig);
		Wigs[HeroArmourHelper.Int(WigId.HatWigAlt)] = (hatWigAlt = kevlarItem.hatWigAlt);
		if (this.onCostumeChanged != null)
		{
			this.onCostumeChanged();
		}
	}

	public void PreviewHelmetItem(HelmetItem helmetItem)
	{
		// Only ArmourPieces is checked. The event fires even when the item has no helmet and
		// nothing changed.
		if (ArmourPieces != null)
		{
			if (helmetItem.helmet != null)
			{
				ArmourPieces[HeroArmourHelper.Int(ArmourPieceId.Helmet)] = helmetItem.helmet;
			}
			if (this.onCostumeChanged != null)
			{
				this.onCostumeChanged();
			}
		}
	}
}
