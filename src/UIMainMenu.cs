/*
 * Drives the main menu. Start checks for Google Play Services and signs in. Each frame, it updates
 * the pinata countdown and treats the Android back key as quit. Every time the menu is enabled, it
 * resets the debug button, urgent news, unread badge, rating prompt and pinata button. The
 * remaining methods are button handlers that forward to the newsfeed, the rating popup, the
 * more-games page or a board reset.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using System;
using SA.Android.GMS.Common;

using SA.Android.GMS.Games;
using SA.Android.GMS.Games.MultiPlayer;
using SA.Android.GMS.Games.RealTime;
using SA.Android.GMS.Games.TurnBased;
using SA.Foundation.Templates;

public class UIMainMenu : MonoBehaviour 
{
    public GameObject buttonDebug;

    public GameObject newsfeedHolder;

    public GameObject newsCountHolder;
    public TextMeshProUGUI newsCountText;

    public TextMeshProUGUI pinataTimerText;
    public GameObject pinataButton;

    /// <summary>
    /// Kept across disables so that OnEnable reapplies the last newsfeed panel state.
    /// </summary>
    public bool newsfeedOn = false;

    // Start is called before the first frame update
    void Start()
    {
        // SUCCESS means available; for any other value the plugin is asked to resolve it,
        // and sign-in happens only if that succeeds.
        int availability = AN_GoogleApiAvailability.IsGooglePlayServicesAvailable();
        if (availability == AN_ConnectionResult.SUCCESS)
        {
            Debug.Log("Google Api avaliable");
            GameState.Instance.GoogleSignIn();
        }
        else
        {
            Debug.Log("Google Api not avaliable on current device, trying to resolve");
            AN_GoogleApiAvailability.MakeGooglePlayServicesAvailable((SA_Result result) =>
            {
                if (result.IsSucceeded)
                {
                    Debug.Log("Google Api resolved");
                    GameState.Instance.GoogleSignIn();
                }
                else
                {
                    Debug.Log("Google Api NOT resolved");
                }
            });
        }
    }

    // Update is called once per frame
    void Update()
    {
        if ((Application.platform == RuntimePlatform.Android) && Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        // Under an hour the countdown reads minutes and seconds, otherwise hours and minutes. For
        // example, 4m 7s left shows "4m 07s", and 1h 5m 30s left shows "1h 05m".
        var time = GameState.Instance.pinataTime - System.DateTime.UtcNow;
        if (time.TotalSeconds > 0)
        {
            string hourText = string.Empty;
            if (time.Hours < 1)
            {
                hourText = string.Format("{0}m {1:D2}s", time.Minutes, time.Seconds);
            }
            else
            {
                hourText = string.Format("{0}h {1:D2}m", time.Hours, time.Minutes);
            }
            pinataTimerText.text = hourText;
        }
        else
        {
            // Once the pinata time is reached or passed, the timer reads READY! in place of a
            // countdown.
            pinataTimerText.text = "READY!";
        }       
    }

    private void OnEnable()
    {
        // The debug button appears only in development builds.
        buttonDebug.SetActive( Debug.isDebugBuild);

        if(TopSkaterNewsfeed.Instance.AreThereShowableUrgents() == true)
        {
            TopSkaterNewsfeed.Instance.ShowUrgentBoard ();
        }


        UpdateNewsfeedInfo();
        NewsfeedOn(newsfeedOn);

        // Asks for a rating when exactly one prize has been won and the rating prompt has never
        // been dismissed.
        if (GameState.Instance.prizesWonCount == 1 &&
            GameState.Instance.ratingDismissedCount == 0)
        {
            GameState.Instance.gameUI.ShowRateUsDialogue();
        }

        // The pinata button needs at least one pinata.
        pinataButton.SetActive(GameState.Instance.pinataCount >= 1);
    }

    public void UpdateNewsfeedInfo()
    {
        int unreadMessagesCount = TopSkaterNewsfeed.Instance.GetUnreadMessagesCount ();

        // The badge is hidden when there are no unread messages.
        if (unreadMessagesCount > 0) {
            newsCountHolder.SetActive (true);
            newsCountText.text = TopSkaterNewsfeed.Instance.GetUnreadMessagesCount ().ToString ();
        } else {
            newsCountHolder.SetActive (false);
        }

    }

    public void NewsfeedOn(bool _on)
    {
        newsfeedOn = _on;
        newsfeedHolder.SetActive(newsfeedOn);
    }

    public void ButtonPlay()
    {
        // Plays the start sound at the menu's position before resetting the board for a new run.
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_startPlay, transform.position);

        GameState.Instance.board.Reset();
    }

    public void ButtonNewsfeed()
    {
        TopSkaterNewsfeed.Instance.ShowBoard ();
    }

    public void ButtonRateTest()
    {
        TopSkaterRate.Instance.ShowPopupOnConditions ();
    }

    public void ButtonMoreGamesTest()
    {
        Mit_McServices.CompanyInfo.CompanyInfoManager.Instance.DisplayMoreGamesPage ();
    }
}
