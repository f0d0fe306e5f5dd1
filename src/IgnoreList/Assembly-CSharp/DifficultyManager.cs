/*
 * At each level start, samples two curves at the current level's difficulty, which is forced to 3
 * in Survival mode. The results go into static scalars that other code reads, and these stay at 1
 * until the first level starts.
 */
using UnityEngine;

public class DifficultyManager : MonoBehaviour
{
	public AnimationCurve EnemyTargetingPerScalarPerDifficultyLevel;
	public AnimationCurve EnemyDangerShotChanceScalarPerDifficultyLevel;

	private void Awake()
	{
		LevelController.onLevelStart += OnLevelStart;
	}

	private void OnLevelStart()
	{
		SetDynamicDifficulty();
	}

	private void SetDynamicDifficulty()
	{
		var gameModeDef = GameModeController.GetSelectedGameModeDefinition();
		int difficulty = LevelController.CurrentLevel.difficulty;

		if (gameModeDef.gameMode == GameMode.Survival)
		{
			difficulty = 3;
		}

		EnemyTargetingTimeScalar = EnemyTargetingPerScalarPerDifficultyLevel.Evaluate((float)difficulty);
		EnemyDangerShotChanceScalar = EnemyDangerShotChanceScalarPerDifficultyLevel.Evaluate((float)difficulty);
	}
	
	public static float EnemyTargetingTimeScalar = 1;
	public static float EnemyDangerShotChanceScalar = 1;
}
