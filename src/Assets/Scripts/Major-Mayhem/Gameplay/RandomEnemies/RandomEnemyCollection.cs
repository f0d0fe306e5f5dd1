/*
 * Picks an enemy prefab from a configured list by weighted random choice. Each entry is filtered
 * by mission count, unlock, line of sight and a camera-depth window, and its weight depends on
 * whether the hero is in a mission. Weights build up per collection in a static tally across
 * calls: each call adds an eligible entry's chance to its tally, and picking it resets the tally
 * to zero, so entries passed over grow likelier. If the roll matches no entry, as when none
 * qualifies, the default enemy is returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomEnemyCollection : MonoBehaviour
{
  public List<RandomEnemyCollection.RandomEnemy> enemies = new List<RandomEnemyCollection.RandomEnemy>();
  /// <summary>
  /// Running weights for each collection instance, one slot per entry index, created on first use
  /// and kept across calls.
  /// </summary>
  private static Dictionary<RandomEnemyCollection, List<float>> collectionChanceTally = new Dictionary<RandomEnemyCollection, List<float>>();
  public Enemy defaultEnemy;
  /// <summary>
  /// Scratch list of eligible entry indices shared by all collections and cleared at the start of
  /// each pick.
  /// </summary>
  private static List<int> enemyIndicies = new List<int>(10);

  public bool Contains(Enemy test)
  {
    for (int index = 0; index < this.enemies.Count; ++index)
    {
      if (this.enemies[index].enemyPrefab != null && this.enemies[index].enemyPrefab == test)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Counts only non-null entries, so it can be smaller than enemies.Count.
  /// </summary>
  public int Count
  {
    get
    {
      int num = 0;
      for (int index = 0; index < this.enemies.Count; ++index)
      {
        if (this.enemies[index] != null)
          ++num;
      }
      return num;
    }
  }

  public Enemy GetRandomEnemy(
    Hero heroToAttack,
    Vector3 spawnPosition,
    bool lineOfSight = true)
  {
    List<float> floatList;
    if (RandomEnemyCollection.collectionChanceTally.ContainsKey(this))
    {
      floatList = RandomEnemyCollection.collectionChanceTally[this];
    }
    else
    {
      floatList = new List<float>(this.enemies.Count);
      for (int index = 0; index < this.enemies.Count; ++index)
        floatList.Add(0.0f);
      RandomEnemyCollection.collectionChanceTally.Add(this, floatList);
    }
    RandomEnemyCollection.enemyIndicies.Clear();
    float totalChance = 0.0f;
    for (int index = 0; index < this.enemies.Count; ++index)
    {
      if (this.enemies[index].CanSpawn(heroToAttack, spawnPosition, lineOfSight))
      {
        float chance = this.enemies[index].GetChance(heroToAttack);
        // Chances below 0.0001 make an entry ineligible, and its tally neither grows nor resets.
        if (chance >= 0.0001f)
        {
          floatList[index] += chance;
          // Example: two eligible entries with chance 1 and tallies 0 and 1 become 1 and 2, so the
          // total is 3; a roll up to 1 picks the first and any higher roll picks the second.
          totalChance += floatList[index];
          RandomEnemyCollection.enemyIndicies.Add(index);
        }
      }
    }
    float cumulativeChance = 0.0f;
    float roll = Random.value * totalChance;
    for (int candidate = 0; candidate < RandomEnemyCollection.enemyIndicies.Count; ++candidate)
    {
      int enemyIndicy = RandomEnemyCollection.enemyIndicies[candidate];
      cumulativeChance += floatList[enemyIndicy];
      if ((double) cumulativeChance >= (double) roll)
      {
        // The winner starts again from zero, while losers keep their accumulated weight.
        floatList[enemyIndicy] = 0.0f;
        return this.enemies[enemyIndicy].enemyPrefab;
      }
    }
    return this.defaultEnemy;
  }

  [System.Serializable]
  public class RandomEnemy
  {
    public Enemy enemyPrefab;
    public float chance = 1f;
    [Range(0.0f, 1f)]
    public float runNGunChance = 1f;
    public float minimumMissionCount;
    public bool requiresLineOfSight;
    public string requiredUnlcok = "";
    public MinMaxValue spawnRange = new MinMaxValue(0.0f, 10000f);
    private static StatCounter missionCounter;

    public float GetChance(Hero heroToAttack)
    {
      // In screenshot mode every entry gets equal weight, and CanSpawn admits every entry.
      if (DebugMajorMayhem.ScreenshotMode)
        return 1f;
      float chance = this.chance;
      // Outside a mission the weight is scaled by runNGunChance, which lies between 0 and 1.
      if (heroToAttack.GamePlayState != HeroGamePlayState.Mission)
        chance *= this.runNGunChance;
      return chance;
    }

    public bool CanSpawn(Hero heroToAttack, Vector3 spawnPosition, bool lineOfSight)
    {
      if (DebugMajorMayhem.ScreenshotMode)
        return true;
      if (heroToAttack == null || this.enemyPrefab == null)
        return false;
      // Looked up once and cached in a static shared by all entries.
      if (RandomEnemyCollection.RandomEnemy.missionCounter == null)
        RandomEnemyCollection.RandomEnemy.missionCounter = StatCounter.GetStatCounter(StatID.UniqueMissionsCompleted);
      if ((double) this.minimumMissionCount > (double) RandomEnemyCollection.RandomEnemy.missionCounter.IntValue || this.requiredUnlcok != "" && !UnlockablesManager.IsUnlocked(this.requiredUnlcok) || !lineOfSight && this.requiresLineOfSight)
        return false;
      Vector3 vector3_1 = spawnPosition - ((Component) heroToAttack).transform.position;
      if (HeroCamera.Instance != null)
      {
        // Projects the hero-to-spawn offset onto the camera's forward axis, giving its depth along
        // the view; the result is negative for points behind the camera.
        float num = vector3_1.magnitude * Vector3.Dot(((Component) HeroCamera.Instance.cameraNode).transform.forward, vector3_1.normalized);
        float t = this.spawnRange.GetT(num);
        // The entry spawns only when GetT places that depth strictly between 0 and 1; with no
        // camera, this check is skipped.
        if (t <= 0.0f || 1f <= t)
          return false;
      }
      return true;
    }
  }
}
