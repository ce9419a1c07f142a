/*
 * Each frame, shows whether the performance boost is running and its time left, read as
 * GameState.Instance.performanceBoostTimer seconds from now. When that is zero or less, it shows
 * the finished message and clears the timer.
 */
using System;
using TMPro;
using UnityEngine;

public class UIBoostNotification : MonoBehaviour
{
    public TextMeshProUGUI infoText;
    public TextMeshProUGUI boostTimerText;

    private void Update()
    {
        DateTime nowTime = System.DateTime.UtcNow;
        DateTime boostCooldownTime = System.DateTime.UtcNow.AddSeconds(GameState.Instance.performanceBoostTimer);
        TimeSpan timeRemaining = boostCooldownTime - nowTime;   

        if (timeRemaining.TotalSeconds > 0)
        {
            infoText.text = "Performance boosted!\n+1 to ALL stats for the next";
            // Whole minutes, so 3700 s shows as "61m 40s".
            boostTimerText.text = string.Format("{0:D2}m {1:D2}s", (int)timeRemaining.TotalMinutes, timeRemaining.Seconds);
        }
        else
        {
            infoText.text = "Performance boost finished!";
            boostTimerText.text = string.Empty;
        }
    }
}
