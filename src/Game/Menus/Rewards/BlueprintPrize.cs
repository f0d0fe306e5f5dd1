/*
 * Holds scene references for a blueprint prize display: a weapon mount, count and name texts, and
 * an animator.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BlueprintPrize : MonoBehaviour
{
	public WeaponUIMount mount;
	public TextMeshPro counter;
	public TextMeshPro itemName;
	public Animator Animator;
}
