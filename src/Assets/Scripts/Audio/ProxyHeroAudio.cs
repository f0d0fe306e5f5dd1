/*
 * Component that only holds a reference to a HeroAudio set.
 */
using UnityEngine;

public class ProxyHeroAudio : MonoBehaviour
{
	public HeroAudio heroAudio;
}
