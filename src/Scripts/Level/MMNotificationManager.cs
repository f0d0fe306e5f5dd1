/*
 * Queues completed objectives in a static list that all instances share, so any code can call
 * AddPendingNotification. Each Update hands the oldest queued objective to objectiveNotification,
 * one per frame at most, and only while no popup and no notification is showing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMNotificationManager : MonoBehaviour
{
	public ObjectiveNotification objectiveNotification;
	static List<Objective> pendingCompleteObjectives = new List<Objective>();

	public static void AddPendingNotification(Objective objective)
	{
		pendingCompleteObjectives.Add(objective);
	}

	bool IsShowingNotification()
	{
		if (objectiveNotification.isShowing)
		{
			return true;
		}
		return false;
	}

	private void Update()
	{
		if (UIPopupMananger.IsShowingPopup)
		{
			return;
		}

		if (IsShowingNotification())
		{
			return;
		}

		if (pendingCompleteObjectives.Count > 0)
		{
			objectiveNotification.Show(pendingCompleteObjectives[0]);
			pendingCompleteObjectives.RemoveAt(0);
		}
	}
}
