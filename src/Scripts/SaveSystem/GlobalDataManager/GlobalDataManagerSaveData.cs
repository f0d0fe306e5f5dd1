/*
 * Serialisable snapshot of the global store as parallel key and value lists. Save copies the store
 * in, and Load pushes it back through SetData. GetPatch and ApplyPatch compute and merge the
 * entries that differ between two snapshots.
 */
using System.Collections.Generic;

[System.Serializable]
public class GlobalDataManagerSaveData
{
	public List<string> keys = new List<string>();
	public List<string> values = new List<string>();

	public bool HasData()
	{
		return keys.Count > 0;
	}

	public void Save()
	{
		keys.Clear();
		values.Clear();
		keys.AddRange(GlobalDataManager.Keys);
		values.AddRange(GlobalDataManager.Values);
	}

	public void Clear()
	{
		keys.Clear();
		values.Clear();
	}

	public void Load()
	{
		GlobalDataManager.SetData(keys, values);
	}

	public string GetValueForKey(string key)
	{
		int index = keys.IndexOf(key);
		return index < 0 ? null : values[index];
	}

	public void SetValueForKey(string key, string json)
	{
		int index = keys.IndexOf(key);
		// A null value deletes the key from both lists. A non-null value adds the key or
		// overwrites it.
		if (json == null)
		{
			if (index >= 0)
			{
				keys.RemoveAt(index);
				values.RemoveAt(index);
			}
		}
		else if (index < 0)
		{
			keys.Add(key);
			values.Add(json);
		}
		else
		{
			values[index] = json;
		}
	}

	// The entries that changed since 'from' (new keys, or keys whose value differs).
	public GlobalDataManagerSaveData GetPatch(GlobalDataManagerSaveData from)
	{
		GlobalDataManagerSaveData patch = new GlobalDataManagerSaveData();

		for (int i = 0; i < keys.Count; i++)
		{
			// Keys found only in 'from' are skipped, so a patch never deletes. Example: from
			// {a:1,b:2} and this {a:1,b:3,c:4} give the patch {b:3,c:4}.
			if (from.GetValueForKey(keys[i]) != values[i])
			{
				patch.keys.Add(keys[i]);
				patch.values.Add(values[i]);
			}
		}

		return patch;
	}

	public GlobalDataManagerSaveData ApplyPatch(GlobalDataManagerSaveData patch)
	{
		for (int i = 0; i < patch.keys.Count; i++)
		{
			SetValueForKey(patch.keys[i], patch.values[i]);
		}

		// Returns itself so calls can be chained.
		return this;
	}
}
