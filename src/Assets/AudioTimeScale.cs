/*
 * Each frame, writes the midpoint between 1 and Time.timeScale to two exposed mixer parameters, so
 * a 0.2 time scale gives 0.6; while paused, both are held at 1.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioTimeScale : MonoBehaviour
{
	public AudioMixer mixer;

	private const string timeScaleName = "TimeScale";

	private const string heroTimeScaleName = "HeroTimeScale";

	private void Update()
	{
		if (TimeController.Paused)
		{
			mixer.SetFloat("TimeScale", 1f);
			mixer.SetFloat("HeroTimeScale", 1f);
		}
		else
		{
			mixer.SetFloat("TimeScale", (1f + Time.timeScale) * 0.5f);
			mixer.SetFloat("HeroTimeScale", (1f + Time.timeScale) * 0.5f);
		}
	}
}
