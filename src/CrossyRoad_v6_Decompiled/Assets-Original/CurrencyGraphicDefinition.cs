/*
 * Exposes the top-left corner of a TextMeshPro gradient as a single text color.
 */
using TMPro;
using UnityEngine;

public class CurrencyGraphicDefinition : MonoBehaviour
{
	public VertexGradient textGradient;

	public Color textColor => textGradient.topLeft;
}
