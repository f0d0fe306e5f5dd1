/*
 * Copies every change of the base stat onto the piggyback stat by adding the same difference. It
 * listens to the base counter while enabled and drops both counters on disable.
 */
using UnityEngine;

public class PiggybackStat : MonoBehaviour {
	public StatID baseStatId;

	public StatID piggybackStatId;

	private StatCounter baseCounter;

	private StatCounter piggybackCounter;

	void OnEnable() {
		Initialise();
	}

	/// <summary>
	/// Unhooks the previous base counter before fetching new ones, so a repeat call after changing
	/// the IDs leaves a single subscription.
	/// </summary>
	public void Initialise() {
		if (baseCounter != null) {
			baseCounter.onChanged -= OnChanged;
		}
		baseCounter = StatCounter.GetStatCounter(baseStatId);
		piggybackCounter = StatCounter.GetStatCounter(piggybackStatId);

		if (isActiveAndEnabled) {
			baseCounter.onChanged += OnChanged;
		}
	}

	void OnDisable() {
		if (baseCounter != null) {
			baseCounter.onChanged -= OnChanged;
		}
		baseCounter = null;
		piggybackCounter = null;
	}

	void OnChanged(StatCounter counter, float oldValue, float newValue) {
		// Example: if the base goes from 3 to 5, the piggyback value gains 2.
		piggybackCounter.FloatValue = piggybackCounter.FloatValue + (newValue - oldValue);
	}
}
