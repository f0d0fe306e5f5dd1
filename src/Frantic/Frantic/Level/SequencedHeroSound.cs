using UnityEngine;

public class SequencedHeroSound : LevelSequence {

	[Space]
	[SoundDefinition]
	public Object	voiceSound;
	[SoundDefinition]
	public Object	foleySound;

	SequencedHeroSound() {
		onSequenceStart				+= StartSound;
	}

	public void StartSound( LevelSequence sequence ) {
		Hero hero = Hero.GetHero();
		if ( hero != null ) {
			if ( foleySound != null ) {
				hero.HeroAudio.PlayFoleySound( foleySound, 1f );
			}
			if ( voiceSound != null ) {
				hero.HeroAudio.PlayVoiceSound( voiceSound, false );
			}
		}
		EndSequence();
	}

	#if UNITY_EDITOR
	void OnDrawGizmos() {
		if ( Application.isPlaying ) {
			return;
		}

		string objectName = gameObject.name;
		if ( foleySound != null ) {
			objectName = "SequencedHeroSound - Foley - " + foleySound.name;
		} else if ( voiceSound != null ) {
			objectName = "SequencedHeroSound - Voice - " + voiceSound.name;
		} else {
			objectName = "SequencedHeroSound - No sound definition";
		}

		if ( gameObject.name != objectName ) {
			gameObject.name = objectName;
		}

	}
	#endif
}
