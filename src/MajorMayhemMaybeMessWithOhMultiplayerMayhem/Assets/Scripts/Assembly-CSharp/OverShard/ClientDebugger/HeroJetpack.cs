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
		CharacterController component = collider.GetComponent<CharacterController>();
		if (component != null)
		{
			Hero component2 = component.GetComponent<Hero>();
			if (component2 != null && (component2.IsAlive || component2.IsReviving))
			{
				base.transform.SetParent(component2.GetAttachPoint(HeroAttachPointId.Chest));
				component2.ControlVisibility(base.gameObject);
				base.transform.localPosition = Vector3.zero;
				base.transform.localRotation = Quaternion.Euler(component2.GetJetpackRotationOffset());
			}
		}
	}

	public bool autoAttach;
}
