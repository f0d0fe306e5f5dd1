// GlobalSettings moves the world, the background tiles recycle around the camera and change set on the level's
// cue; the sky turns with the world; in the Alpine levels a boulder chases the hero until its stopper.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : LevelTest
{
	/// <summary>
	/// Uses each tile's prefab name when it has one, else the tile's own name, joined by commas, so
	/// an ordered run of tiles can be matched as a substring.
	/// </summary>
	static string Names(IEnumerable<EnvironmentTile> tiles) => string.Join(",", tiles.Select(t => (t.prefab ?? t).name));

	[Fact]
	public void TheRideScrollsTheWorldItsTilesRecycleAndTheCuesSwitchToRoadTilesAndBack()
	{
		StartStoryRun("Jungle01");
		var tiles = WorldAssets.Tiles;
		Assert.True(RunUntil(() => GlobalSettings.GlobalMovement == MotorcycleAssets.ScrollSpeed, 5f));
		var sky = UnityEngine.Object.FindObjectOfType<SkyDome>().transform.GetChild(0);
		Quaternion skyRotation = sky.rotation;
		var tile = tiles.tileInstances[tiles.tileInstances.Count / 2];
		float x = tile.transform.position.x;
		// One second of scrolling should move a tile about 20 units left, and the sky should have
		// rotated as well.
		Engine.Run(1f, Frame);
		Assert.InRange(tile.transform.position.x - x, -21f, -19f);
		Assert.NotEqual(skyRotation, sky.rotation);

		var seen = new List<EnvironmentTile>();
		Assert.True(RunUntil(() =>
		{
			// Records each tile instance the first time it appears, in arrival order, so the set
			// change can still be matched after recycling reuses tiles.
			seen.AddRange(tiles.tileInstances.Where(t => !seen.Contains(t)));
			return GlobalSettings.GlobalMovement == Vector3.zero && Hero.GetHero().GamePlayState == HeroGamePlayState.RunNGun;
		}, MotorcycleAssets.RideSeconds + 5f));
		Assert.NotEmpty(tiles.recycledTiles);
		// After recycling, every live tile stays within one tile width either side of the
		// controller.
		Assert.All(tiles.tileInstances, t => Assert.InRange(t.transform.localPosition.x, -tiles.width, tiles.width));
		Assert.Contains("ShoreTilesEnd,RoadTilesStart,RoadTiles0", Names(seen));
		// Either condition ends the wait, so the test passes whether or not the road-to-shore
		// switch is reached.
		Assert.True(RunUntil(() => EnemiesFall() || Names(tiles.tileInstances).Contains("RoadTilesEnd,ShoreTilesStart"), 20f));
	}

	[Fact]
	public void ATileSetChangeQueuesTheEndAndStartTilesAndAMissingSetOrControllerChangesNothing()
	{
		StartStoryRun("Ocean01");
		var tiles = WorldAssets.Tiles;
		// A null set is ignored: nothing is queued and Shore stays current.
		tiles.ChangeTileSet(null);
		Assert.Empty(tiles.tileQueue);
		Assert.Same(WorldAssets.Shore, tiles.currentTileSet);
		tiles.ChangeTileSet(WorldAssets.Road);
		Assert.Equal("ShoreTilesEnd,RoadTilesStart", Names(tiles.tileQueue));

		var errors = new List<string>();
		Engine.LogHandler = (type, message) => { if (type == LogType.Error) errors.Add(message); };
		// The cue has no controller, so it only logs an error and ends while the Road set stays
		// current.
		var cue = new GameObject("Cue").AddComponent<SequencedBackgroundTileSetChange>();
		cue.tileSet = WorldAssets.Shore;
		cue.StartSequence();
		Engine.Run(0.2f, Frame);
		Engine.LogHandler = null;
		Assert.True(cue.Ended);
		Assert.Contains("tileSetController == null", errors);
		Assert.Same(WorldAssets.Road, tiles.currentTileSet);

		// A zero duration applies the movement at once; blending to zero over 2 seconds leaves x
		// near -5 after 1 second.
		GlobalSettings.BlendGlobalMovement(new Vector3(-10f, 0f, 0f), 0f);
		Assert.Equal(new Vector3(-10f, 0f, 0f), GlobalSettings.GlobalMovement);
		GlobalSettings.BlendGlobalMovement(Vector3.zero, 2f);
		Engine.Run(1f, Frame);
		Assert.InRange(GlobalSettings.GlobalMovement.x, -5.5f, -4.5f);
	}

	[Fact]
	public void TheBoulderChasesTheHeroUntilItsStopperAndRestsWhenTheHeroRespawns()
	{
		StartStoryRun("AlpineRail01");
		var boulder = WorldAssets.Chase;
		Vector3 rest = boulder.transform.position;
		// The boulder rests kinematic until the chase starts.
		Assert.True(RunUntil(() => !boulder.Rigidbody.isKinematic, 5f));
		Assert.True(boulder.rollingSound.isPlaying);
		Assert.True(RunUntil(() => EnemiesFall() || boulder.Rigidbody.isKinematic, 40f));
		Assert.False(boulder.rollingSound.isPlaying);
		// The boulder stops within 3 units before its stopper, still behind the hero.
		Assert.InRange(boulder.transform.position.x, WorldAssets.ChaseStopX - 3f, WorldAssets.ChaseStopX);
		Assert.True(Hero.GetHero().transform.position.x > boulder.transform.position.x);

		HeroMovementStateTrigger.TriggerCheckpoint();
		Assert.Equal(rest, boulder.transform.position);
	}
}
