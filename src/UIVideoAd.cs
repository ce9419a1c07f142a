/*
 * Runs the rewarded-video popup. ShowAd shows a connecting panel, and if the placement is not
 * ready, WaitForAd polls it for up to 12 seconds, showing the ad once ready or hiding the popup on
 * timeout. After the ad, ShowPostAd or ShowDoubleUpPostAd shows the reward and ShowNoAds explains
 * a missing ad. The close handlers hide the popup and move to game over, the pinata screen or a
 * refreshed vending screen. Panels are child objects switched on and off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIVideoAd : MonoBehaviour
{
    public GameObject UIConnecting;
    public GameObject UIAd;
    public GameObject UIPostAd;
    public GameObject UIDoubleUpPostAd;

    public GameObject UINoAd;

    public GameObject background;
    public GameObject dialogue;

    public TextMeshProUGUI rewardedAdValueText;
    public TextMeshProUGUI postAdValueText;
    public TextMeshProUGUI infoText;

    public TextMeshProUGUI rewardedDoubleAdValueText;
    public TextMeshProUGUI infoDoubleText;

    public Image connectingFill;

    /// <summary>
    /// Captured in Awake and restored before each EaseIn, so every popup starts from the same color
    /// and scale whatever a previous animation left.
    /// </summary>
    Color bgcolor;
    Vector3 scale;
    public adType adType;

    void Awake()
    {
        bgcolor = background.GetComponent<Image>().color;
        scale = dialogue.transform.localScale;
    }

    void Start()
    {
        
    }

    void Update()
    {
        // Back closes whichever result panel is open, checking the no-ad panel first; nothing
        // happens while only the connecting panel shows.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (UINoAd.activeSelf)
                {
                    ButtonNoAdsOk();
                }
                else if (UIDoubleUpPostAd.activeSelf)
                {
                    DoubleUpClose();
                }
                else if (UIPostAd.activeSelf)
                {
                    Close();
                }
            }
        }
    }

    /// <summary>
    /// Step 1. Show "connecting to server" while loading ad
    /// </summary>
    public void ShowAd(adType _type)
    {
        // Hides every panel but the connecting one and fills its bar; when the placement is
        // already ready, no wait starts and this method does not call Show itself.
        gameObject.SetActive(true);

        this.adType = _type;

        UIConnecting.SetActive(true);
        UIAd.SetActive(false);
        UIPostAd.SetActive(false);

        UINoAd.SetActive(false);
        UIDoubleUpPostAd.SetActive(false);

        connectingFill.fillAmount = 1f;

        if (!GameState.Instance.rewardedPlacement.IsReady())
        {
            StartCoroutine(WaitForAd());
        }
    }

    public void ShowPostAd(int _rewardedAdValue, int _newAdValue)
    {
        // Step 3. After ad, show earned amount and an offer for another ad for more
        UIConnecting.SetActive(false);

        gameObject.SetActive(true);

        rewardedAdValueText.text = "+" + _rewardedAdValue.ToString();
        // What the last ad paid and what another ad would pay.
        postAdValueText.text = "+" + _newAdValue.ToString();
        infoText.text = "You have received " + _rewardedAdValue + " coins\nfor viewing the video.\n\nWould you watch another\nfor an additional " + _newAdValue + " coins?";

        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_popupShowUp, this.transform.position, pitchVariance.Mild);

        UIPostAd.SetActive(true);
        background.GetComponent<Image>().color = bgcolor;
        dialogue.transform.localScale = scale;
        StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
    }

    public void ShowDoubleUpPostAd(int _rewardedAdValue)
    {
        UIConnecting.SetActive(false);

        gameObject.SetActive(true);

        // Shows twice the passed value: 50 gives "+100".
        rewardedDoubleAdValueText.text = "+" + (_rewardedAdValue*2).ToString();
        infoDoubleText.text = "You doubled the contents and have now received a total of " + (_rewardedAdValue*2) + " coins!";

        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_popupShowUp, this.transform.position, pitchVariance.Mild);

        UIDoubleUpPostAd.SetActive(true);
        background.GetComponent<Image>().color = bgcolor;
        dialogue.transform.localScale = scale;
        StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
    }

    /// <summary>
    /// Hides the popup, then reopens the game-over panel or refreshes the vending screen by current
    /// state; other states get no follow-up.
    /// </summary>
    public void HideAd()
    {
        gameObject.SetActive(false);
        if (GameState.currentGameState == gameState.GameOver)
        {
            GameState.Instance.gameUI.UIGameOver.GetComponent<UIGameOver>().Show();
        }
        else if (GameState.currentGameState == gameState.Vending)
        {
            GameState.Instance.gameUI.UIVending.GetComponent<UIVending>().Refresh();
        }
    }

    /// <summary>
    /// Step 4. If players watch another ad for more
    /// </summary>
    public void WatchAnother()
    {
        // Hands the stored ad type back to GameState as an int to start the next ad.
        GameState.Instance.ShowAd((int)adType);
    }

    /// <summary>
    /// Step 5. If players don't watch another ad
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        if (GameState.currentGameState == gameState.GameOver)
        {
            GameState.Instance.gameUI.UIGameOver.GetComponent<UIGameOver>().Show();
        }
        else if (GameState.currentGameState == gameState.Vending)
        {
            GameState.Instance.gameUI.UIVending.GetComponent<UIVending>().Refresh();
        }
    }

    public void DoubleUpClose()
    {
        gameObject.SetActive(false);
        // Always goes to game over, whatever state the game was in.
        GameState.Instance.gameUI.ChangeState(gameState.GameOver);
    }

    /// <summary>
    /// Checks every 0.1 seconds for up to 12 unscaled seconds, draining the bar from 1 to 0: after
    /// 3 seconds it reads 0.75.
    /// </summary>
    IEnumerator WaitForAd()
    {
        float duration = 12f;
        float startTime = Time.unscaledTime;

        UIConnecting.SetActive(true);
        connectingFill.fillAmount = 1f;

        while ( Time.unscaledTime - startTime < duration )
        {
            yield return new WaitForSeconds(0.1f);

            connectingFill.fillAmount = 1.0f - Mathf.Clamp01((Time.unscaledTime - startTime) / duration);

            // Stops waiting once the ad is ready or already showing, calling Show only when it is
            // ready and not yet playing.
            if (GameState.Instance.rewardedPlacement.IsReady() || GameState.Instance.rewardedPlacement.IsShowing())
            {
                if (GameState.Instance.rewardedPlacement.IsReady() && !GameState.Instance.rewardedPlacement.IsShowing())
                {
                    GameState.Instance.rewardedPlacement.Show();
                }

                yield break;
            }
        }

        // On timeout the popup hides, and a SaveMe ad goes straight to game over and sends the
        // match.
        connectingFill.fillAmount = 0;
        HideAd();

        if (GameState.Instance.currentAdType == adType.SaveMe)
        {
            GameState.Instance.gameUI.ChangeState(gameState.GameOver);
            SkaterGoliath.Instance.SendMatch();
        }
    }

    public void ShowNoAds()
    {
        UIConnecting.SetActive(false);

        gameObject.SetActive(true);

        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_popupShowUp, this.transform.position, pitchVariance.Mild);
        UINoAd.SetActive(true);
        background.GetComponent<Image>().color = bgcolor;
        dialogue.transform.localScale = scale;
        StartCoroutine(GameState.Instance.EaseIn(dialogue, 0.3f));
    }

    public void ButtonNoAdsOk()
    {
        HideAd();
        // For SaveMe this acts only if the board crashed: pinata screen if one was picked up, else
        // game over, sending the match either way. A DoubleUp ad declined on the pinata screen
        // also leads to game over.
        if (GameState.Instance.currentAdType == adType.SaveMe)
        {
            if (GameState.Instance.board.crashed)
            {
                if (GameState.Instance.pickedUpPinata)
                {
                    GameState.Instance.gameUI.ChangeState(gameState.Pinata);
                }
                else
                {
                    GameState.Instance.gameUI.ChangeState(gameState.GameOver);
                }

                SkaterGoliath.Instance.SendMatch();
            }
        }
        else if (GameState.currentGameState == gameState.Pinata && GameState.Instance.currentAdType == adType.DoubleUp)
        {
            GameState.Instance.gameUI.ChangeState(gameState.GameOver);
        }
    }
}
