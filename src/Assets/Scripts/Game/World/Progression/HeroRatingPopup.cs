/*
 * Shows hero rank, progress bar and next reward, all read from HeroRatingManager. On enable it
 * fills the labels, subscribes to the tally events and starts the manager's tally coroutine; each
 * tally tick resizes the bar and greys or lights the reward. When the tally finishes with a full
 * bar, RankUpSequence ranks up and refreshes the icon, counter and name in timed steps, then shows
 * the reward and empties the bar. tallying blocks Dismiss during that sequence, and OnDisable
 * unsubscribes.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class HeroRatingPopup : MonoBehaviour
{
	bool tallying = false;
	public CaseMenuItemSimple rankReward;
	RewardCase reward;
	public TextMeshPro rankCounter;
	public TextMeshPro rankName;
	public TextMeshPro barCounter;
	public TextMeshPro nextRankText;
	public TextMeshPro multiplier;
	public TextMeshPro multiplier2;

	public Renderer rankIcon;
	public MeshFilter rankIconMesh;
	public MeshFilter rankIconOutlineMesh;

	public Animator animator;
	public Animator barAnimator;

	public EffectDefinition rankUpEffectBar;
	public EffectDefinition rankUpEffectIcon;
	public EffectDefinition rankUpEffectName;

	public SimplePopup simplePopup;

	public Mesh9Slice bar;
	/// <summary>
	/// Full half-width of the bar, read in Awake before any resizing; the tally scales from it.
	/// </summary>
	float barWidth;

	void Awake()
	{
		barWidth = bar.bounds.extents.x;
	}

	string GetRankCounterString()
	{
		// Rank is shown one-based and padded to two digits, so rank 4 of 20 gives "05" followed by
		// a smaller "/20".
		return (HeroRatingManager.Rank+1).ToString("00") + "<size=50%>/" + HeroRatingManager.RankCount + "</size>";
	}

	void OnEnable()
	{
		//Assume we only update the bar on opening etc. Easier/safer.
		reward = HeroRatingManager.GetNextPrizePrefab();
		rankReward.SetCase(reward, false);

		if ( HeroRatingManager.IsHighestRank )
			nextRankText.SetText("Next Reward");

		rankCounter.SetText( GetRankCounterString() );
		rankName.SetText( HeroRatingManager.GetLocalisedRankName() );

		//Icon!
		SetRankIcon(HeroRatingManager.GetRankIcon());

		barCounter.SetText( HeroRatingManager.ProgressString + "<size=80%>/" + HeroRatingManager.TargetString + "</size>" );

		string localisedMulti = LocalisationManager.GetLocalisedString( "ID_XP_MULTIPLIER_LONG", HeroRatingManager.GetXPMultiplier().ToString() );
		multiplier.SetText( localisedMulti );
		multiplier2.SetText( localisedMulti );

		//Bind to tally
		HeroRatingManager.onRatingTally += OnRatingTally;
		HeroRatingManager.onRatingTallyFinished += OnRatingTallyFinished;
		// Called once here so the bar matches current progress before the first tally event.
		OnRatingTally();

		//Start!
		delayRankUp = false;
		// When the bar is already full on opening, the full-bar animation plays and RankUpSequence
		// waits 0.5 seconds before ranking up.
		if ( HeroRatingManager.Progress >= HeroRatingManager.Target )
		{
			//Only play this if we are actually ranking up
			delayRankUp = true;
			barAnimator.Play("HeroRatingBarFullPopupOn");
		}

		StartCoroutine( HeroRatingManager.StartTally() );
	}

	void OnDisable()
	{
		tallying = false;
		HeroRatingManager.onRatingTally -= OnRatingTally;
		HeroRatingManager.onRatingTallyFinished -= OnRatingTallyFinished;
	}

	bool full =false;
	/// <summary>
	/// full makes FlashOpenText fire once each time progress reaches full, not on every tick.
	/// </summary>
	void OnRatingTally()
	{
		//Only flash if we are full
		if ( HeroRatingManager.ProgressPercent >= 1 )
		{
			if ( !full )
			{
				rankReward.SetGreyScalar(0);
				full = true;
				rankReward.FlashOpenText(true);
			}
		}
		else
		{
			full = false;
			rankReward.SetGreyScalar(1);
		}

		barAnimator.SetFloat("Percent", HeroRatingManager.ProgressPercent);
		barCounter.SetText( HeroRatingManager.ProgressString + "<size=80%>/" + HeroRatingManager.TargetString + "</size>" );

		Bounds barBounds = bar.bounds;
		// With barWidth 2 and ProgressPercent 0.25 the extent is 0.5; Mathf.Lerp clamps above 1,
		// so an overfull bar stays at barWidth.
		barBounds.extents = new Vector3( Mathf.Lerp(0,barWidth,HeroRatingManager.ProgressPercent), barBounds.extents.y, barBounds.extents.z );
		bar.bounds = barBounds;
		bar.UpdateMesh();
	}

	public void Dismiss() 
	{
		// Ignored while the rank-up sequence runs.
		if ( tallying )
			return;

		simplePopup.Dismiss();
	}

	void OnRatingTallyFinished()
	{
		if ( HeroRatingManager.ProgressPercent >= 1 )
		{
			StartCoroutine( RankUpSequence() );
		}
	}

	void SetRankIcon( HeroRatingManager.RankIcon icon )
	{
		rankIcon.sharedMaterial.mainTexture = icon.texture; 
		rankIconMesh.sharedMesh = icon.mesh;
		rankIconOutlineMesh.mesh = icon.mesh;
		NormalSolver.RecalculateNormals(rankIconOutlineMesh.mesh, 180);	
	}
	
	public void ShowInfo()
	{
		GenericPopup popup = GenericPopup.GetInstance( UIMenuManager.StackOptions.Push );
		popup.ShowPopupAndTranslate( "[ID_HERO_RANK_HELP]", true );
	}

	bool delayRankUp = false;
	/// <summary>
	/// Steps are spaced by unscaled waits of 0.5, 0.5 and 1 seconds: rank up and bar effect, then
	/// counter and icon, then name, then the reward popup.
	/// </summary>
	IEnumerator RankUpSequence()
	{
		tallying = true;
		if ( HeroRatingManager.Progress >= HeroRatingManager.Target )
		{
			float delay = 0;
			if ( delayRankUp )
			{
				delay = 0.5f;
				while ( delay > 0 )
				{
					delay -= Time.unscaledDeltaTime;
					yield return null;
				}
			}

			HeroRatingManager.RankUp();

			barAnimator.Play("HeroRatingBarFull");

			rankUpEffectBar.SpawnEffect( bar.transform );

			delay = 0.5f;
			while ( delay > 0 )
			{
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}

			//Not enough time to really see. Ah well.
			rankCounter.SetText( GetRankCounterString() );
			SetRankIcon(HeroRatingManager.GetRankIcon());
			animator.Play("RankUpIcon");
			rankUpEffectIcon.SpawnEffect( rankIcon.transform );

			delay = 0.5f;
			while ( delay > 0 )
			{
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}
			rankName.SetText( HeroRatingManager.GetLocalisedRankName() );
			rankUpEffectName.SpawnEffect( rankName.transform );
			animator.Play("RankUpName");

			delay = 1;
			while ( delay > 0 )
			{
				delay -= Time.unscaledDeltaTime;
				yield return null;
			}

			tallying = false;
			
			CrateRewardPopup.Show( rankReward.uiMount.GetIcon(), reward.rewards );

			Bounds barBounds = bar.bounds;
			// Width is reset to zero after the rank up, ready for progress in the new rank.
			barBounds.extents = new Vector3( 0, barBounds.extents.y, barBounds.extents.z );
			bar.bounds = barBounds;
			bar.SetVerticies();
		}

		tallying = false;
	}
}
