// J9: bosses and enemy vehicles run their routines to death: the bear robot's attacks (SequencedBoss) while its parts
// live, the train's missiles and reactor (SequencedTrainBoss), the dinosaur tank's bite and turrets, the tank's blast,
// bikes and boats that crash with their riders, and the jetpack henchman who flies off and explodes.
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests : EnemyTest
{
	static Transform Stage()
	{
		var stage = GameAssets.Object("BossStage", HeroCamera.Instance.transform).transform;
		stage.localPosition = new Vector3(4f, 0f, 10f);
		return stage;
	}

	[Fact]
	public void TheBearAttacksWithEachLivingPartAndItsStepEndsWhenAllAreDestroyed()
	{
		StartRunning();
		Stop();
		SequencedBoss step = null;
		Engine.Build(() => step = EnemyAssets.BossBearFight(Stage(), null, hero));
		var bear = step.boss;
		step.StartSequence();
		Assert.True(RunUntil(() => bear.BossActivated, 1f));
		Assert.True(RunUntil(() => Stat(StatID.LevelHeroDamage) == 1, 6f));

		Stop(HeroAnimationStates.CoverStand);
		foreach (var part in bear.punchingArms.Concat(bear.beamWeapons))
		{
			part.ForceKill();
		}
		int shots = EnemyBulletLauncher.EnemyBulletsLaunched;
		Assert.True(RunUntil(() => EnemyBulletLauncher.EnemyBulletsLaunched > shots, 6f));
		Assert.Equal(1, Stat(StatID.LevelHeroDamage));

		Stop();
		var turret = bear.turrets[0].health;
		Assert.True(ShootAt(turret.GetComponent<Shootable>(), () => !turret.IsAlive));
		Assert.True(RunUntil(() => step.animator.GetCurrentAnimatorStateInfo(0).IsName("BearDamaged"), 0.5f));
		Assert.True(bear.BossActivated);
		bear.turrets[1].health.ForceKill();
		Assert.True(RunUntil(() => step.Ended && !bear.BossActivated, 3f));
	}
}
