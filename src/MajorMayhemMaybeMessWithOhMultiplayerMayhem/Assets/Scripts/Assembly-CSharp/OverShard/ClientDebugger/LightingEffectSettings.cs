/*
 * Holds an inspector-set brightness curve and a light colour that defaults to white.
 */
using UnityEngine;

public class LightingEffectSettings : MonoBehaviour
{
	[Header("Brightness curve")]
	public AnimationCurve brightness;

	[Header("Light colour")]
	public Color lightColour = Color.white;
}
