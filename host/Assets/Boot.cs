// The host's boot assets (J1): the persistent managers that InitialisationController spawns in the splash scene,
// and the menus the boot ends on ("MainMenu", "HUDSimpleMenu").
using UnityEngine;

static class BootAssets
{
	static void AddTo(GameAssets.Catalog c)
	{
		Persistent(c, "TimeController", go => go.AddComponent<TimeController>());
		Persistent(c, "LoadSaveManager", go => go.AddComponent<LoadSaveManager>().autoLoadOnStart = false);
		Persistent(c, "RJUnbiasedTime", go => go.AddComponent<RJUnbiasedTime>());
		Persistent(c, "SessionManager", go => go.AddComponent<SessionManager>());
		Persistent(c, "QualitySettingsManager", go => go.AddComponent<QualitySettingsManager>());
		Persistent(c, "GDTYodo1SDK", go => go.AddComponent<Syvovio.GDT.GDTYodo1SDK>());
		Persistent(c, "ObjectPoolManager", go => go.AddComponent<ObjectPoolManager>());

		c.menus.Add(GameAssets.Menu("MainMenu", go => go.AddComponent<MainMenu>().lightningInterval = new MinMaxValue(4f, 8f)));
		c.menus.Add(GameAssets.Menu("HUDSimpleMenu"));
	}

	public static void Persistent(GameAssets.Catalog c, string name, System.Action<GameObject> build)
	{
		c.persistent.Add(new InitialisationParameters { prefab = GameAssets.Prefab(name, build), singleton = true, activated = true });
	}
}
