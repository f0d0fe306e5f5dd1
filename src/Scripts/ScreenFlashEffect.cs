/*
 * Triggers HeroCamera's flash vignette on Start and whenever Flash is called.
 */
using UnityEngine;

public class ScreenFlashEffect : MonoBehaviour
{
	public void Start()
	{
		Flash();
	}

	public void Flash()
	{
		HeroCamera.StartFlashScreenEffect();
	}
}
