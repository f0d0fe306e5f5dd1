/*
 * On start, hands its colour and brightness curve to LightingController as an interior lighting
 * effect.
 */
using UnityEngine;

public class InteriorLightingEffect : MonoBehaviour
{
    public Color color;
    public AnimationCurve brightness;

    void Start()
    {
        LightingController.StartInteriorLightingEffect(color, brightness);
    }
}
