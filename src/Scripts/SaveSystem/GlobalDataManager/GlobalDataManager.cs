/*
 * Keeps every global entry in two parallel lists, where keys[i] pairs with values[i], and converts
 * typed values to and from JSON at the edges. Get and Set pass through ToJson and FromJson.
 * DateTime values go through JsonDateTime ticks and lists through ListContainer, so callers never
 * handle raw JSON. GlobalDataManagerSaveData reads Keys and Values when saving and hands lists
 * back through SetData when loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Game-wide saved values: a key maps to its value as a JsonUtility string.
public static class GlobalDataManager
{
	/// <summary>
	/// JsonUtility serialises only objects with fields, so a bare int, bool or string is written as
	/// {"value":...} through this wrapper.
	/// </summary>
	[Serializable]
	class ValueWrapper<T>
	{
		public T value;
	}

	/// <summary>
	/// Lookups are linear IndexOf searches. SetValue adds to both lists together, which keeps their
	/// counts equal.
	/// </summary>
	static List<string> keys = new List<string>();
	static List<string> values = new List<string>();

	internal static List<string> Keys
	{
		// Hands out the live list, not a copy.
		get { return keys; }
	}

	internal static List<string> Values
	{
		get { return values; }
	}

	internal static void SetData(List<string> newKeys, List<string> newValues)
	{
		// Copies the given lists, so later edits to the save object's lists do not reach the
		// store.
		keys = new List<string>(newKeys);
		values = new List<string>(newValues);
	}

	public static void ClearAllGlobalData()
	{
		keys.Clear();
		values.Clear();
		// Set does not mark the save dirty; only this clear does.
		LoadSaveManager.MarkDirty();
	}

	public static bool ContainsKey(string key)
	{
		return keys.Contains(key);
	}

	static string GetValue(string key)
	{
		int index = keys.IndexOf(key);
		return index < 0 ? null : values[index];
	}

	static void SetValue(string key, string json)
	{
		int index = keys.IndexOf(key);
		if (index < 0)
		{
			keys.Add(key);
			values.Add(json);
		}
		else
		{
			values[index] = json;
		}
	}

	#region Json
	static bool IsWrapped(Type type)
	{
		// These types need ValueWrapper. Classes and structs with fields serialise as they are.
		return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
	}

	public static string ToJson<T>(T value)
	{
		if (IsWrapped(typeof(T)))
		{
			return JsonUtility.ToJson(new ValueWrapper<T> { value = value });
		}
		return JsonUtility.ToJson(value);
	}

	public static T FromJson<T>(string json)
	{
		if (IsWrapped(typeof(T)))
		{
			return JsonUtility.FromJson<ValueWrapper<T>>(json).value;
		}
		return JsonUtility.FromJson<T>(json);
	}

	public static DateTime GetDateTimeFromValue(string json, DateTime fallback)
	{
		if (string.IsNullOrEmpty(json))
		{
			return fallback;
		}
		return FromJson<JsonDateTime>(json);
	}
	#endregion

	#region Typed access
	public static T Get<T>(string key, T defaultValue)
	{
		string json = GetValue(key);
		// A missing key and an empty stored string both give defaultValue. For example, Get("x",
		// 5) with no "x" stored returns 5.
		if (string.IsNullOrEmpty(json))
		{
			return defaultValue;
		}
		return FromJson<T>(json);
	}

	public static void Set<T>(string key, T value)
	{
		SetValue(key, ToJson(value));
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return Get(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		Set(key, value);
	}

	public static DateTime GetDateTime(string key, DateTime defaultValue)
	{
		return GetDateTimeFromValue(GetValue(key), defaultValue);
	}

	public static void SetDateTime(string key, DateTime value)
	{
		// The explicit type argument applies the implicit conversion, so the value is stored as
		// ticks.
		Set<JsonDateTime>(key, value);
	}

	public static List<DateTime> GetDateTimeList(string key)
	{
		List<DateTime> result = new List<DateTime>();
		// The default container gives an empty list when the key is absent.
		List<JsonDateTime> dates = Get(key, new ListContainer<JsonDateTime>()).list;
		for (int i = 0; i < dates.Count; i++)
		{
			result.Add(dates[i]);
		}
		return result;
	}

	public static void SetDateTimeList(string key, List<DateTime> dates)
	{
		List<JsonDateTime> list = new List<JsonDateTime>();
		for (int i = 0; i < dates.Count; i++)
		{
			list.Add(dates[i]);
		}
		Set(key, new ListContainer<JsonDateTime>(list));
	}

	public static List<T> GetList<T>(string key)
	{
		return Get(key, new ListContainer<T>()).list;
	}

	public static void SetList<T>(string key, List<T> list)
	{
		Set(key, new ListContainer<T>(list));
	}
	#endregion
}
