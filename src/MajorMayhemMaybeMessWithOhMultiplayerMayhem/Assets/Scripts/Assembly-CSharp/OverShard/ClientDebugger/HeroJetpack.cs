/*
 * Parents this object to a hero's chest attach point, shows or hides it along with the hero,
 * zeroes its local position and applies the hero's jetpack rotation offset. With autoAttach set
 * this happens at Start for the hero from Hero.GetHero; otherwise it happens when such a hero
 * enters the trigger.
 */
using UnityEngine;

public class HeroJetpack : MonoBehaviour
{
	private void Start()
	{
		if (this.autoAttach)
		{
			Hero hero = Hero.GetHero();
			if (hero != null)
			{
				base.transform.SetParent(hero.GetAttachPoint(HeroAttachPointId.Chest));
				hero.ControlVisibility(base.gameObject);
				base.transform.localPosition = Vector3.zero;
				base.transform.localRotation = Quaternion.Euler(hero.GetJetpackRotationOffset());
			}
		}
	}

	public void OnTriggerEnter(Collider collider)
	{
		CharacterController characterController = collider.GetComponent<CharacterController>();
		if (characterController != null)
		{
			Hero hero = characterController.GetComponent<Hero>();
			// A hero that is neither alive nor reviving does not pick up the jetpack.
			if (hero != null && (hero.IsAlive || hero.IsReviving))
			{
				base.transform.SetParent(hero.GetAttachPoint(HeroAttachPointId.Chest));
				hero.ControlVisibility(base.gameObject);
				base.transform.localPosition = Vector3.zero;
				base.transform.localRotation = Quaternion.Euler(hero.GetJetpackRotationOffset());
			}
		}
	}

	public bool autoAttach;
}
