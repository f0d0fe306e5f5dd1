using UnityEngine;

public class EnvironmentTile : MonoBehaviour 
{
	public EnvironmentTile prefab;

	// This is the width of the tiles
	public float width = 100f;
}
