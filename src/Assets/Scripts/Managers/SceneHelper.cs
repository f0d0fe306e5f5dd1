/*
 * Converts between the Scene enum and build indices and names, using its numeric value and
 * ToString, with an empty name for undefined indices.
 */
using System;

public static class SceneHelper
{
	public static int Index(Scene scene)
	{
		return (int)scene;
	}

	public static string Name(Scene scene)
	{
		return scene.ToString();
	}

	public static string GetNameFromIndex(int index)
	{
		return Enum.IsDefined(typeof(Scene), index) ? ((Scene)index).ToString() : "";
	}
}
