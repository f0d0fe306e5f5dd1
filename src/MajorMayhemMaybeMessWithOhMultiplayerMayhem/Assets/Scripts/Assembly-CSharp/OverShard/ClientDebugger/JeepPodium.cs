/*
 * Each frame, sets this object's height to the ground under the hero, found by a sphere cast
 * downward from 10 units above the hero; if nothing is hit, the height stays as it was.
 */
using UnityEngine;

public class JeepPodium : MonoBehaviour
{
	private void Start()
	{
		this.hero = Hero.GetHero();
	}

	private void Update()
	{
		Vector3 position = base.transform.position;
		RaycastHit raycastHit;
		if (Physics.SphereCast(this.hero.transform.position + Vector3.up * 10f, 0.2f, Vector3.down, out raycastHit, Mathf.Abs(100f), this.groundLayers.layerMask.value))
		{
			position.y = raycastHit.point.y;
		}
		base.transform.position = position;
	}

	public ProxyLayerMask groundLayers;

	private Hero hero;
}
