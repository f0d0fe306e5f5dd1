using UnityEngine;
using System.Collections;
using TMPro;

//Singleton
public class HeroRatingManager : MonoBehaviour
{
	//***************************************************
	// TYPES
	//***************************************************
	[System.Serializable]
	public class RankIcon
	{
		public Texture2D texture;
		public Mesh mesh;
	}

	//***************************************************
	// PRIVATE VARS
	//***************************************************
	static private HeroRatingManager instance = null;

	//***************************************************
	// INSPECTOR VARS
	//***************************************************
	[SerializeField] public HeroRatingPrizes[] prizes;
	[SerializeField] public RankIcon[] rankIcons;
	[SerializeField] public RewardCase standardCase;
	[SerializeField] public RewardCase heroicCase;
	[SerializeField] public RewardCase epicCase;
	[SerializeField] public RewardCase eliteCase;

	//***************************************************
	// PUBLIC VARS
	//***************************************************
	public const int medalXPValue = 10;
	public const int goalXPValue = 25;
	public static System.Action onRankUp;
	public static System.Action onRatingTally;
	public static System.Action onRatingTallyFinished;

	public SoundEffectDefinition barFillSound;

	public static int Rank 	{ get; set; }
	public static bool IsHighestRank 
	{
		get
		{
			if ( instance == null )
				return false;

			return Rank >= (instance.rankIcons.Length-1);	
		}
	}
	public static int RankCount 
	{
		get
		{
			if ( instance == null )
				return 50;

			return instance.rankIcons.Length;	
		}
	}
	
	public static int Progress { get; set; }

	public static string ProgressString
	{
		get
		{
			return Progress.ToString("#,##0");
		}
	}
	
	public static float ProgressPercent
	{
		get
		{
			if ( Target <= 0 )
				return 1;
			else if ( Progress >= Target )
				return 1;
			else
				return ((float)Progress/(float)Target);
		}
	}
	
	public static int PendingProgress { get; set; }
	
	public static int Target { get; set; }
	
	
	public static string TargetString
	{
		get
		{
			if ( Target >= 1000000 )
			{
				if ( (Target%1000000) == 0 )
				{
					return (Target / 1000000).ToString("#,##0") + "<size=80%>Mil</size>" ;
				}
				else
				{
					return (Target / 1000000).ToString("#,##0") + "." + ((Target % 1000000) / 100000) + "<size=60%>Mil</size>";
				}
			}
			else if ( Target >= 100000 )
			{
				return (Target / 1000).ToString("#,##0") + "<size=60%>K</size>";
			}
			else
			{
				return Target.ToString("#,##0");
			}
		}
	}
	
	public static RewardCase GetNextPrizePrefab()
	{
		int rank = Rank;
		rank = rank % instance.prizes.Length;
		
		//An unset prize will use the standard case
		switch( instance.prizes[rank] )
		{
		case HeroRatingPrizes.StandardCase: { return instance.standardCase; }
		case HeroRatingPrizes.HeroicCase: 	{ return instance.heroicCase; }
		case HeroRatingPrizes.EpicCase: 	{ return instance.epicCase; }
		case HeroRatingPrizes.EliteCase: 	{ return instance.eliteCase; }
		default: { 	return instance.standardCase; }
		}
	}
	
	//Completely arbitrary. Simply a balance thing.
	private static int CalculateNextTarget()
	{
		int c = 5000;
		int m = 1000;
		
		return c + (Rank*m);
	}
	
	public static string GetLocalisedRankName()
	{
		int rank = Rank;
		return LocalisationManager.GetLocalisedString( "ID_HERO_RANK_NAME_" + rank );
	}

	public static RankIcon GetRankIcon()
	{
		int rank = Rank;
		if ( rank >= instance.rankIcons.Length )
		{
			rank = instance.rankIcons.Length-1;
		}
		
		return instance.rankIcons[rank];
	}

	//***************************************************
	// METHODS
	//***************************************************
	void Awake()
	{
		instance = this;
		
		OnLoad();
		LoadSaveManager.onPreSave += OnSave;
		LoadSaveManager.onPostLoad += OnLoad;
		LoadSaveManager.onCustomMerge += OnMerge;
		if ( LoadSaveManager.HasLoaded )
			OnLoad();
	}

	static void OnMerge(LoadSaveManager.PrivateSaveData primaryData, LoadSaveManager.PrivateSaveData mergeData)
	{
		if ( GlobalDataManagerMergeHelper.MergeMax(primaryData.globalData, ref mergeData.globalData, "HERO_RATING_RANK", 0) )
		{
			mergeData.globalData.SetValueForKey("HERO_RATING_PROGRESS", primaryData.globalData.GetValueForKey("HERO_RATING_PROGRESS"));
			mergeData.globalData.SetValueForKey("HERO_RATING_PENDING_PROGRESS", primaryData.globalData.GetValueForKey("HERO_RATING_PENDING_PROGRESS"));
		}
	}

	static void OnSave()
	{
		GlobalDataManager.Set("HERO_RATING_PENDING_PROGRESS", 	PendingProgress);
		GlobalDataManager.Set("HERO_RATING_PROGRESS", 			Progress);
		GlobalDataManager.Set("HERO_RATING_RANK", 				Rank);
	}
	
	static void OnLoad()
	{
		PendingProgress = 		GlobalDataManager.Get("HERO_RATING_PENDING_PROGRESS", 0);
		Progress = 				GlobalDataManager.Get("HERO_RATING_PROGRESS", 0);
		Rank = 					GlobalDataManager.Get("HERO_RATING_RANK", 0);
		
		Target = CalculateNextTarget();
	}
	
	public static void RankUp()
	{
		Rank ++;
		Rank = Mathf.Min(Rank, RankCount);
		Progress = 0;
		Target = CalculateNextTarget();
		PendingProgress = 0;
		
		if ( onRankUp != null )
			onRankUp();
	}
	
	public static int GetXPMultiplier()
	{
		return LoadoutManager.GetWeaponUpgradeCount();
	}

	public static void AddPendingRating(int addition)
	{
		int toAdd = addition * GetXPMultiplier();
		Objective.TriggerObjectiveEvent("XPEarned", toAdd);
		PendingProgress += toAdd;
	}
	
	public static void AddPendingMayhemRating(int addition)
	{
#if UNITY_EDITOR
		Debug.Log(string.Concat("XP Value:", addition));
#endif
		if ( addition > 0 )
		{
			AddPendingRating (addition / 1000);
			LevelMapController.EarnMissionProgress();
		}
	}
	
	public static void AddPendingMedalRating()
	{
		AddPendingRating(medalXPValue);
		LevelMapController.EarnMissionProgress();
	}
	
	public static void AddPendingGoalRating()
	{
		AddPendingRating(goalXPValue);
	}
	
	public static IEnumerator StartTally()
	{
		yield return instance.StartCoroutine( TallyPendingRating() );
	}
	
	private static IEnumerator TallyPendingRating()
	{
		SoundEffectInstance barSound = SoundEffectManager.GetSoundInstance(instance.barFillSound);
		barSound.Reserve();

		float currentProgressPercent = ProgressPercent;
		float projectedProgress = (float)(Mathf.Min( Target, Progress + PendingProgress )) / Target;
		float delay1 = (projectedProgress-currentProgressPercent)*0.5f;
		float totalTime = Mathf.Max( 0, currentProgressPercent - delay1 );
		float speed = 1f;
		
		if ( Progress < Target )
		{
			barSound.PlayStandard(instance.barFillSound);

			AudioSource audioSource = barSound.AudioSource;
			float currentTime = audioSource.clip.length*totalTime;
			audioSource.time = currentTime;
			float newLength = audioSource.clip.length - currentTime;
			speed = 1f/newLength;
		}

		int totalChange = Mathf.Min( PendingProgress, Target - Progress );
		bool complete = false;
		while ( !complete && Progress < Target && PendingProgress > 0 )
		{
			int change = Mathf.Max( 1, (int)(totalChange*Time.unscaledDeltaTime*speed) );
			change = Mathf.Min( change, PendingProgress );
			change = Mathf.Min( change, Target - Progress );

			Progress += change;
			PendingProgress -= change;

			complete = Progress >= Target;

			//Bar
			if ( onRatingTally != null )
				onRatingTally();
			yield return null;
		}

		barSound.Stop();
		barSound.Release();

		if ( onRatingTallyFinished != null )
			onRatingTallyFinished();
	}
	
	public static void ShowHeroRatingPopup()
	{
		SimplePopup popup = SimplePopup.GetInstance( "HeroRatingPopup", UIMenuManager.StackOptions.Pop );
		popup.Show(true);
	}
}
