/*
 * Shows three star icons above mission levels on the map, each using the achieved or unachieved
 * material for its target score. Every frame it turns them to face away from the map camera and
 * fades their vertex alpha by camera distance.
 */
using UnityEngine;

public class MapLevelSelectorStars : MonoBehaviour
{
	public LevelMapController MapController {get; set;}

	public Renderer[] starIcons;
	Mesh[] starMeshes;

	public MinMaxValue fadeDistanceRange = new MinMaxValue(100.0f, 200.0f);

	public Material unachieveMaterial;
	public Material achieveMaterial;

	public Transform cameraFacingNode;
	Color[] meshColours;
	public GameObject starAwardedEffect;
	public GameObject starAppearEffect;

	void Awake()
	{
		// The inspector value of achieveMaterial is replaced by the first icon's shared material,
		// so starIcons must hold at least one renderer.
		achieveMaterial = starIcons[0].sharedMaterial;

		starMeshes = new Mesh[starIcons.Length];
		for (int i = 0; i < starIcons.Length; i++)
		{
			// Reading .mesh gives each renderer its own mesh instance, so writing vertex colours
			// here does not change other objects that use the same mesh.
			starMeshes[i] = starIcons[i].GetComponent<MeshFilter>().mesh;
		}

		// One colour array sized to the first mesh is assigned to every star mesh, so all star
		// meshes need that same vertex count.
		meshColours = new Color[starMeshes[0].vertexCount];
		for (int i = 0; i < meshColours.Length; i++)
		{
			meshColours[i] = Color.white;
		}
	}


	public void Hide()
	{
		for (int i = 0; i < starIcons.Length; i++)
		{
			starIcons[i].enabled = false;
		}
	}


	public void Display(LevelDefinition levelDefinition)
	{
		if (levelDefinition.levelType != LevelType.Mission)
		{
			for (int i = 0; i < starIcons.Length; i++)
			{
				starIcons[i].enabled = false;
			}

			return;
		}

		for (int i = 0; i < starIcons.Length; i++)
		{
			starIcons[i].enabled = true;
		}

		// Fixed indexes 0 to 2 mean starIcons needs at least three entries for mission levels.
		starIcons[0].sharedMaterial = levelDefinition.TargetScore1Complete ? achieveMaterial : unachieveMaterial;
		starIcons[1].sharedMaterial = levelDefinition.TargetScore2Complete ? achieveMaterial : unachieveMaterial;
		starIcons[2].sharedMaterial = levelDefinition.TargetScore3Complete ? achieveMaterial : unachieveMaterial;
	}


	void Update()
	{
		// do nothing on the editor scene
		if (MapController == null)
		{
			return;
		}

		// The target point is this position mirrored away from the camera, so the node's forward
		// axis points directly away from the camera.
		cameraFacingNode.LookAt(transform.position + (transform.position - MapController.mapCamera.transform.position),
			MapController.mapCamera.transform.up);

		float distance = Vector3.Distance(transform.position, MapController.mapCamera.transform.position);

		// The alpha is 1 minus GetT of the camera distance over fadeDistanceRange, which defaults
		// to 100 to 200, so the stars fade as GetT rises.
		float t = 1.0f - fadeDistanceRange.GetT(distance);

		for (int i = 0; i < meshColours.Length; i++)
		{
			meshColours[i].a = t;
		}
		for (int i = 0; i < starMeshes.Length; i++)
		{
			starMeshes[i].colors = meshColours;
		}
	}
}
