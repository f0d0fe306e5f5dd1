/*
 * Shows either saverOn or saverOff to match QualitySettingsManager.BatterySaver, refreshing on
 * enable and after each toggle.
 */
using UnityEngine;

public class UIBatterySaverToggle : MonoBehaviour
{
	public GameObject saverOn;
	public GameObject saverOff;

	bool started;

	void Start()
	{
		this.started = true;
		this.OnEnable();
	}
	
	void OnEnable()
	{
		// The first OnEnable runs before Start and is skipped; Start calls it again.
		if(!this.started) return;

		this.SetState();
	}

	public void ToggleBatterySaver()
	{
		QualitySettingsManager.ToggleBatterySaver();
		this.SetState();
	}

	void SetState()
	{
		bool enabled = QualitySettingsManager.BatterySaver;
		this.saverOn.SetActive(enabled);
		this.saverOff.SetActive(!enabled);
	}
}
