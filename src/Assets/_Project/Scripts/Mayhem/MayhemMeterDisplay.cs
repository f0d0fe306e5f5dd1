/*
 * Draws a bar of mayhem progress toward a target and animates a gain in a coroutine. The gain is
 * first committed to MayhemMeterManager, and the bar then replays it from the old value, with a
 * charge sound positioned to match the fill. Each time the bar reaches its target while a case
 * slot is free, it levels the meter, earns a case through RewardCaseManager, drains the bar and
 * carries on with any leftover gain. With no free slot the bar stops full, and the coroutine ends
 * by saving.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class MayhemMeterDisplay : MonoBehaviour
{
	public SoundEffectDefinition barChargeSound;

	public SoundEffectDefinition targetReachedSound;

	public SharedParticleEmitter targetReachedReachedParticles;

	public Transform barFill;

	public SharedParticleEmitter particles;

	public TextMeshPro barText;

	private Material barFillMaterial;

	public Renderer barFillRenderer;

	private SoundEffectInstance chargeSource;

	private void Awake()
	{
		// Works on a private copy of the material, so texture-scale changes affect only this bar.
		barFillMaterial = new Material(barFillRenderer.material);
		barFillRenderer.material = barFillMaterial;
	}

	private void OnEnable()
	{
		SetMayhemMeter(MayhemMeterManager.Progress, MayhemMeterManager.Target);
	}

	/// <summary>
	/// Clamps current to target, so overflow never shows. The label reads, for example,
	/// 1,250/2,000, or shows the slots-full text when the bar is full and no slot is free. The fill
	/// ratio drives both the x scale and the texture scale, so the texture is cropped along with
	/// the bar.
	/// </summary>
	private void SetMayhemMeter(float current, float target)
	{
		current = Mathf.Min(current, target);
		if (!RewardCaseManager.HasEmptyCaseSlot() && current >= target)
		{
			barText.text = LocalisationManager.GetLocalisedString("ID_MAYHEM_CASE_SLOTS_FULL");
		}
		else
		{
			barText.text = current.ToString("#,##0") + "/" + target.ToString("#,##0");
		}
		float num = current / target;
		num = Mathf.Clamp(num, 0f, 1f);
		Vector3 one = Vector3.one;
		one.x = num;
		barFill.transform.localScale = one;
		barFillMaterial.SetTextureScale("_MainTex", new Vector2(num, 1f));
	}

	private void OnDestroy()
	{
		if (chargeSource != null)
		{
			chargeSource.Stop();
			chargeSource.Release();
			chargeSource = null;
		}
	}

	public IEnumerator TallyMayhem(int mayhemGained)
	{
		int startMayhem = MayhemMeterManager.Progress;
		// When the meter is full and no slot is free, the gain is discarded.
		if (MayhemMeterManager.Progress >= MayhemMeterManager.Target && !RewardCaseManager.HasEmptyCaseSlot())
		{
			mayhemGained = 0;
		}
		// The gain is committed before any animation, so the rest of the method only replays it.
		MayhemMeterManager.AddMayhem(mayhemGained);
		int targetMayhem = MayhemMeterManager.Target;
		int remainingMayhem = mayhemGained;
		SetMayhemMeter(startMayhem, targetMayhem);
		float delay = 0.5f;
		while (delay > 0f)
		{
			delay -= TimeController.deltaRealtime;
			yield return null;
		}
		float MayhemMeterChargeSoundLength = barChargeSound.GetMaxLength();
		if (chargeSource != null)
		{
			chargeSource.Stop();
			chargeSource.Release();
			chargeSource = null;
		}
		chargeSource = SoundEffectManager.GetSoundInstance(barChargeSound);
		chargeSource.Reserve();
		// The second condition enters the loop once for a meter that was already full, so it can
		// still level up and earn a case when a slot is free.
		while (remainingMayhem > 0 || targetMayhem == startMayhem)
		{
			int endMayhem = Mathf.Min(startMayhem + remainingMayhem, targetMayhem);
			float startFill = (float)startMayhem / (float)targetMayhem;
			float endFill = (float)endMayhem / (float)targetMayhem;
			float soundStartFill = startFill;
			// Playback starts at the point matching the current fill but always leaves at least
			// 0.5 s of sound. With a 2 s sound and a fill of 0.9, the start becomes 0.75, so
			// filling to 1 takes 0.5 s.
			if ((1f - startFill) * MayhemMeterChargeSoundLength < 0.5f)
			{
				soundStartFill = 1f - 0.5f / MayhemMeterChargeSoundLength;
			}
			float tallyTime;
			float startTime = (tallyTime = (endFill - soundStartFill) * MayhemMeterChargeSoundLength);
			delay = startTime;
			chargeSource.PlayStandard(barChargeSound, base.gameObject);
			chargeSource.AudioSource.time = soundStartFill * MayhemMeterChargeSoundLength;
			particles.emitOnUpdate = true;
			startTime = Time.realtimeSinceStartup;
			while (delay > 0f)
			{
				float t = Mathf.InverseLerp(startTime, startTime + tallyTime, Time.realtimeSinceStartup);
				int mayhem = (int)Mathf.Lerp(startMayhem, endMayhem, Easing.Sinusoidal.Out(t));
				delay -= TimeController.deltaRealtime;
				SetMayhemMeter(mayhem, targetMayhem);
				yield return null;
			}
			chargeSource.Stop();
			SetMayhemMeter(endMayhem, targetMayhem);
			particles.emitOnUpdate = false;
			int mayhemAdded = endMayhem - startMayhem;
			remainingMayhem -= mayhemAdded;
			if (endMayhem != targetMayhem)
			{
				continue;
			}
			targetReachedReachedParticles.Emit();
			SoundEffectManager.Play(targetReachedSound, base.gameObject);
			if (RewardCaseManager.HasEmptyCaseSlot())
			{
				MayhemMeterManager.LevelUp();
				// Any gain past the target is added back after LevelUp, carrying it into the next
				// level.
				MayhemMeterManager.AddMayhem(remainingMayhem);
				RewardCaseManager.CaseEarned();
				delay = (startTime = 1f);
				tallyTime = startTime;
				startTime = Time.realtimeSinceStartup;
				while (delay > 0f)
				{
					float t2 = Mathf.InverseLerp(startTime, startTime + tallyTime, Time.realtimeSinceStartup);
					int mayhem2 = (int)Mathf.Lerp(endMayhem, 0f, Easing.Sinusoidal.Out(t2));
					delay -= TimeController.deltaRealtime;
					SetMayhemMeter(mayhem2, targetMayhem);
					yield return null;
				}
				targetMayhem = MayhemMeterManager.Target;
				SetMayhemMeter(0f, targetMayhem);
			}
			else
			{
				// With no free slot the bar is pinned full and the remaining gain is dropped.
				MayhemMeterManager.Progress = MayhemMeterManager.Target;
				remainingMayhem = 0;
			}
			startMayhem = 0;
			targetMayhem = MayhemMeterManager.Target;
		}
		chargeSource.Stop();
		chargeSource.Release();
		chargeSource = null;
		LoadSaveManager.Save();
	}
}
