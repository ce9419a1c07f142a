/*
 * Fills the end-of-run screen from GameState's board, location data and coin counts, then animates
 * it in. Show writes the run stats and decides which action buttons appear. It then either starts
 * ShowCoroutine or, when a pinata was picked up, opens the pinata screen instead. ShowCoroutine
 * waits out any interstitial, eases in the info panel and the buttons Show left active, and
 * finally saves. The remaining handlers reset the board, mark the vending tutorial done, or swap
 * between the deck and the performance boost dialogue.
 */
using System;
using Tapjoy;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIGameOver : MonoBehaviour
{
    public TextMeshProUGUI levelNameText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI jumpsText;
    public TextMeshProUGUI heightText;
    public TextMeshProUGUI flipsText;
    public TextMeshProUGUI streakText;
    public TextMeshProUGUI coinsBonusText;
    public TextMeshProUGUI coinsText;

    public TextMeshProUGUI vendingText;
    public TextMeshProUGUI trainingText;
    public TextMeshProUGUI adValueText;

    public GameObject buttonSpinNow;
    public TextMeshProUGUI buttonSpinNowText;
    public GameObject buttonTrainNow;

    public GameObject buttonViewVideo;
    public GameObject infoHolder;    
    /// <summary>
    /// ShowCoroutine eases these in, in array order, but only those that were active when it
    /// started.
    /// </summary>
    public GameObject[] buttons;

    public GameObject newRecord;

    public GameObject performanceBoostButton;
    public GameObject UIPerformanceBoost;

    public Image heightUpgradeFill;
    public Image heightUpgradeSlot;
    public Image accelerationUpgradeFill;
    public Image accelerationUpgradeSlot;
    public Image techniqueTrainFill;
    public Image techniqueUpgradeSlot;
    public Image coincentrationTrainFill;
    public Image coincentrationUpgradeSlot;

    public Color goldColor;
    public Color greyColor;

    /// <summary>
    /// Shown and hidden together by TutorialEnabled.
    /// </summary>
    public GameObject[] vendingTutorial;
    public GameObject vendingTutorialText;
       
    // Start is called before the first frame update
    void Start()
    {

    }

    public void Show()
    {
        // The deck is shown and the boost dialogue and tutorial hidden first, so nothing left open
        // from a previous visit carries over.
        GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Show();
        UIPerformanceBoost.SetActive(false);

        TutorialEnabled(false);

        var location = GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId);

        levelNameText.text = location.name;
        scoreText.text = GameState.Instance.board.score.ToString();
        bestScoreText.text = GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).highscore.ToString();
        newRecord.SetActive(GameState.Instance.board.newBestScore);

        // The boost button is offered only when the run set no new record and the boost timer has
        // run out (zero or below). Refresh applies the same rule.
        performanceBoostButton.SetActive(false);
        if(!newRecord.activeSelf && GameState.Instance.performanceBoostTimer <= 0)
        {
            performanceBoostButton.SetActive(true);
        }

        jumpsText.text = GameState.Instance.board.jumpCount.ToString();
        heightText.text = GameState.Instance.board.maxHeight.ToString("F1") + "m";
        flipsText.text = GameState.Instance.board.flipCount.ToString();
        streakText.text = GameState.Instance.board.longestStreak.ToString();
        // One bonus coin for every full 300 points, rounded down. For example, a score of 1250
        // shows "+4".
        coinsBonusText.text = "+" + Mathf.FloorToInt(GameState.Instance.board.score / 300f).ToString();
        coinsText.text = "+" + GameState.Instance.board.pickups.ToString();

        int vendingCounter = 0;
        // Coins left after paying for a spin; a negative value is the shortfall. For example, 80
        // coins against a cost of 100 gives -20, which shows as "20 Coins for Next Vending".
        int costToNextVending = GameState.Instance.coinsCount - GameState.Instance.GetSpinCost();
        TimeSpan timeToNextFreeSpin = GameState.Instance.freeSpinTime - DateTime.UtcNow;
        // A spin counts as available when it is affordable or the free-spin time has passed. The
        // spin button is shown in both branches, and only its label differs.
        if (costToNextVending >= 0 || timeToNextFreeSpin.TotalSeconds <= 0)
        {
            vendingText.color = goldColor;
            vendingText.text = "";
            buttonSpinNow.SetActive(true);
            buttonSpinNowText.text = "Spin available!";

            vendingCounter++;
        }
        else
        {
            vendingText.color = Color.white;
            vendingText.text = Mathf.Abs(costToNextVending) + " Coins for Next Vending";
            buttonSpinNow.SetActive(true);
            buttonSpinNowText.text = "Get prizes!";        
        }

        int nextCost = -10;
        bool canUpgradeHeight = nextCost >= 0;
        if (canUpgradeHeight)
        {
            trainingText.enabled = true;
            buttonTrainNow.SetActive(false);

            vendingCounter++;
        }
        else
        {
            trainingText.enabled = false;
            buttonTrainNow.SetActive(false);
        }


        // The video offer is hidden only when both the spin check and the training check counted.
        // Otherwise it shows the current ad value.
        if (vendingCounter < 2)
        {
            buttonViewVideo.SetActive(true);
            adValueText.text = "+ " + GameState.Instance.currentAdValue.ToString() + " COINS";
        }
        else
        {
            buttonViewVideo.SetActive(false);
        }


        // Picking up a pinata replaces the whole animated summary, the tutorial and the rating
        // flow with the pinata screen.
        if (GameState.Instance.pickedUpPinata == false)
        {
            StartCoroutine(ShowCoroutine());

            //if new player then tutorial
            if(GameState.Instance.vendingTutorialComplete == false)
            {
                // The tutorial hides the currency bar and the deck. Its text starts hidden here
                // and is eased in by ShowCoroutine once the buttons have started animating.
                GameState.Instance.gameUI.UICurrency.SetActive(false);

                //hide buttons for now
                GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Hide();

                vendingTutorialText.SetActive(false);
                TutorialEnabled(true);
            }
            else
            {
                //if new highscore show good review 
                if (GameState.Instance.board.newBestScore == true)
                {
                    GameState.Instance.gameUI.ShowRateUsDialogue();
                }
                else
                {
                    // Counts runs without a new best. The prompt fires only when the count equals
                    // exactly five, and this method never resets it.
                    GameState.Instance.noHighscoreGameplayRuns++;

                    if(GameState.Instance.noHighscoreGameplayRuns == 5)
                    {
                        GameState.Instance.gameUI.ShowRateUsDialogue();
                    }
                }
            }
        }
        else
        {
            GameState.Instance.gameUI.UIPinata.SetActive(true);
        }        
    }

    public void Refresh()
    {
        performanceBoostButton.SetActive(false);
        if (!newRecord.activeSelf && GameState.Instance.performanceBoostTimer <= 0)
        {
            performanceBoostButton.SetActive(true);
        }
    }

    IEnumerator ShowCoroutine()
    {
        // Each yield waits one frame, so the animation only starts once the interstitial ad is no
        // longer showing.
        while (GameState.Instance.interstitialsPlacement.IsShowing())
        {
            yield return 0;
        }

        // The panel is hidden and its scale reset so EaseIn starts from a known state. Each
        // button's visibility is recorded before the button is deactivated, because that
        // visibility is all that marks which buttons Show chose.
        infoHolder.SetActive(false);
        infoHolder.transform.localScale = Vector3.one;

        bool[] buttonEnabled = new bool[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttonEnabled[i] = buttons[i].activeSelf;
            buttons[i].transform.localScale = Vector3.one;
            buttons[i].SetActive(false);
        }

        // Waits for the panel's 0.2 s ease to finish before any button appears.
        yield return StartCoroutine(GameState.Instance.EaseIn(infoHolder, 0.2f));

        // Each enabled button waits 0.05 s and then starts its 0.15 s ease without waiting for it,
        // so the eases overlap. Unscaled time keeps these delays running whatever Time.timeScale
        // is.
        float duration = 0.05f;
        for(int i=0; i<buttons.Length; i++)
        {
            if (buttonEnabled[i] == true)
            {
                float startTime = Time.unscaledTime;
                while (Time.unscaledTime - startTime <= duration)
                {
                    yield return 0;
                }

                StartCoroutine(GameState.Instance.EaseIn(buttons[i], 0.15f));
            }
        }

        if (GameState.Instance.vendingTutorialComplete == false)
        {
            StartCoroutine(GameState.Instance.EaseIn(vendingTutorialText, 0.15f, 0.2f));
        }

        // Final wait of buttons.Length × 0.15 s before saving. For example, four buttons wait 0.6
        // s.
        float delayStartTime = Time.unscaledTime;
        while (Time.unscaledTime - delayStartTime <= buttons.Length * 0.15f)
        {
            yield return 0;
        }

        GameState.Instance.SaveBase();

        yield return 0;
    }

    void TutorialEnabled(bool _enabled)
    {
        for(int i=0; i<vendingTutorial.Length; i++)
        {
            vendingTutorial[i].SetActive(_enabled);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The Android back key closes the boost dialogue first (which also restores the deck),
        // then the help dialogue, and only otherwise returns to the main menu.
        if((Application.platform == RuntimePlatform.Android) && Input.GetKeyDown(KeyCode.Escape))
        {
            if (UIPerformanceBoost.activeSelf == true)
            {
                UIPerformanceBoost.GetComponent<UIDialogue>().Close();
                ButtonPerformanceBoostClose();
            }
            else if (GameState.Instance.gameUI.UIHelpPoints.activeSelf == true)
            {

                GameState.Instance.gameUI.UIHelpPoints.GetComponent<UIDialogue>().Close();
            }
            else
            {
                GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
            }
        }
    }

    public void MainMenuButton()
    {
        // Restores normal time speed before clearing the board, pickups and pinata.
        Time.timeScale = 1f;

        GameState.Instance.board.Reset();
        GameState.Instance.ClearPickups();

        GameState.Instance.board.ClearPinata();
    }

    public void ButtonHelpPoints()
    {
        GameState.Instance.gameUI.ShowHelpPointsDialogue();
    }

    public void ButtonPerformanceBoost()
    {
        var boardData = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId);
        var characterData = GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId);

        // Each fill is the stat as a fraction of 10, and its slot marker moves 43 units per level.
        // For example, a height of 4 gives a fill of 0.4 and an x position of 172.
        heightUpgradeFill.fillAmount = boardData.height / 10f;
        heightUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * boardData.height, 0);
        accelerationUpgradeFill.fillAmount = boardData.acceleration / 10f;
        accelerationUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * boardData.acceleration, 0);

        techniqueTrainFill.fillAmount = characterData.technique / 10f;
        techniqueUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * characterData.technique, 0);
        coincentrationTrainFill.fillAmount = characterData.coincentration / 10f;
        coincentrationUpgradeSlot.GetComponent<RectTransform>().anchoredPosition = new Vector2(43f * characterData.coincentration, 0);

        UIPerformanceBoost.GetComponent<UIDialogue>().Show();
        GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Hide();
    }

    /// <summary>
    /// Only restores the deck; closing the dialogue itself is done by its own UIDialogue, as Update
    /// does before calling this.
    /// </summary>
    public void ButtonPerformanceBoostClose()
    {
        GameState.Instance.gameUI.UIDeck.GetComponent<UIDeck>().Show();
    }

    public void ButtonPlay()
    {
        GameState.Instance.board.Reset();
    }

    /// <summary>
    /// Once set, later calls to Show skip the tutorial and go to the rating prompts.
    /// </summary>
    public void ButtonVending()
    {
        GameState.Instance.vendingTutorialComplete = true;
    }
}
