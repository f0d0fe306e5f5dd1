/*
 * Tracks a single combo through static state, so the static methods work only after Awake has
 * stored the one instance and fetched the stat counters. Hits add to a damage stat and multiplier
 * additions raise a multiplier stat; either kind of addition starts the combo if needed and
 * refills a countdown capped at the length of the timeout pulse curve. Update runs that countdown
 * down each frame. When it expires, a combo with damage above zero is tallied into the score, and
 * otherwise it is lost. Both outcomes go through ResetCombo, which restores damage to 0 and the
 * multiplier to 1 and raises onComboOver. While the combo is active, Update scales three
 * transforms by curve pulses.
 */
using System;
using TMPro;
using UnityEngine;

public class ComboCounter : MonoBehaviour
{
	[Header("Animation")]
	public Animator Animator;

	public AnimationCurve counterPulse;

	public AnimationCurve comboTimeoutPulse;

	[Header("Components")]
	public TextMeshPro hitsCounter;

	public TextMeshPro multiplierCounter;

	public Transform hitsScale;

	public Transform multiplierScale;

	public Transform pulseScale;

	[Header("Audio")]
	public SoundEffectDefinition comboTallyClip;

	public SoundEffectDefinition comboLostSound;

	public SoundEffectDefinition multiplierAddedClip;

	public static Action onComboOver;

	private static float hitTime = 0f;

	private static int multiplierAdditionCounter = 0;

	private static float comboTimer = 0f;

	private static float duration = 0f;

	private static bool comboActive = false;

	/// <summary>
	/// Twelve pitch ratios read by GetMultiplierSoundPitch, which multiplies each by the number of
	/// passes made through the table.
	/// </summary>
	private static float[] pitchTable = new float[12]
	{
		1f, 16f / 15f, 1.125f, 1.2f, 1.25f, 4f / 3f, 1.40625f, 1.5f, 1.6f, 25f / 15f,
		1.7777778f, 1.875f
	};

	private static int comboCounterHash = 0;

	private static int comboTallyHash = 0;

	private static int comboLostHash = 0;

	/// <summary>
	/// Frame of the last multiplier sound, used so that additions in the same or the very next
	/// frame play no extra sound and do not advance the pitch counter.
	/// </summary>
	private static int lastMultiplierFrame = 0;

	private static StatCounter damage;

	private static StatCounter multiplier;

	private static StatCounter multiplierTime;

	private static ComboCounter instance;

	private static StatCounter comboDuration;

	private void Awake()
	{
		comboCounterHash = Animator.StringToHash("ComboCounter");
		comboTallyHash = Animator.StringToHash("ComboTally");
		comboLostHash = Animator.StringToHash("ComboLost");
		instance = this;
		hitTime = 0f;
		multiplier = StatCounter.GetStatCounter(StatID.ComboMultiplier);
		damage = StatCounter.GetStatCounter(StatID.ComboDamage);
		multiplierTime = StatCounter.GetStatCounter(StatID.ComboTimer);
		comboDuration = StatCounter.GetStatCounter(StatID.ComboDuration);
		// Starting the tally state at normalized time 1 puts the counter straight into that
		// state's end pose instead of playing it.
		instance.Animator.Play(comboTallyHash, 0, 1f);
		ResetCombo();
		LevelController.onLevelReset += OnResartLevel;
		// Every full combo window, refill and timeout-pulse lookup uses this curve length.
		duration = comboTimeoutPulse.Duration();
	}

	private void OnEnable()
	{
		if (instance == null)
		{
			return;
		}
		if (comboActive)
		{
			instance.Animator.Play(comboCounterHash, 0, 1f);
		}
		else
		{
			instance.Animator.Play(comboTallyHash, 0, 1f);
		}
	}

	public static bool IsComboActive()
	{
		return comboActive;
	}

	private static float ComboDuration()
	{
		return duration;
	}

	public static void AddHit(float addition)
	{
		if (!comboActive)
		{
			ActivateCombo();
		}
		damage.Add(addition);
		hitTime = Time.time;
		UpdateHitsDisplay();
		ExtendCombo();
	}

	public static void AddMultiplier(float addition, float comboExtensionScalar = 1f)
	{
		if (!comboActive)
		{
			ActivateCombo();
		}
		multiplier.Add(addition);
		multiplierTime.FloatValue = Time.time;
		UpdateMultiplierDisplay();
		ExtendCombo(comboExtensionScalar);
		// The sound plays only if the last one was at least two frames ago.
		if (lastMultiplierFrame < Time.frameCount - 1)
		{
			multiplierAdditionCounter++;
			if (instance.multiplierAddedClip.clips.Count == 1)
			{
				// Halving the table pitch is applied only when the definition has exactly one
				// clip, by fixing its random pitch range to a single value.
				float pitchValue = GetMultiplierSoundPitch() * 0.5f;
				instance.multiplierAddedClip.pitchRange = new MinMaxValue(pitchValue, pitchValue);
			}
			SoundEffectManager.Play(instance.multiplierAddedClip, instance.gameObject);
			lastMultiplierFrame = Time.frameCount;
		}
	}

	public static void ExtendCombo(float scalar = 1f)
	{
		float num = ComboDuration();
		// For example, with a duration of 3, a timer of 1 and a scalar of 0.5, the result is
		// min(3, 2.5) = 2.5; a scalar of 1 from 1 gives min(3, 4) = 3, so a full refill never
		// exceeds the window.
		comboTimer = Mathf.Min(num, comboTimer + num * scalar);
	}

	private static float GetMultiplierSoundPitch()
	{
		int maxRepeats = 2;
		// Take a counter of 14: step 14, scale 1 + 14/12 = 2, index 2, so the pitch is 1.125 * 2 =
		// 2.25. The step is capped at 24, which gives scale 3 at index 0, a pitch of 3.
		int pitchStep = Mathf.Min(multiplierAdditionCounter, pitchTable.Length * maxRepeats);
		int pitchScale = 1 + pitchStep / pitchTable.Length;
		int pitchIndex = pitchStep % pitchTable.Length;
		return pitchTable[pitchIndex] * (float)pitchScale;
	}

	private static void UpdateHitsDisplay()
	{
		((TMP_Text)instance.hitsCounter).SetText("<mspace=3.3>{0}</mspace>", Mathf.CeilToInt((float)damage.FloatValue));
	}

	private static void UpdateMultiplierDisplay()
	{
		((TMP_Text)instance.multiplierCounter).SetText("<mspace=3.3>{0}</mspace>", Mathf.FloorToInt((float)multiplier.FloatValue));
	}

	private static void ActivateCombo()
	{
		comboActive = true;
		comboTimer = ComboDuration();
		multiplierAdditionCounter = 0;
		hitTime = 0f;
		multiplierTime.FloatValue = 0f;
		UpdateHitsDisplay();
		UpdateMultiplierDisplay();
		if (instance.isActiveAndEnabled)
		{
			instance.Animator.Play(comboCounterHash, 0, 0f);
		}
	}

	public static void ResetComboTimer()
	{
		comboTimer = ComboDuration();
	}

	private void Update()
	{
		if (comboTimer > 0f)
		{
			comboDuration.FloatValue = comboDuration.FloatValue + Time.deltaTime;
			comboTimer -= Time.deltaTime;
			if (comboTimer < 0f)
			{
				if (comboActive)
				{
					if (damage.FloatValue > 0f)
					{
						ComboTally();
					}
					else
					{
						ComboLost();
					}
				}
				else
				{
					ResetCombo();
				}
			}
		}
		if (comboActive)
		{
			// The timeout pulse is evaluated on the time elapsed since the last refill, and each
			// counter pulse on the time since its own last addition.
			float timeoutPulse = 1f + comboTimeoutPulse.Evaluate(ComboDuration() - comboTimer);
			float hitsPulse = 1f + counterPulse.Evaluate(Time.time - hitTime);
			float multiplierPulse = 1f + counterPulse.Evaluate(Time.time - multiplierTime.FloatValue);
			hitsScale.localScale = Vector3.one * hitsPulse;
			multiplierScale.localScale = Vector3.one * multiplierPulse;
			pulseScale.localScale = Vector3.one * timeoutPulse;
		}
	}

	public static void FinalComboTally()
	{
		if (comboActive)
		{
			// Score is the rounded-up damage times the rounded-down multiplier; for example,
			// damage 12.3 and multiplier 2.9 give 13 * 2 = 26.
			ScoreCounter.AddScoreAnimated(Mathf.CeilToInt((float)damage.FloatValue) * Mathf.FloorToInt((float)multiplier.FloatValue), 0.2f);
			ResetCombo();
		}
	}

	public static void ComboTally()
	{
		if (comboActive)
		{
			SoundEffectManager.PlayUISound(instance.comboTallyClip, instance.gameObject);
			if (instance.isActiveAndEnabled)
			{
				instance.Animator.Play(comboTallyHash);
			}
			FinalComboTally();
		}
	}

	public static void ComboLost()
	{
		if (comboActive)
		{
			SoundEffectManager.PlayUISound(instance.comboLostSound, instance.gameObject);
			if (instance.isActiveAndEnabled)
			{
				instance.Animator.Play(comboLostHash);
			}
			ResetCombo();
		}
	}

	private static void OnResartLevel()
	{
		ResetCombo();
		if (instance.isActiveAndEnabled)
		{
			instance.Animator.Play(comboTallyHash, 0, 1f);
		}
	}

	/// <summary>
	/// ResetCombo leaves comboTimer untouched, so a timer still running after an external tally or
	/// loss keeps counting, and when it expires Update calls ResetCombo again.
	/// </summary>
	private static void ResetCombo()
	{
		comboDuration.FloatValue = 0f;
		SoundEffectDefinition.ResetClipSelection(instance.multiplierAddedClip);
		comboActive = false;
		damage.FloatValue = 0f;
		multiplier.FloatValue = 1f;
		if (onComboOver != null)
		{
			onComboOver();
		}
	}
}
