/*
 * Holds an icon and two text ids describing one weapon stat.
 */
using UnityEngine;

public class WeaponStatDefinition : MonoBehaviour
{
	public Texture icon;
	public string nameId;
	public string upgradeId;
}
