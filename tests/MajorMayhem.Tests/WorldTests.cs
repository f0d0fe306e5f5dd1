// J31: the world scrolls, its background tiles recycle and change set on cue; sky, water and the chase boulder follow.
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest
{
	[Fact]
	public void Experiment()
	{
		Engine.Build(() =>
		{
			var cam = GameAssets.Add<Camera>("MainCamera");
			cam.tag = "MainCamera";
			foreach (var part in GameAssets.Assets.levelScene) part(null);
		});
		Engine.Step();
		var tiles = Object.FindObjectOfType<EvironmentTileController>();
		System.Console.WriteLine(string.Join(",", tiles.tileInstances.Select(t => t.name + "@" + t.transform.localPosition.x)));
		GlobalSettings.BlendGlobalMovement(new Vector3(-20f, 0f, 0f), 1f);
		Engine.Run(10f, 0.05f);
		System.Console.WriteLine(GlobalSettings.GlobalMovement);
		System.Console.WriteLine(string.Join(",", tiles.tileInstances.Select(t => t.name + "@" + t.transform.localPosition.x)));
		System.Console.WriteLine(tiles.recycledTiles.Count);
	}
}
