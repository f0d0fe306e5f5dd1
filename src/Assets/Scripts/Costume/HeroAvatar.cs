/*
 * Holds an avatar's model, animator controller, companion and scale and offset tweaks; SetAvatar
 * hands this component to the current hero and makes its companion the current one.
 */
using UnityEngine;

public class HeroAvatar : MonoBehaviour
{
	public GameObject avatar;

	public RuntimeAnimatorController animationController;

	public Companion companion;

	public float weaponScale = 1f;

	public float helmetScale = 1f;

	public Vector3 headOffset = Vector3.zero;

	public Vector3 helmetOffset = Vector3.zero;

	public Vector3 jetpackRotationOffset = Vector3.zero;

	public void SetAvatar()
	{
		Hero.GetHero().SetHeroAvatar(this);
		Companion.SetCurrentCompanion(companion);
	}
}
