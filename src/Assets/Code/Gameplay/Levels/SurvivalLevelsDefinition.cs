/*
 * Plain data for one survival set: its level scenes, final scenes, name id, level count and
 * preview image.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurvivalLevelsDefinition
{
	public List<Scene> levels;

	public List<Scene> finalLevels;

	public string nameId;

	public int levelCount;

	public Texture previewImage;
}
