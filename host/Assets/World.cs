// The host's world assets (J31): what every level scene holds around the hero's path. GlobalSettings carries the
// world's movement (zero until a SequencedGlobalMovement step blends it); the EvironmentTileController lays the
// background tiles of its EnvironmentTileSet across its width around the camera, moves them with the camera and the
// global movement, recycles the tiles that leave and lays new ones, and changes set when a
// SequencedBackgroundTileSetChange step cues it (the old set's end tile and the new set's start tile come first).
// The SkyDome turns its layers as the world moves, the WaterVolume under the path splashes and drags what falls in,
// and the ChaseObject (a boulder) rolls after the hero once started and rests again when the hero respawns.
using UnityEngine;

static class WorldAssets
{
	public static EnvironmentTileSet Shore, Road;
	public static GameObject Splash;

	static void AddTo(GameAssets.Catalog c)
	{
		Shore = TileSet("ShoreTiles", 60f, 80f);
		Road = TileSet("RoadTiles", 50f);
		Splash = GameAssets.Prefab("WaterSplash", go =>
		{
			var recycler = go.AddComponent<RecycleObject>();
			recycler.onTimeout = true;
			recycler.timeout = 1f;
		});
		c.levelScene.Add(BuildWorld);
	}

	// A set of background tiles of the given widths, with a start and an end tile of their own.
	static EnvironmentTileSet TileSet(string name, params float[] widths)
	{
		return GameAssets.Prefab(name, go =>
		{
			var set = go.AddComponent<EnvironmentTileSet>();
			set.startTile = Tile(name + "Start", 40f);
			set.endTile = Tile(name + "End", 40f);
			for (int i = 0; i < widths.Length; i++)
			{
				set.tiles.Add(Tile(name + i, widths[i]));
			}
		}).GetComponent<EnvironmentTileSet>();
	}

	static EnvironmentTile Tile(string name, float width)
	{
		return GameAssets.Prefab(name, go =>
		{
			go.AddComponent<EnvironmentTile>().width = width;
			var ground = GameAssets.Add<BoxCollider>("Ground", go.transform);
			ground.size = new Vector3(width, 1f, 10f);
			ground.gameObject.AddComponent<EnvironmentTileCollision>();
		}).GetComponent<EnvironmentTile>();
	}

	static void BuildWorld(LevelDefinition level)
	{
		GameAssets.Add<GlobalSettings>("GlobalSettings");

		var tiles = GameAssets.Add<EvironmentTileController>("EnvironmentTiles");
		tiles.transform.position = new Vector3(0f, -1f, 30f);
		tiles.width = 400f;
		tiles.spacing = new MinMaxValue(0f, 5f);
		tiles.tileSet = Shore;

		var sky = GameAssets.Add<SkyDome>("SkyDome");
		foreach (var layer in new[] { "Clouds", "Mountains" })
		{
			var dome = GameAssets.Add<MeshFilter>(layer, sky.transform);
			dome.sharedMesh = new Mesh { name = layer, bounds = new Bounds(Vector3.zero, new Vector3(800f, 200f, 800f)) };
			dome.gameObject.AddComponent<MeshRenderer>();
		}

		var water = GameAssets.Add<WaterVolume>("WaterVolume");
		water.transform.position = new Vector3(LevelLength * 0.5f, -6f, 0f);
		var volume = water.gameObject.AddComponent<BoxCollider>();
		volume.size = new Vector3(LevelLength + 200f, 8f, 60f);
		volume.isTrigger = true;
		water.waterVolume = volume;
		water.splashEffect = Splash;
		water.gameObject.layer = LayerMask.NameToLayer("Water");

		var chase = GameAssets.Object("ChaseAnchor");
		chase.transform.position = new Vector3(-20f, 1.5f, 0f);
		var boulder = GameAssets.Add<ChaseObject>("Boulder", chase.transform);
		boulder.Rigidbody = boulder.gameObject.AddComponent<Rigidbody>();
		boulder.Rigidbody.isKinematic = true;
		boulder.gameObject.AddComponent<SphereCollider>().radius = 1.5f;
		boulder.rollingSound = boulder.gameObject.AddComponent<AudioSource>();
		boulder.rollingSound.clip = GameAssets.Sound("BoulderRolling", 2f);
		boulder.rollingSound.loop = true;
	}

	const float LevelLength = 200f;
}
