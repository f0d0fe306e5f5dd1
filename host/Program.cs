// The host: does Unity's part for Major Mayhem. It registers the build's scenes, loads scene 0 (the splash scene) and
// steps the player loop for a set time, printing the game's log and the menu the game reached.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = 20f;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seconds")
			{
				seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
			}
		}

		Console.WriteLine("Major Mayhem host: data in " + Application.persistentDataPath);
		GameAssets.RegisterScenes();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		Engine.Run(seconds, 1f / 30f);

		var manager = UIMenuManager.GetInstance();
		var menu = manager != null ? manager.GetCurrentMenu() : null;
		Console.WriteLine("Menu reached: " + (menu != null ? menu.name : "(none)"));
		Engine.Quit();
		return 0;
	}
}
