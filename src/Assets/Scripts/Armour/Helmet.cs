/*
 * Component holding a helmet's hero attach point and fly-off effect.
 */
using UnityEngine;

public class Helmet : MonoBehaviour
{
	public HeroAttachPointId attachPoint;

	public GameObject flyOffEffect;

	public Helmet(Helmet other)
	{
		flyOffEffect = other.flyOffEffect;
	}
}
