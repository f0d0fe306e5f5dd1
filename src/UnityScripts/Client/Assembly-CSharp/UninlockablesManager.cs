/*
 * Keeps the process-wide set of unlocked ids in static state and tells listeners when it changes:
 * per-id callbacks, a global onUnlockablesChanged, and onUnlock/onLock for single changes. Unlock
 * and Lock change one id at a time. SetUnlockables replaces the whole set and notifies only the
 * ids that differ. Unlock always marks save data dirty, while Lock does so only when asked.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockablesManager
{
	private static Dictionary<string, System.Action> onUnlockableChanged = new Dictionary<string, System.Action>();

	private static List<string> unlockedIds = new List<string> ();
	private static List<string> changed = new List<string> ();

	public static System.Action onUnlockablesChanged;
	public static System.Action<string> onUnlock;
	public static System.Action<string> onLock;

	public static void OnUnlockablesChanged()
	{
		if (onUnlockablesChanged != null)
		{	
			onUnlockablesChanged();
		}
	}

	public static void RegisterUnlockableEvent(string unlockableId, System.Action action)
	{
		if(!onUnlockableChanged.ContainsKey(unlockableId))
		{
			// Seeding with null lets += start the delegate chain from the first action. Removing
			// the last action leaves a null entry, which the callers check for.
			onUnlockableChanged.Add(unlockableId, null);
		}

		onUnlockableChanged[unlockableId] += action;
	}

	public static void UnregisterUnlockableEvent(string unlockableId, System.Action action)
	{
		if(onUnlockableChanged.ContainsKey(unlockableId))
		{
			onUnlockableChanged[unlockableId] -= action;
		}
	}

	public static void OnUnlockableChanged(string unlockableId)
	{
		if(onUnlockableChanged.ContainsKey(unlockableId))
		{
			var action = onUnlockableChanged[unlockableId];

			if(action != null)
			{
				action();
			}
		}

		OnUnlockablesChanged();
	}

	/// <summary>
	/// Gets the unlocked ids, EXERCISE CAUTION WITH THIS DATA
	/// </summary>
	/// <value>The unlocked identifiers.</value>
	public static List<string> UnlockedIds
	{
		get
		{
			return unlockedIds;
		}
	}

	public static void SetUnlockables(List<string> newUnlockables)
	{	
		changed.Clear ();

		// Collects ids present in only one of the two lists. For old {a, b} and new {b, c},
		// changed ends as [a, c]: removed ids first, then added ones.
		for (int i = 0; i < unlockedIds.Count; i++)
		{
			if (!newUnlockables.Contains (unlockedIds [i])) 
			{
				changed.Add (unlockedIds [i]);
			}
		}

		for (int j = 0; j < newUnlockables.Count; j++)
		{
			if (!unlockedIds.Contains (newUnlockables [j])) 
			{
				changed.Add (newUnlockables [j]);
			}
		}

		unlockedIds.Clear ();
		unlockedIds.AddRange (newUnlockables);
		// Here the global callback fires once before the per-id callbacks, the reverse of the
		// order OnUnlockableChanged uses.
		OnUnlockablesChanged ();

		for (int i = 0; i < changed.Count; i++)
		{
			if(onUnlockableChanged.ContainsKey(changed[i]))
			{
				var action = onUnlockableChanged[changed[i]];

				if(action != null)
				{
					action();
				}
			}
		}
	}

	public static bool IsUnlocked(string id)
	{
		return (unlockedIds.Contains (id));
	}

	public static void Unlock(string id)
	{
		if (!unlockedIds.Contains (id)) 
		{
            unlockedIds.Add (id);

            OnUnlockableChanged(id);

            if (onUnlock != null)
            {
                onUnlock(id);
            }

            LoadSaveManager.MarkDirty();
		}
	}

	public static void Lock(string id, bool save = false)
	{
		if (unlockedIds.Contains (id)) 
		{
			unlockedIds.Remove (id);

			OnUnlockableChanged (id);

			if(onLock != null)
			{
				onLock(id);
			}

			if(save)
			{
				LoadSaveManager.MarkDirty();
			}
		}
	}

	public static void ClearAllUnlockableData()
	{
		// Walks backwards because Lock removes each id from the list. Lock runs without saving, so
		// dirty is marked once, at the end.
		for(int i = unlockedIds.Count - 1; i >= 0; i--)
		{
			Lock(unlockedIds[i]);
		}

		unlockedIds.Clear();

		LoadSaveManager.MarkDirty();
	}
}
