// The host's world assets: what every level scene holds around the hero's path. GlobalSettings carries the
// world's movement (zero until a SequencedGlobalMovement step blends it); the EvironmentTileController lays the
// background tiles of its EnvironmentTileSet across its width around the camera, moves them with the camera and the
// global movement, recycles the tiles that leave and lays new ones, and changes set when a
// SequencedBackgroundTileSetChange step cues it (the old set's end tile and the new set's start tile come first).
// The SkyDome turns its layers as the world moves; the WaterVolume under the path splashes and drags what falls in.
// The Jungle levels hold the motorcycle ride (MotorcycleAssets), whose steps cue the scrolling and the tile sets. In
// the Alpine levels a ChaseObject (a boulder) rolls after the hero once its step starts it (the scene event's call of
// StartChase), a ChaseObjectStopper on the path halts it, and it rests again when the hero respawns. Other areas add
// their steps to the level's sequence through Section (after the hero starts running, before the waves).
using UnityEngine;

public static class WorldAssets
{
	/// <summary>
	/// Shore tiles are 20 and 30 wide and road tiles are 20 wide. Every set also has 10-wide start
	/// and end tiles.
	/// </summary>
	public static EnvironmentTileSet Shore, Road;
	public static GameObject Splash;
	// The level scene's tile controller and chase boulder (null where the level has none).
	public static EvironmentTileController Tiles;
	public static ChaseObject Chase;

	static void AddTo(GameAssets.Catalog c)
	{
		Shore = TileSet("ShoreTiles", 20f, 30f);
		Road = TileSet("RoadTiles", 20f);
		Splash = GameAssets.Prefab("WaterSplash", go =>
		{
			var recycler = go.AddComponent<RecycleObject>();
			recycler.onTimeout = true;
			// A splash is recycled one second after it appears.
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
			set.startTile = Tile(name + "Start", 10f);
			set.endTile = Tile(name + "End", 10f);
			for (int i = 0; i < widths.Length; i++)
			{
				// Tiles are named after the set plus their index, for example ShoreTiles0 and
				// ShoreTiles1.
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
			// The ground box matches the tile's width and is 1 high and 10 deep.
			ground.size = new Vector3(width, 1f, 10f);
			ground.gameObject.AddComponent<EnvironmentTileCollision>();
		}).GetComponent<EnvironmentTile>();
	}

	static void BuildWorld(LevelDefinition level)
	{
		GameAssets.Add<GlobalSettings>("GlobalSettings");

		// The static field is overwritten for every level scene built.
		var tiles = Tiles = GameAssets.Add<EvironmentTileController>("EnvironmentTiles");
		tiles.transform.position = new Vector3(0f, -1f, 30f);
		tiles.width = 200f;
		// The controller covers 200 units around the camera, with gaps of 0 to 2 between tiles.
		tiles.spacing = new MinMaxValue(0f, 2f);
		tiles.tileSet = Shore;

		var sky = GameAssets.Add<SkyDome>("SkyDome");
		foreach (var layer in new[] { "Clouds", "Mountains" })
		{
			var dome = GameAssets.Add<MeshFilter>(layer, sky.transform);
			dome.sharedMesh = new Mesh { name = layer, bounds = new Bounds(Vector3.zero, new Vector3(200f, 100f, 200f)) };
			dome.gameObject.AddComponent<MeshRenderer>();
		}

		var water = GameAssets.Add<WaterVolume>("WaterVolume");
		water.transform.position = new Vector3(LevelLength * 0.5f, -6f, 0f);
		var volume = water.gameObject.AddComponent<BoxCollider>();
		// Centred at half the path and 200 longer than it, the box reaches 100 units past each
		// end. Vertically it spans -10 to -2.
		volume.size = new Vector3(LevelLength + 200f, 8f, 60f);
		volume.isTrigger = true;
		water.waterVolume = volume;
		water.splashEffect = Splash;
		water.gameObject.layer = LayerMask.NameToLayer("Water");

		// Both statics are reset on every level, so they are null outside the Alpine and Jungle
		// worlds.
		Chase = level != null && level.world == World.Alpine ? BuildChase() : null;
		MotorcycleAssets.Bike = level != null && level.world == World.Jungle ? MotorcycleAssets.BuildRide() : null;
	}

	// The boulder waits behind the path's start, beside the hero's line; its step in the level's sequence starts it rolling.
	static ChaseObject BuildChase()
	{
		var anchor = GameAssets.Object("ChaseAnchor");
		anchor.transform.position = new Vector3(-30f, 1.5f, -2f);
		var boulder = GameAssets.Add<ChaseObject>("Boulder", anchor.transform);
		boulder.Rigidbody = boulder.gameObject.AddComponent<Rigidbody>();
		// Kinematic, so physics does not move the boulder before the chase starts.
		boulder.Rigidbody.isKinematic = true;
		boulder.Rigidbody.mass = 50f;
		boulder.gameObject.AddComponent<SphereCollider>().radius = 1.5f;
		boulder.rollingSound = boulder.gameObject.AddComponent<AudioSource>();
		boulder.rollingSound.clip = GameAssets.Sound("BoulderRolling", 2f);
		boulder.rollingSound.loop = true;
		var stopper = GameAssets.Add<BoxCollider>("ChaseStopper");
		stopper.transform.position = new Vector3(ChaseStopX, 2f, -2f);
		stopper.size = new Vector3(1f, 4f, 2f);
		stopper.gameObject.AddComponent<ChaseObjectStopper>();
		Section("Chase").onSequenceStart += step =>
		{
			boulder.StartChase();
			// The step ends as soon as the chase starts, so the sequence goes on while the boulder
			// rolls.
			step.EndSequence();
		};
		return boulder;
	}

	// A step of the level's sequence, run after the hero starts running and before the waves, in the order added.
	public static LevelSequence Section(string name)
	{
		// The scene must hold LevelSequence with a child named Waves, or this line throws.
		var root = GameObject.Find("LevelSequence").transform;
		var section = LoadoutAssets.Defaults(GameAssets.Add<LevelSequence>(name, root));
		// Taking Waves' index pushes Waves down one place. Sections therefore keep the order they
		// were added and all run before Waves.
		section.transform.SetSiblingIndex(root.Find("Waves").GetSiblingIndex());
		return section;
	}

	const float LevelLength = LevelAssets.PathLength;
	/// <summary>
	/// The stopper sits at 60% of the path, for example 600 on a path of 1000.
	/// </summary>
	public const float ChaseStopX = LevelLength * 0.6f;
}
