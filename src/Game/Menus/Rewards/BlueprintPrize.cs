using UnityEngine;
using UnityEngine.UI;
using Gm;
using TMPro;
using ProgressionBlueprints;

public class BlueprintPrize : MonoBehaviour
{
	public WeaponUIMount mount;
	public TextMeshPro counter;
	public TextMeshPro itemName;
	public Animator Animator;
}
