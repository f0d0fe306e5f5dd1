/*
 * In Awake, caches the nearest Hero among its parents and its own Shootable.
 */
using UnityEngine;

public class HeroCollider : MonoBehaviour
{
	public Hero Hero { get; set; }
	public Shootable Shootable { get; set; }

	void Awake()
	{
		Hero = this.GetComponentInParent<Hero>();
		Shootable = GetComponent<Shootable>();
	}
}
