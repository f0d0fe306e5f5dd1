/*
 * Shows the countdown to the daily blueprint shop refresh, and rewrites the timer text only when
 * the remaining time has moved by at least one second since the last write.
 */
using System;
using TMPro;
using UnityEngine;

public class DailyStoreTimeDisplay : MonoBehaviour
{
    private TimeSpan lastTimeLeft = new TimeSpan();
    public TextMeshPro timer;

    // Update is called once per frame
    void Update()
    {
        TimeSpan timeLeft = DailyBlueprintItemsManager.TimeLeft;

        if (Mathf.Abs((float)(lastTimeLeft - timeLeft).TotalSeconds) < 1)
        {
            return;
        }
        lastTimeLeft = timeLeft;
        timer.text = LocalisationManager.GetTimerString(timeLeft, 1, 2, true);
    }
}
