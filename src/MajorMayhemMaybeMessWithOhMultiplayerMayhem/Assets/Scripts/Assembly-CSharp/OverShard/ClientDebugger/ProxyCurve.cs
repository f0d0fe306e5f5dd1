/*
 * Holds one public AnimationCurve, editable in the Unity Inspector.
 */
using UnityEngine;

public class ProxyCurve : MonoBehaviour
{
	public AnimationCurve curve;
}
