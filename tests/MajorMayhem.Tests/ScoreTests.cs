// Hits build a combo whose damage times its multiplier rolls into the score when it ends; enemy awards call out
// "DOUBLE KILL" and the like, whose bonus score and multiplier add in; the HUD score rolls up to the run's score.
using UnityEngine;
using Xunit;

public class ScoreTests : CombatTest
{
	static StatCounter Score => StatCounter.GetStatCounter(StatID.ModeRunScore);

	/// <summary>
	/// The reset comes after the half second of transition, once the HUD is up.
	/// </summary>
	static void ShowHud()
	{
		UIMenuManager.GetInstance().TransitionToMenu("HUDMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
		Engine.Run(0.5f, Frame);
		ScoreCounter.ResetScoreCounter();
	}

	// A henchman as the enemies' prefab holds one (that prefab is built elsewhere): Enemy with its health, a shootable
	// ragdoll body and EnemyAwards, standing at the given point until killed.
	static Enemy Henchman(Vector3 at)
	{
		var go = new GameObject("Henchman");
		// Kept inactive while its fields are set, so the components' Awake and OnEnable run only
		// once everything is wired, at SetActive(true).
		go.SetActive(false);
		go.transform.position = at;
		var enemy = go.AddComponent<Enemy>();
		enemy.Animator = GameAssets.AnimatorWith(go, GameAssets.Clip("Default", 1f));
		enemy.health = go.AddComponent<Health>();
		// Empty, so a death raises no objective events.
		enemy.health.objectiveDeathEvents = new string[0];
		enemy.defaultParameters = new EnemySpawnParameters { defaultPosition = GameAssets.Clip("Default", 1f) };
		var body = GameAssets.Object("Body", go.transform, typeof(CapsuleCollider));
		enemy.Rigidbody = body.AddComponent<Rigidbody>();
		var shootable = body.AddComponent<Shootable>();
		shootable.Health = enemy.health;
		shootable.Collider = body.GetComponent<Collider>();
		shootable.Rigidbody = enemy.Rigidbody;
		enemy.shootables = new[] { shootable };
		var awards = go.AddComponent<EnemyAwards>();
		awards.enemy = enemy;
		awards.health = enemy.health;
		go.SetActive(true);
		return enemy;
	}

	[Fact]
	public void TwoKillsInOneBlastCallADoubleKillWhoseBonusAndMultiplierRollIntoTheScore()
	{
		BootToLevel();
		RestartAsReturningPlayer();
		ShowHud();
		Henchman(new Vector3(-1f, 0f, 15f));
		Henchman(new Vector3(1f, 0f, 15f));

		// Aimed between the two henchmen, two units apart, so one blast kills both.
		Shoot(Equip(WeaponId.GrenadeLauncher), new Vector3(0f, 0f, 15f), settle: 1.2f);

		// The blast's kills land before the enemies' late update (the armoury pre-allocated the shells), so the multi-kill's
		// owner takes the award and the second kill's chain kill is folded into it.
		Assert.Equal(1, ActiveCopies("DoubleKill"));
		Assert.Equal(0, ActiveCopies("ChainKill"));
		// This is only the award's bonus so far; the combo has not ended.
		Assert.Equal(250, Score.IntValue);
		Assert.Equal(2f, StatCounter.GetStatCounter(StatID.ComboMultiplier).FloatValue);
		Assert.Equal(4f, StatCounter.GetStatCounter(StatID.ComboDamage).FloatValue);

		Engine.Run(4f, Frame);
		Assert.False(ComboCounter.IsComboActive());
		// The combo ends after 4 s without hits and adds its damage 4 times its multiplier 2.
		Assert.Equal(250 + 4 * 2, Score.IntValue);
		Assert.Equal(258, ScoreCounter.DisplayedScore);
	}

	[Fact]
	public void TheHudScoreRollsUpAndDelayedAdditionsArriveLaterOrAtTheFinalTally()
	{
		BootToLevel();
		RestartAsReturningPlayer();
		ShowHud();

		ScoreCounter.AddScore(100);
		ScoreCounter.AddScoreAnimated(500);
		Assert.Equal(600, Score.IntValue);
		// The immediate 100 shows at once. The animated 500 is already in the stat, but the HUD
		// rolls up to it over about a second.
		Assert.Equal(100, ScoreCounter.DisplayedScore);
		Engine.Run(0.2f, Frame);
		Assert.InRange(ScoreCounter.DisplayedScore, 101, 599);
		Engine.Run(1f, Frame);
		Assert.Equal(600, ScoreCounter.DisplayedScore);

		ScoreCounter.AddScoreAnimated(50, 1f);
		// These are added after 1 s and 5 s; neither is in the stat at 0.5 s.
		ScoreCounter.AddScoreAnimated(30, 5f);
		Engine.Run(0.5f, Frame);
		Assert.Equal(600, Score.IntValue);
		Engine.Run(1f, Frame);
		Assert.Equal(650, Score.IntValue);
		// Brings in the still-pending 30 at once and sets the display to match.
		ScoreCounter.FinalScoreTally();
		Assert.Equal(680, Score.IntValue);
		Assert.Equal(680, ScoreCounter.DisplayedScore);
	}

	[Fact]
	public void ACombosDamageTimesItsMultiplierScoresWhenItEndsButACalloutWithoutHitsIsLost()
	{
		BootToLevel();
		RestartAsReturningPlayer();
		ShowHud();
		var pistol = Equip(WeaponId.Pistol);
		var crate = Crate(new Vector3(0f, 0f, 15f));

		Shoot(pistol, crate.transform.position);
		Shoot(pistol, crate.transform.position);
		ObjectPoolManager.InstantiatePooled(CalloutManager.JuggleCallout, crate.transform.position, Quaternion.identity);
		Engine.Run(4f, Frame);
		Assert.False(ComboCounter.IsComboActive());
		// The two hits' combo, 2 * 2, scores when it ends 4 s later.
		Assert.Equal(2 * 2, Score.IntValue);

		ObjectPoolManager.InstantiatePooled(CalloutManager.JuggleCallout, crate.transform.position, Quaternion.identity);
		Engine.Run(0.5f, Frame);
		// A callout alone starts a combo, but with no damage it adds nothing when it ends.
		Assert.True(ComboCounter.IsComboActive());
		Engine.Run(4f, Frame);
		Assert.False(ComboCounter.IsComboActive());
		Assert.Equal(4, Score.IntValue);
	}

	[Fact]
	public void TheLevelsTitleCalloutStaysItsReadTimeThroughTheHudsChangeAndGoesWithThePauseMenu()
	{
		StartStoryRun("Ocean01");
		var callout = Object.FindObjectOfType<ActionCallout>();
		// The callout is showing while it sits on the UI layer.
		bool Up() => callout.gameObject.layer == LayerManager.uiLayer;
		Assert.True(RunUntil(Up, 1f));
		Assert.Equal(LevelController.CurrentLevel.GetLocalisedLevelName(), callout.textMeshPro.text);
		float shown = Time.realtimeSinceStartup;
		Assert.True(RunUntil(() => !Up(), 6f));
		// Its on-animation, read time and the title's extra two seconds, then its off-animation.
		Assert.InRange(Time.realtimeSinceStartup - shown, 3.4f, 3.7f);

		// A callout that waits to be dismissed stays while the HUD changes, and goes when the pause menu comes up.
		Assert.True(RunUntil(InHud, 3f));
		ActionCallout.DisplayText(ActionCalloutText.Action, false);
		foreach (var hud in new[] { "HUDSimpleMenu", "HUDMenu" })
		{
			UIMenuManager.GetInstance().TransitionToMenu(hud, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear);
			Engine.Run(1f, Frame);
			Assert.True(Up());
		}
		Touches.Press(GameObject.Find("PauseButton").transform);
		Assert.True(RunUntil(() => !Up(), 1f));
	}
}
