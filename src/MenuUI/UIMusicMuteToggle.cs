/*
 * Shows the mute or unmute object to match AudioVolumeControl's music mute flag. It refreshes on
 * enable, after its own toggle, and on onMusicMuteChanged while enabled.
 */
using UnityEngine;

public class UIMusicMuteToggle : MonoBehaviour 
{
	public GameObject unmuteState;
	public GameObject muteState;
	
	bool started;
	
	void Start()
	{
		this.started = true;
		this.OnEnable();
	}
	
	void OnEnable()
	{
		if(!this.started) return;

		this.SetState();

		// Subscribing only after Start keeps enable and disable calls paired.
		AudioVolumeControl.onMusicMuteChanged += SetState;
	}

	void OnDisable()
	{
		AudioVolumeControl.onMusicMuteChanged -= SetState;
	}
	
	public void ToggleMusicMute()
	{
		AudioVolumeControl.GetInstance().ToggleMusicMute();
		this.SetState();
	}
	
	void SetState()
	{
		bool mute = AudioVolumeControl.GetInstance().GetMuteMusic();
		this.unmuteState.SetActive(!mute);
		this.muteState.SetActive(mute);
	}
}
