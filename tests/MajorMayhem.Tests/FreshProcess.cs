using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The engine stand-in is reset between runs, but the game's statics live on in the test process: this puts the saved
// state and the statics of these jobs' classes back to what a new process of the game starts with, and drops the
// listeners left by objects of the last run.
static class FreshProcess
{
	const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	public static void Start()
	{
		UnlockablesManager.ClearAllUnlockableData();
		StatCounter.ClearAllStatData();
		GlobalDataManager.ClearAllGlobalData();
		Reset(typeof(LoadSaveManager), "activeUserID", LoadSaveManager.DefaultUserID,
			"saveFileNames", new ListContainer<string>(new List<string>()), "saveFileUsers", new ListContainer<string>(new List<string>()));
		Reset(typeof(RateGamePopup), "lastRatedVersion", "");
		Reset(typeof(SessionManager));
		Reset(typeof(DebugSoakTest));
		Reset(typeof(DebugMajorMayhem));
		Reset(typeof(UIPopupMananger));
		DropDeadListeners(typeof(LevelController));
	}

	// Strings keep their values unless given; other fields go to their defaults or the given start values.
	static void Reset(Type type, params object[] startValues)
	{
		DropDeadListeners(type);
		foreach (var field in type.GetFields(Statics).Where(f => !f.IsLiteral && !f.IsInitOnly && f.FieldType != typeof(string) && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
		{
			field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
		for (int i = 0; i < startValues.Length; i += 2)
		{
			type.GetField((string)startValues[i], Statics).SetValue(null, startValues[i + 1]);
		}
	}

	static void DropDeadListeners(Type type)
	{
		foreach (var field in type.GetFields(Statics).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
		{
			var listeners = (Delegate)field.GetValue(null);
			if (listeners != null)
			{
				field.SetValue(null, Delegate.Combine(listeners.GetInvocationList().Where(l => !(l.Target is UnityEngine.Object o) || o != null).ToArray()));
			}
		}
	}
}
