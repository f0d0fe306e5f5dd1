/*
 * A serializable copy of the unlocked ids, written from and loaded into UnlockablesManager. It can
 * also be diffed into, or patched by, a delta that keeps added ids in unlockedIds and removed ids
 * in relocked.
 */
using UnityEngine.Assertions;
using System.Collections.Generic;
using System;

[System.Serializable]
public class UnlockablesManagerSaveData
{
	public List<string> unlockedIds = new List<string> ();
	public List<string> relocked = new List<string>();

	public bool HasData()
	{
		return (unlockedIds.Count > 0 || relocked.Count > 0);
	}

	public void Save()
	{
		unlockedIds.Clear ();
		unlockedIds.AddRange (UnlockablesManager.UnlockedIds);
	}

	public void Clear()
	{
		unlockedIds.Clear ();
	}

	public void Load()
	{
		UnlockablesManager.SetUnlockables (unlockedIds);
	}

	/// <summary>
	/// Treats this instance as the newer state and from as the base. With from {a, b} and this {b,
	/// c}, the patch gets unlockedIds [c] and relocked [a].
	/// </summary>
	public UnlockablesManagerSaveData GetPatch(UnlockablesManagerSaveData from)
	{
		UnlockablesManagerSaveData other = new UnlockablesManagerSaveData ();

		for (int i = 0; i < from.unlockedIds.Count; i++)
		{
			if (!unlockedIds.Contains (from.unlockedIds [i])) 
			{
				other.relocked.Add (from.unlockedIds [i]);
			}
		}

		for (int i = 0; i < unlockedIds.Count; i++)
		{
			if (!from.unlockedIds.Contains (unlockedIds [i])) 
			{
				other.unlockedIds.Add (unlockedIds [i]);
			}
		}

		return other;
	}

	/// <summary>
	/// Adds before removing, so an id listed in both parts of a patch ends up removed. This
	/// instance is changed in place and returned.
	/// </summary>
	public UnlockablesManagerSaveData ApplyPatch(UnlockablesManagerSaveData patch)
	{
		for (int i = 0; i < patch.unlockedIds.Count; i++) 
		{
			if (!unlockedIds.Contains (patch.unlockedIds [i])) 
			{
				unlockedIds.Add (patch.unlockedIds [i]);
			}
		}

		for (int i = 0; i < patch.relocked.Count; i++)
		{
			if (unlockedIds.Contains (patch.relocked [i])) 
			{
				unlockedIds.Remove (patch.relocked [i]);
			}
		}

		return this;
	}
}
