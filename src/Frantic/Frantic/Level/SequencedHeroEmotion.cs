using UnityEngine;

public class SequencedHeroEmotion : LevelSequence {

	public HeroEmotion		heroEmotion;

	SequencedHeroEmotion() {
		onSequenceStart				+= StartSound;
	}

	public void StartSound( LevelSequence sequence ) {
		Hero hero = Hero.GetHero();
		if ( hero != null ) {
			switch ( heroEmotion ) {
			case HeroEmotion.Excitement:
				hero.Excitement();
				break;
			case HeroEmotion.Scream:
				hero.ScreamEmotion();
				break;
			case HeroEmotion.Confused:
				hero.OnSurpriseEmotion();
				break;
			case HeroEmotion.Effort:
				hero.OnEffortEmotion();
				break;
			case HeroEmotion.Chickens:
				hero.OnChickensEmotion();
				break;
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
		objectName = "SequencedHeroEmotion - " + heroEmotion.ToString();

		if ( gameObject.name != objectName ) {
			gameObject.name = objectName;
		}

	}
	#endif
}
