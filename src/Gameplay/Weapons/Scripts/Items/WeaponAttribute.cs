/*
 * Serializable data for one weapon attribute's icon, unlock level, display flag and heading text
 * id.
 */
using UnityEngine;

[System.Serializable]
public class WeaponAttribute
{
	public Material icon;
	public int unlockLevel;
	public bool showStat = true;
	
	public string headingId = "ID_SPECIAL";
}
