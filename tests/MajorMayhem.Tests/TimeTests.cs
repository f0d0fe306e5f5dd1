// TimeController pauses (the pause menu through TimeControllerHelper), slows time and blends it back
// (BlendToTimeScale, the level's SequencedSlowMotionEffect, the HeroTime power-up).
using UnityEngine;
using Xunit;

public class TimeTests : LevelTest
{
	/// <summary>
	/// A touch held while the game is paused must neither move the hero nor spend ammo, and
	/// resuming restores normal speed so he runs on.
	/// </summary>
	[Fact]
	public void ThePauseMenuStopsTimeAndTouchesUntilItCloses()
	{
		StartStoryRun("Ocean01");
		Assert.True(RunUntil(InHud, 3f));
		var hero = Hero.GetHero();
		// Pausing and resuming the engine brings up the pause menu; the test waits for its opening
		// transition to finish before checking that time has stopped.
		Engine.Pause(true);
		Engine.Pause(false);
		Assert.True(RunUntil(() => CurrentMenu() == "PauseMenu" && !UIMenuManager.GetInstance().Transitioning, 1f));
		Assert.True(TimeController.Paused);
		Assert.Equal(0f, Time.timeScale);

		// Position and ammo are recorded first so a one-second touch on the paused screen can be
		// shown to change neither.
		float x = hero.transform.position.x;
		int ammo = hero.Weapon.Ammo;
		Engine.SetTouches(new Touch { fingerId = 1, position = new Vector2(960f, 600f), phase = TouchPhase.Began });
		Engine.Run(1f, Frame);
		Engine.SetTouches();
		Assert.Equal(x, hero.transform.position.x);
		Assert.Equal(ammo, hero.Weapon.Ammo);

		// Resume returns to the HUD at scale 1; half a second of play must then carry the hero
		// more than one unit forward.
		Touches.Tap(UIMenuManager.GetInstance().GetMenu("PauseMenu").transform.Find("ResumeButton").position);
		Assert.True(RunUntil(() => CurrentMenu() == "HUDMenu" && !TimeController.Paused, 1f));
		Assert.Equal(1f, Time.timeScale);
		Engine.Run(0.5f, Frame);
		Assert.True(hero.transform.position.x > x + 1f);
	}

	// Time blends to its target at the blend speed (in real time); pauses nest, so each needs its unpause.
	[Fact]
	public void TimeBlendsToItsTargetScaleAndNestedPausesNeedEachUnpause()
	{
		StartStoryRun("Ocean01");
		TimeController.BlendToTimeScale(0.5f, 1f);
		Engine.Run(0.25f, Frame);
		Assert.InRange(Time.timeScale, 0.7f, 0.8f);
		Engine.Run(0.35f, Frame);
		Assert.Equal(0.5f, Time.timeScale, 3);
		// A step of 0.04 real seconds at scale 0.5 gives a game delta of 0.02.
		Engine.Step(0.04f);
		Assert.Equal(0.02f, Time.deltaTime, 4);

		TimeController.PauseStatic(true, false);
		TimeController.PauseStatic(true, false);
		Assert.Equal(0f, Time.timeScale);
		// After two pauses, one unpause leaves time stopped; the second restores the blended 0.5
		// rather than 1.
		TimeController.PauseStatic(false, false);
		Engine.Run(0.2f, Frame);
		Assert.True(TimeController.Paused);
		Assert.Equal(0f, Time.timeScale);
		TimeController.PauseStatic(false, false);
		Assert.False(TimeController.Paused);
		Assert.Equal(0.5f, Time.timeScale, 3);

		TimeController.BlendToTimeScale(1f, 0.3f);
		Assert.True(RunUntil(() => Time.timeScale == 1f, 0.35f));
	}

	[Fact]
	public void TheLevelsSlowMotionStepSlowsTimeThenBlendsItBack()
	{
		StartStoryRun("Ocean01");
		float slowest = 1f;
		// The lowest scale seen is tracked until the enemies fall or the tally menu opens; the
		// level's slow motion must dip to about 0.3 and end back at 1.
		Assert.True(RunUntil(() => { slowest = Mathf.Min(slowest, Time.timeScale); return EnemiesFall() || CurrentMenu() == "TallyMenu"; }, 30f));
		Assert.InRange(slowest, 0.29f, 0.31f);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void HeroTimeSlowsTimeForItsDurationAndAResetRestoresIt()
	{
		StartStoryRun("Ocean01");
		var hero = Hero.GetHero();
		PowerUp powerUp = null;
		Engine.Build(() =>
		{
			powerUp = new GameObject("HeroTime").AddComponent<PowerUp>();
			powerUp.gameObject.AddComponent<HeroTime>().duration = 2f;
		});
		// With a duration of 2, Herotime must clear within 2.5 seconds and the scale then return
		// to 1.
		powerUp.Activate();
		Assert.True(RunUntil(() => Time.timeScale == 0.5f, 0.5f));
		Assert.True(hero.Herotime);
		Assert.True(RunUntil(() => !hero.Herotime, 2.5f));
		Assert.True(RunUntil(() => Time.timeScale == 1f, 0.5f));

		powerUp.Reset();
		powerUp.Activate();
		Assert.True(RunUntil(() => Time.timeScale == 0.5f, 0.5f));
		// A reset partway through the effect clears Herotime at once, and the later 2.5-second run
		// shows the cancelled effect does not come back.
		powerUp.Reset();
		Assert.False(hero.Herotime);
		Assert.True(RunUntil(() => Time.timeScale == 1f, 0.5f));
		Engine.Run(2.5f, Frame);
		Assert.False(hero.Herotime);
		Assert.Equal(1f, Time.timeScale);
	}
}
