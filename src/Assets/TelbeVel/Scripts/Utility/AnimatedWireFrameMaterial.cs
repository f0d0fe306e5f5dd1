/*
 * Pushes a base colour, wire colour and wire thickness from the inspector onto one material every
 * frame, through shader property IDs looked up once in Start.
 */
using UnityEngine;

public class AnimatedWireFrameMaterial : MonoBehaviour
{
	public Material material;

	public Color baseColour;

	public Color wireColour;

	public float wireThickness;

	private string colourName = "_Color";

	private string wireColourName = "_V_WIRE_Color";

	private string wireThicknessName = "_V_WIRE_Size";

	private int colourId;

	private int wireColourId;

	private int wireThicknessId;

	private void Start()
	{
		colourId = Shader.PropertyToID(colourName);
		wireColourId = Shader.PropertyToID(wireColourName);
		wireThicknessId = Shader.PropertyToID(wireThicknessName);
	}

	private void Update()
	{
		// Writing all three values each frame means changes to the fields, animated or edited,
		// appear at once; it relies on Start having set the IDs first.
		material.SetColor(colourId, baseColour);
		material.SetColor(wireColourId, wireColour);
		material.SetFloat(wireThicknessId, wireThickness);
	}
}
