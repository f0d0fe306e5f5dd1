/*
 * Keeps up to MAX_CASE_SLOTS reward case instances in one static slot array shared by all callers,
 * filled from a fixed rarity cycle whose position is a persisted stat counter. Earning a case
 * takes the next prefab from the cycle, clones it inactive under this object and puts it in the
 * first empty slot. Unlocking and opening change or clear slots and reschedule a local push
 * reminder. Slot contents are written to global data before each save, rebuilt from it after each
 * load, and reconciled slot by slot when two saves are merged. Each slot change raises
 * onStateChanged so views can refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardCaseManager : MonoBehaviour
{
	public static TimerAdMode TimerAdMode = TimerAdMode.SpeedUpTime;

	public static int minutesSkipPerAd = 30;

	public static float blueprintNewChance = 0.333f;

	public static float blueprintRepeatMaxChance = 1f;

	/// <summary>
	/// Read once, when the class is initialized, to size caseSlots, so assigning a new value later
	/// does not resize the array.
	/// </summary>
	public static int MAX_CASE_SLOTS = 3;

	public static string UNLOCK_INSTANT_CASES = "UNLOCK_INSTANT_CASES";

	/// <summary>
	/// Cached unlock state, refreshed by OnUnlockChanged when the unlockable's event fires and
	/// after every load.
	/// </summary>
	private static bool unlockedInstantCases = false;

	/// <summary>
	/// These rarities are handed out first, in order and once each, before caseCycle takes over;
	/// Awake maps both lists to prefabs.
	/// </summary>
	public List<CaseRarity> trainingCycle = new List<CaseRarity>();

	public List<CaseRarity> caseCycle = new List<CaseRarity>();

	public RewardCase trainingCase;

	public RewardCase commonCase;

	public RewardCase heroicCase;

	public RewardCase epicCase;

	public RewardCase eliteCase;

	/// <summary>
	/// Static lookup used by GetCaseById, so it must be filled before OnPostLoad reads saved ids.
	/// </summary>
	private static List<RewardCase> casePrefabs = new List<RewardCase>();

	private List<RewardCase> trainingPrefabsCycle = new List<RewardCase>();

	private List<RewardCase> casePrefabsCycle = new List<RewardCase>();

	/// <summary>
	/// Holds instantiated clones, not prefabs; null marks an empty slot.
	/// </summary>
	private static RewardCase[] caseSlots = new RewardCase[MAX_CASE_SLOTS];

	private const int maxTrainingCases = 4;

	/// <summary>
	/// Persisted count of cases drawn so far; PopCaseFromCycle derives the next prefab from it.
	/// </summary>
	private static StatCounter caseCycleIndex;

	private static RewardCaseManager instance;

	public static Action onStateChanged;

	public static bool UnlockInstantCases()
	{
		return unlockedInstantCases;
	}

	private void OnUnlockChanged()
	{
		unlockedInstantCases = UnlockablesManager.IsUnlocked(UNLOCK_INSTANT_CASES);
	}

	/// <summary>
	/// Linear search by caseId; an id that no prefab has returns null, which callers treat as an
	/// unknown or empty slot.
	/// </summary>
	private static RewardCase GetCaseById(string caseId)
	{
		for (int i = 0; i < casePrefabs.Count; i++)
		{
			if (caseId == casePrefabs[i].caseId)
			{
				return casePrefabs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Needs Awake to have set instance; a rarity not listed falls back to the common case.
	/// </summary>
	public static RewardCase GetCaseByRarity(CaseRarity rarity)
	{
		switch (rarity)
		{
		case CaseRarity.Elite:
			return instance.eliteCase;
		default:
			return instance.commonCase;
		case CaseRarity.Common:
			return instance.commonCase;
		case CaseRarity.Epic:
			return instance.epicCase;
		case CaseRarity.Heroic:
			return instance.heroicCase;
		case CaseRarity.Training:
			return instance.trainingCase;
		}
	}

	/// <summary>
	/// Only the upper bound is checked: slots past the end return null, and the caller must pass a
	/// non-negative index.
	/// </summary>
	public static RewardCase GetCaseBySlot(int slot)
	{
		if (slot >= caseSlots.Length)
		{
			return null;
		}
		return caseSlots[slot];
	}

	private void Awake()
	{
		// instance and casePrefabs are set first because GetCaseByRarity and the OnPostLoad call
		// below read them.
		instance = this;
		casePrefabs.Add(trainingCase);
		casePrefabs.Add(commonCase);
		casePrefabs.Add(heroicCase);
		casePrefabs.Add(epicCase);
		casePrefabs.Add(eliteCase);
		for (int i = 0; i < MAX_CASE_SLOTS; i++)
		{
			caseSlots[i] = null;
		}
		for (int j = 0; j < caseCycle.Count; j++)
		{
			casePrefabsCycle.Add(GetCaseByRarity(caseCycle[j]));
		}
		for (int k = 0; k < trainingCycle.Count; k++)
		{
			trainingPrefabsCycle.Add(GetCaseByRarity(trainingCycle[k]));
		}
		// The stat is registered with AddChange merging before the counter is fetched, so
		// PopCaseFromCycle works on the persisted value.
		SaveStatsManager.RegisterSaveStat(StatIdHelper.Name(StatID.CaseCycle), MergeMethod.AddChange);
		caseCycleIndex = StatCounter.GetStatCounter(StatID.CaseCycle);
		LoadSaveManager.onPreSave = (Action)Delegate.Combine(LoadSaveManager.onPreSave, new Action(OnSave));
		LoadSaveManager.onPostLoad = (Action)Delegate.Combine(LoadSaveManager.onPostLoad, new Action(OnPostLoad));
		LoadSaveManager.onCustomMerge = (Action<LoadSaveManager.PrivateSaveData, LoadSaveManager.PrivateSaveData>)Delegate.Combine(LoadSaveManager.onCustomMerge, new Action<LoadSaveManager.PrivateSaveData, LoadSaveManager.PrivateSaveData>(OnCustomMerge));
		// Rebuilds the slots from current global data right away instead of waiting for the next
		// load event.
		OnPostLoad();
		UnlockablesManager.RegisterUnlockableEvent(UNLOCK_INSTANT_CASES, OnUnlockChanged);
	}

	/// <summary>
	/// Matches by reference against slot contents, so pass the slot's instance, not a prefab;
	/// returns -1 when it is not found.
	/// </summary>
	public static int GetCaseSlot(RewardCase rewardCase)
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (caseSlots[i] == rewardCase)
			{
				return i;
			}
		}
		return -1;
	}

	public static bool ValidSlotIndex(int index)
	{
		if (index >= 0)
		{
			return index < caseSlots.Length;
		}
		return false;
	}

	public static bool HasEmptyCaseSlot()
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (caseSlots[i] == null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlocked is the state in which a case can be opened.
	/// </summary>
	public static bool HasOpenableCase()
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (caseSlots[i] != null && caseSlots[i].State == RewardCaseState.Unlocked)
			{
				return true;
			}
		}
		return false;
	}

	public static bool HasLockedCase()
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (caseSlots[i] != null && caseSlots[i].State == RewardCaseState.Locked)
			{
				return true;
			}
		}
		return false;
	}

	public static bool HasUnlockingCase()
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (caseSlots[i] != null && caseSlots[i].State == RewardCaseState.Unlocking)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Draws the case for the current counter value and then advances the counter. The first
	/// trainingCycle.Count draws come from the training list; later draws index caseCycle by the
	/// same counter modulo its length, with no offset. Example: with two training entries and five
	/// cycle entries, counters 0 and 1 give training 0 and 1, counter 2 gives caseCycle 2, and
	/// counter 7 gives caseCycle 2 again.
	/// </summary>
	public static RewardCase PopCaseFromCycle()
	{
		if (caseCycleIndex.IntValue < 0)
		{
			caseCycleIndex.IntValue = 0;
		}
		int num = caseCycleIndex.IntValue % instance.casePrefabsCycle.Count;
		caseCycleIndex.Increment();
		// IntValue - 1 is the counter value before Increment, which is the number of this draw.
		if (caseCycleIndex.IntValue - 1 < instance.trainingCycle.Count)
		{
			return instance.trainingPrefabsCycle[caseCycleIndex.IntValue - 1];
		}
		return instance.casePrefabsCycle[num];
	}

	/// <summary>
	/// The free-slot check comes first, so the cycle counter only advances when the case can be
	/// placed.
	/// </summary>
	public static RewardCase CaseEarned()
	{
		if (!HasEmptyCaseSlot())
		{
			Debug.LogError("No case slots free!");
			return null;
		}
		return CaseEarned(PopCaseFromCycle());
	}

	public static void ClearCases()
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			// Each slot is nulled before its object is destroyed; listeners are notified even when
			// no slot held a case.
			RewardCase rewardCase = caseSlots[i];
			if (rewardCase != null)
			{
				caseSlots[i] = null;
				UnityEngine.Object.Destroy(rewardCase.gameObject);
			}
		}
		if (onStateChanged != null)
		{
			onStateChanged();
		}
	}

	/// <summary>
	/// Clones the prefab inactive under the manager and places it in the lowest-numbered empty
	/// slot; returns null when all slots are full.
	/// </summary>
	public static RewardCase CaseEarned(RewardCase prefab)
	{
		RewardCase rewardCase = UnityEngine.Object.Instantiate(prefab, instance.transform);
		rewardCase.gameObject.SetActive(false);
		int num = -1;
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (caseSlots[i] == null)
			{
				num = i;
				break;
			}
		}
		if (!ValidSlotIndex(num))
		{
			return null;
		}
		caseSlots[num] = rewardCase;
		if (onStateChanged != null)
		{
			onStateChanged();
		}
		return rewardCase;
	}

	public static void Open(int slot, GameObject icon)
	{
		RewardCase caseBySlot = GetCaseBySlot(slot);
		if (!(caseBySlot == null))
		{
			// The slot is cleared before SetCaseReminder runs, so the recomputed reminder no
			// longer counts this case.
			caseSlots[slot] = null;
			CrateRewardPopup.Show(icon, caseBySlot.rewards);
			UnityEngine.Object.Destroy(caseBySlot.gameObject);
			SetCaseReminder();
			if (onStateChanged != null)
			{
				onStateChanged();
			}
		}
	}

	/// <summary>
	/// True only when PUSH_OFFERED is stored as 1.
	/// </summary>
	private static bool PushHasBeenOffered()
	{
		if (PlayerPrefs.HasKey("PUSH_OFFERED"))
		{
			return PlayerPrefs.GetInt("PUSH_OFFERED") == 1;
		}
		return false;
	}

	/// <summary>
	/// Returns the largest whole number of realtime seconds left among Unlocking cases, or -1 when
	/// none is unlocking.
	/// </summary>
	private static int GetLongestCaseUnlockTimeSecondsRealtime()
	{
		int num = -1;
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (!(caseSlots[i] == null) && caseSlots[i].State == RewardCaseState.Unlocking)
			{
				num = Mathf.Max((int)caseSlots[i].GetRealtimeLeft().TotalSeconds, num);
			}
		}
		return num;
	}

	/// <summary>
	/// There are three outcomes. With nothing unlocking, or less than 60 s left, it schedules a
	/// generic reminder if push is on. Otherwise, if push is on, it schedules a reminder timed to
	/// the longest unlock. If push is off, a popup asks to enable it, and its Yes button schedules
	/// that reminder; the popup shows only once, because PUSH_OFFERED is set before it appears.
	/// </summary>
	public static void SetCaseReminder()
	{
		if (!HasUnlockingCase() || GetLongestCaseUnlockTimeSecondsRealtime() < 60)
		{
			if (UIPushNotificationsToggle.PushActivated())
			{
				SetGenericReminder();
			}
		}
		else if (UIPushNotificationsToggle.PushActivated())
		{
			SetReminder();
		}
		else if (!PushHasBeenOffered())
		{
			PlayerPrefs.SetInt("PUSH_OFFERED", 1);
			GenericPopup instance = GenericPopup.GetInstance(UIMenuManager.StackOptions.Push);
			string text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_CASE_PUSH_REMINDER_REQUEST"), LocalisationManager.GetTimerString(new TimeSpan(0, 0, GetLongestCaseUnlockTimeSecondsRealtime() + 1), 1, 2, true));
			instance.ShowPopupAndTranslate(text, "", null, "ID_YES", SetReminder, true);
		}
	}

	private static void SetGenericReminder()
	{
		PlayerPrefs.SetInt("PUSH_ACTIVATED", 1);
		// Random.Range with int bounds excludes the upper bound, so it picks one of the message
		// ids 1 to 4; the notification is set 47 hours ahead.
		UIPushNotificationsToggle.ScheduleLocalNotification(LocalisationManager.GetLocalisedString("ID_PUSH_REMINDER_NOTIFICATION_" + UnityEngine.Random.Range(1, 5)), DateTime.Now.AddHours(47.0));
	}

	private static void SetReminder()
	{
		PlayerPrefs.SetInt("PUSH_ACTIVATED", 1);
		UIPushNotificationsToggle.ScheduleLocalNotification(LocalisationManager.GetLocalisedString("ID_CASE_PUSH_REMINDER_NOTIFICATION"), DateTime.Now.AddSeconds(GetLongestCaseUnlockTimeSecondsRealtime()));
	}

	/// <summary>
	/// Returns false only for an empty slot and does not check the case's state; a start also
	/// reschedules the reminder and saves immediately.
	/// </summary>
	public static bool TryStartUnlocking(int slot)
	{
		RewardCase caseBySlot = GetCaseBySlot(slot);
		if (caseBySlot == null)
		{
			return false;
		}
		caseBySlot.StartUnlocking();
		SetCaseReminder();
		LoadSaveManager.Save();
		if (onStateChanged != null)
		{
			onStateChanged();
		}
		return true;
	}

	/// <summary>
	/// For each slot, decides whether the primary or the merge save's case wins and leaves the
	/// winner in mergeData, the only side this method changes. A slot is compared only when both
	/// sides have an id entry. Primary loses if its id matches no prefab, and an unknown merge id
	/// keeps primary. With both ids known, the case with the higher atLeastOneOfTeir wins, then the
	/// one with more numRewardItems, then the one with the higher minimum coins. On a full tie,
	/// merge wins if primary has no time entry or a shorter stored time string.
	/// </summary>
	public static void OnCustomMerge(LoadSaveManager.PrivateSaveData primaryData, LoadSaveManager.PrivateSaveData mergeData)
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			string idKey = "CASE_ID_SLOT_" + i;
			string openingKey = "CASE_OPENING_SLOT_" + i;
			string timeKey = "CASE_TIME_SLOT_" + i;
			if (mergeData.globalData.keys.Contains(idKey) && primaryData.globalData.keys.Contains(idKey))
			{
				RewardCase primaryCase = GetCaseById(GlobalDataManager.FromJson<string>(primaryData.globalData.values[primaryData.globalData.keys.IndexOf(idKey)]));
				RewardCase mergeCase = GetCaseById(GlobalDataManager.FromJson<string>(mergeData.globalData.values[mergeData.globalData.keys.IndexOf(idKey)]));
				bool keepPrimary = true;
				if (primaryCase == null)
				{
					keepPrimary = false;
				}
				else if (primaryCase != null && mergeCase != null)
				{
					if (primaryCase.rewards.atLeastOneOfTeir == mergeCase.rewards.atLeastOneOfTeir)
					{
						if (primaryCase.rewards.numRewardItems == mergeCase.rewards.numRewardItems)
						{
							MinMaxValue primaryCoins = primaryCase.rewards.coins;
							MinMaxValue mergeCoins = mergeCase.rewards.coins;
							if (primaryCoins.Min == mergeCoins.Min)
							{
								if (!primaryData.globalData.keys.Contains(timeKey))
								{
									keepPrimary = false;
								}
								else if (mergeData.globalData.keys.Contains(timeKey) && primaryData.globalData.keys.Contains(timeKey))
								{
									int primaryTimeIndex = primaryData.globalData.keys.IndexOf(timeKey);
									int mergeTimeIndex = mergeData.globalData.keys.IndexOf(timeKey);
									// Compares the lengths of the raw stored strings, not parsed
									// timestamps.
									if (primaryData.globalData.values[primaryTimeIndex].Length < mergeData.globalData.values[mergeTimeIndex].Length)
									{
										keepPrimary = false;
									}
								}
							}
							else if (primaryCoins.Min < mergeCoins.Min)
							{
								keepPrimary = false;
							}
						}
						else if (primaryCase.rewards.numRewardItems < mergeCase.rewards.numRewardItems)
						{
							keepPrimary = false;
						}
					}
					else if ((int)primaryCase.rewards.atLeastOneOfTeir < (int)mergeCase.rewards.atLeastOneOfTeir)
					{
						keepPrimary = false;
					}
				}
				// When merge wins, its entries are already in place and are left as they are.
				if (!keepPrimary)
				{
					continue;
				}
				// Copies primary's id, opening and time entries into mergeData, adding keys that
				// are missing and removing merge keys that primary lacks, so the slot ends with
				// exactly primary's entries.
				if (primaryData.globalData.keys.Contains(idKey))
				{
					int primaryIdIndex = primaryData.globalData.keys.IndexOf(idKey);
					if (!mergeData.globalData.keys.Contains(idKey))
					{
						mergeData.globalData.keys.Add(idKey);
						mergeData.globalData.values.Add(primaryData.globalData.values[primaryIdIndex]);
					}
					else
					{
						int mergeIdIndex = mergeData.globalData.keys.IndexOf(idKey);
						mergeData.globalData.values[mergeIdIndex] = primaryData.globalData.values[primaryIdIndex];
					}
				}
				else if (mergeData.globalData.keys.Contains(idKey))
				{
					int mergeIdIndex = mergeData.globalData.keys.IndexOf(idKey);
					mergeData.globalData.keys.RemoveAt(mergeIdIndex);
					mergeData.globalData.values.RemoveAt(mergeIdIndex);
				}
				if (primaryData.globalData.keys.Contains(openingKey))
				{
					int primaryOpeningIndex = primaryData.globalData.keys.IndexOf(openingKey);
					if (!mergeData.globalData.keys.Contains(openingKey))
					{
						mergeData.globalData.keys.Add(openingKey);
						mergeData.globalData.values.Add(primaryData.globalData.values[primaryOpeningIndex]);
					}
					else
					{
						int mergeOpeningIndex = mergeData.globalData.keys.IndexOf(openingKey);
						mergeData.globalData.values[mergeOpeningIndex] = primaryData.globalData.values[primaryOpeningIndex];
					}
				}
				else if (mergeData.globalData.keys.Contains(openingKey))
				{
					int mergeOpeningIndex = mergeData.globalData.keys.IndexOf(openingKey);
					mergeData.globalData.keys.RemoveAt(mergeOpeningIndex);
					mergeData.globalData.values.RemoveAt(mergeOpeningIndex);
				}
				if (primaryData.globalData.keys.Contains(timeKey))
				{
					int primaryTimeIndex = primaryData.globalData.keys.IndexOf(timeKey);
					if (!mergeData.globalData.keys.Contains(timeKey))
					{
						mergeData.globalData.keys.Add(timeKey);
						mergeData.globalData.values.Add(primaryData.globalData.values[primaryTimeIndex]);
					}
					else
					{
						int mergeTimeIndex = mergeData.globalData.keys.IndexOf(timeKey);
						mergeData.globalData.values[mergeTimeIndex] = primaryData.globalData.values[primaryTimeIndex];
					}
				}
				else if (mergeData.globalData.keys.Contains(timeKey))
				{
					int mergeTimeIndex = mergeData.globalData.keys.IndexOf(timeKey);
					mergeData.globalData.keys.RemoveAt(mergeTimeIndex);
					mergeData.globalData.values.RemoveAt(mergeTimeIndex);
				}
			}
		}
	}

	/// <summary>
	/// Writes three keys per slot: the case id or EMPTY, TRUE or FALSE for whether the unlock timer
	/// started, and the timestamp list, which is empty for an empty slot. OnPostLoad and
	/// OnCustomMerge read the same key names.
	/// </summary>
	public static void OnSave()
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			string key = "CASE_ID_SLOT_" + i;
			string key2 = "CASE_OPENING_SLOT_" + i;
			string key3 = "CASE_TIME_SLOT_" + i;
			GlobalDataManager.SetString(key, (!(caseSlots[i] != null)) ? "EMPTY" : caseSlots[i].caseId.ToString());
			GlobalDataManager.SetString(key2, (!(caseSlots[i] != null) || !caseSlots[i].unlockTimerStarted) ? "FALSE" : "TRUE");
			GlobalDataManager.SetDateTimeList(key3, (!(caseSlots[i] != null)) ? new List<DateTime>() : caseSlots[i].timeStamps);
		}
	}

	/// <summary>
	/// Destroys the current instances and rebuilds every slot from saved keys; a slot whose id key
	/// is absent or matches no prefab stays empty. Each clone starts inactive and takes its timer
	/// flag and timestamps from the save.
	/// </summary>
	private void OnPostLoad()
	{
		for (int i = 0; i < caseSlots.Length; i++)
		{
			if (caseSlots[i] != null)
			{
				UnityEngine.Object.Destroy(caseSlots[i].gameObject);
			}
			caseSlots[i] = null;
		}
		for (int j = 0; j < caseSlots.Length; j++)
		{
			string key = "CASE_ID_SLOT_" + j;
			string key2 = "CASE_OPENING_SLOT_" + j;
			string key3 = "CASE_TIME_SLOT_" + j;
			if (!GlobalDataManager.ContainsKey(key))
			{
				continue;
			}
			RewardCase caseById = GetCaseById(GlobalDataManager.GetString(key));
			if (!(caseById == null))
			{
				RewardCase rewardCase = UnityEngine.Object.Instantiate(caseById, instance.transform);
				rewardCase.gameObject.SetActive(false);
				rewardCase.unlockTimerStarted = GlobalDataManager.GetString(key2) == "TRUE";
				rewardCase.timeStamps = GlobalDataManager.GetDateTimeList(key3);
				caseSlots[j] = rewardCase;
			}
		}
		// Re-reads the unlock state together with the slots.
		OnUnlockChanged();
		if (onStateChanged != null)
		{
			onStateChanged();
		}
	}
}
