/*
 * Keeps a push-notification on/off preference in PlayerPrefs and shows one of two GameObjects to
 * match it. Local notifications are only held in a static list keyed by id and logged, and
 * switching the preference off clears that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPushNotificationsToggle : MonoBehaviour
{
	const string PushActivatedKey = "PUSH_ACTIVATED";

	class LocalNotification
	{
		public int id;
		public string text;
		public DateTime when;
	}

	static List<LocalNotification> scheduled = new List<LocalNotification>();

	public GameObject pushOn;
	public GameObject pushOff;

	/// <summary>
	/// OnEnable runs before Start on the first enable, so this defers SetState until Start; later
	/// re-enables refresh the display directly.
	/// </summary>
	bool started;

	public static bool PushActivated()
	{
		// With no stored key, the default of 0 means notifications count as off until first
		// toggled.
		return PlayerPrefs.GetInt(PushActivatedKey, 0) == 1;
	}

	// A notification with the same id replaces the one scheduled before.
	public static void ScheduleLocalNotification(string text, DateTime when, int id = 0)
	{
		// Removing by id first keeps at most one entry per id.
		scheduled.RemoveAll(n => n.id == id);
		scheduled.Add(new LocalNotification { id = id, text = text, when = when });
		Debug.Log("Local notification " + id + " scheduled for " + when.ToString("u") + ": " + text);
	}

	void Start()
	{
		this.started = true;
		this.OnEnable();
	}

	void OnEnable()
	{
		if(!this.started) return;

		this.SetState();
	}

	public void TogglePushNotifications()
	{
		bool activated = !PushActivated();
		PlayerPrefs.SetInt(PushActivatedKey, activated ? 1 : 0);
		PlayerPrefs.Save();

		if (!activated)
		{
			scheduled.Clear();
			Debug.Log("Local notifications cancelled");
		}

		this.SetState();
	}

	void SetState()
	{
		bool activated = PushActivated();
		this.pushOn.SetActive(activated);
		this.pushOff.SetActive(!activated);
	}
}
