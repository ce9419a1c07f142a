/*
 * Runs the vending-machine prize screen. Show and Refresh set up buttons and labels, Update keeps
 * the free-spin countdown live and handles Android back, and spin buttons lead through ButtonSpin
 * or SpinGold into Spin and SpinCoroutine. The coroutine charges the player and picks a prize,
 * from a fixed order for the first three paid spins and from weighted, streak-adjusted odds after
 * that. It then writes the unlock into GameState data, scrolls the reel texture, shows
 * UIPrizeDialogue and saves. The spinning flag keeps the per-frame timer from undoing the spin's
 * button and text state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class UIVending : MonoBehaviour
{
    public GameObject buttonDebug;
    public GameObject UISpinWithCash;
    public GameObject UIPrize;

    public GameObject buttonSpin;
    public GameObject buttonFreeSpin;
    public TextMeshProUGUI freeSpinInfoText;

    public TextMeshProUGUI unlockedValueText;
    public TextMeshProUGUI unlockedValue2Text;
    public TextMeshProUGUI spinPriceText;
    public TextMeshProUGUI adValueText;

    public GameObject vendingMachine;
    public Animator anim;
    public Material prizeSpinMaterial;

    /// <summary>
    /// Screen that ButtonBack returns to; Show skips Store and Vending here, so a trip to the store
    /// and back still returns to where the player came from.
    /// </summary>
    public gameState previousGameState;

    public GameObject buttonBack;
    public GameObject buttonAd;
    /// <summary>
    /// True while SpinCoroutine runs; UpdateFreeSpinTimer returns early meanwhile, so the per-frame
    /// update neither re-shows spin buttons nor replaces the "Spinning.." text.
    /// </summary>
    bool spinning = false;

    public AudioSource vendingSfxLoop;
    
    /// <summary>
    /// Adds an event one second into the first clip whose name contains "EnterScene", so
    /// EnterSceneFinished is called on the animated object when the entry animation reaches that
    /// point; with no matching clip the hum only starts after a spin.
    /// </summary>
    void Start()
    {
        AnimationEvent animEvent = new AnimationEvent();
        animEvent.functionName = "EnterSceneFinished";
        animEvent.objectReferenceParameter = vendingMachine.gameObject;
        animEvent.time = 1f;

        anim = vendingMachine.transform.GetComponentInChildren<Animator>();
        for(int i=0; i<anim.runtimeAnimatorController.animationClips.Length; i++)
        {
            if (anim.runtimeAnimatorController.animationClips[i].name.Contains("EnterScene"))
            {
                anim.runtimeAnimatorController.animationClips[i].AddEvent(animEvent);
                break;
            }
        }

        buttonDebug.SetActive(Debug.isDebugBuild);
    }

    public void EnterSceneFinished()
    {
        if (GameState.Instance.soundOn)
        {
            vendingSfxLoop.Play();
        }
    }

    void OnDisable()
    {
        // Puts the reel material that SpinCoroutine scrolls back to zero, so the machine does not
        // reappear showing the last prize.
        prizeSpinMaterial.mainTextureOffset = Vector2.zero;
    }

    public void Show()
    {
        GameState.Instance.LoadBaseCloud();

        buttonDebug.SetActive(Debug.isDebugBuild);
        if (GameState.previousGameState != gameState.Store && GameState.previousGameState != gameState.Vending)
            previousGameState = GameState.previousGameState;
        Refresh();

        // Stops any hum from a previous visit and plays the fall sound; the hum resumes from
        // EnterSceneFinished.
        vendingSfxLoop.Stop();
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_fall, this.transform.position, pitchVariance.Mild);        
    }

    /// <summary>
    /// Returns to the idle layout: dialogues hidden, back and ad buttons shown, price and ad labels
    /// rebuilt, then timer and unlock counters updated.
    /// </summary>
    public void Refresh()
    {
        UISpinWithCash.SetActive(false);
        UIPrize.SetActive(false);

        buttonBack.SetActive(true);
        buttonAd.SetActive(true);

        spinPriceText.text = GameState.Instance.GetSpinCost().ToString();
        adValueText.text = "+ " + GameState.Instance.currentAdValue.ToString() + " COINS";

        UpdateFreeSpinTimer();

        UpdateUnlockedInfoText();
    }

    /// <summary>
    /// Chooses between the paid and free spin buttons from the time left until
    /// GameState.freeSpinTime; Update calls it each frame.
    /// </summary>
    public void UpdateFreeSpinTimer()
    {
        if (spinning) return;

        System.TimeSpan freeSpinTimeRemaining = GameState.Instance.freeSpinTime - System.DateTime.UtcNow;
        if (freeSpinTimeRemaining.TotalSeconds > 0)
        {
            string freeSpinTimeRemainingStr = string.Empty;

            // Under an hour shows minutes and padded seconds, otherwise hours and padded minutes:
            // 5 min 7 s gives "5m 07s", 3 h 20 min gives "3h 20m".
            if (freeSpinTimeRemaining.Hours < 1)
            {
                freeSpinTimeRemainingStr = string.Format("{0}m {1:D2}s", freeSpinTimeRemaining.Minutes, freeSpinTimeRemaining.Seconds);
            }
            else
            {
                freeSpinTimeRemainingStr = string.Format("{0}h {1:D2}m", freeSpinTimeRemaining.Hours, freeSpinTimeRemaining.Minutes);
            }

            buttonSpin.SetActive(true);
            freeSpinInfoText.text = "Next free daily prize in <color=#FFCB00>" + freeSpinTimeRemainingStr;
            buttonFreeSpin.SetActive(false);
        }
        else
        {
            // The wait is over, so the free spin replaces the paid one.
            buttonSpin.SetActive(false);
            freeSpinInfoText.text = "Spend your Free Prize to get more!";
            buttonFreeSpin.SetActive(true);
        }
    }

    void Update()
    {
        // Back closes the topmost layer: the prize dialogue first, then the gold spin dialogue,
        // and only with neither open does it go to the main menu.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (UIPrize.activeSelf)
                {
                    UIPrize.GetComponent<UIPrizeDialogue>().Close();
                }
                else if (UISpinWithCash.activeSelf)
                {
                    UISpinWithCash.GetComponent<UIDialogue>().Close();
                }
                else
                {
                    GameState.Instance.gameUI.ChangeState(gameState.MainMenu);
                }
            }
        }
        UpdateFreeSpinTimer();
    }

    /// <summary>
    /// Free or affordable spins start at once; a player short on coins but holding at least one
    /// gold gets the UISpinWithCash dialogue, anyone else the not-enough-coins dialogue.
    /// </summary>
    public void ButtonSpin(bool _free)
    {
        if ( _free || GameState.Instance.coinsCount >= GameState.Instance.GetSpinCost() )
        {
            Spin(_free, false);
        }
        else if( GameState.Instance.goldCount >= 1 )
        {
            UISpinWithCash.GetComponent<UIDialogue>().Show();
        }
        else
        {
            GameState.Instance.gameUI.ShowNotEnoughCoinsDialogue();
        }
    }

    public void SpinGold()
    {
        Spin(false, true);
    }

    public void Spin(bool _free, bool _gold)
    {
        // Hides back, ad and currency so the player cannot leave or start an ad mid-spin;
        // SpinCoroutine shows them again at its end.
        buttonBack.SetActive(false);
        buttonAd.SetActive(false);
        GameState.Instance.gameUI.UICurrency.SetActive(false);

        StartCoroutine(SpinCoroutine(_free, _gold));
    }

    IEnumerator SpinCoroutine(bool _free, bool _gold)
    {
        spinning = true;

        buttonSpin.SetActive(false);
        buttonFreeSpin.SetActive(false);
        freeSpinInfoText.text = "Spinning..";

        if (!_free)
        {
            // Gold spins cost one gold, coin spins cost GetSpinCost, and each purchase goes to
            // SendVirtualCurrencyPurchase.
            if (_gold)
            {
                GameState.Instance.goldCount -= 1;
                SkaterGoliath.Instance.SendVirtualCurrencyPurchase(1, 1f, "vending_gems", "vending");
            }
            else
            {
                GameState.Instance.coinsCount -= GameState.Instance.GetSpinCost();
                SkaterGoliath.Instance.SendVirtualCurrencyPurchase(0, GameState.Instance.GetSpinCost(), "vending_coins", "vending");
            }
        }

        if (!_free)
        {
            GameState.Instance.spinCount += 1;
        }
        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();

        prizeType prizeType = prizeType.Skateboard;
        string prizeId = null;
        bool isNew = false;

        // first 3 repeatable spins award specific prizes so people can unlock everything in 3 spins
        if (!_free && GameState.Instance.prizesWonCount < 3)
        {
            // Reads the digit of prizesOrder at index prizesWonCount as the prize kind: if
            // prizesOrder prints as "231", paid spins give character, location, then trick. It
            // needs at least three characters; a digit other than 1 to 3 leaves prizeId null for
            // the random draw below.
            int type = int.Parse(GameState.Instance.prizesOrder.ToString().Substring(GameState.Instance.prizesWonCount, 1));
            if (type == 1)
            {
                prizeType = prizeType.Trick;
                prizeId = "flipskater.iap.trick03";

                if (prizeId != null)
                {
                    GameState.Instance.data.GetTrick(prizeId).unlocked = true;
                    GameState.Instance.data.GetTrick(prizeId).activated = true;
                    // Any unlock from the fixed order resets the run of repeated board prizes.
                    GameState.Instance.repeatableCounter = 0;
                }

                isNew = true;
            }
            else if (type == 2)
            {
                prizeType = prizeType.Character;
                // The fixed character comes first; if already owned, a random locked one replaces
                // it, and a null id skips the unlock so the random draw below runs.
                if( GameState.Instance.data.GetCharacter("flipskater.iap.character02").unlocked )
                {
                    prizeId = GameState.Instance.data.GetRandomLockedCharacter();
                }
                else
                {
                    prizeId = "flipskater.iap.character02";
                }

                if (prizeId != null)
                {
                    GameState.Instance.data.GetCharacter(prizeId).unlocked = true;
                    GameState.Instance.repeatableCounter = 0;
                }

                isNew = true;
            }
            else if (type == 3)
            {
                prizeType = prizeType.Location;
                if (GameState.Instance.data.GetLocation("flipskater.iap.location02").unlocked)
                {
                    prizeId = GameState.Instance.data.GetRandomLockedLocation();
                }
                else
                {
                    prizeId = "flipskater.iap.location02";
                }

                if (prizeId != null)
                {
                    GameState.Instance.data.GetLocation(prizeId).unlocked = true;
                    GameState.Instance.repeatableCounter = 0;
                }

                isNew = true;
            }
        }

        // not one of the first 3 repeatable spins, calculate random chance
        if( prizeId == null )
        {
            const float coinChance = 0.5f;

            // Sums the weights of kinds still available: 0.5 for boards always, plus 0.1
            // characters, 0.2 tricks and 0.2 locations while any of that kind is locked; only
            // tricks left gives 0.7.
            float totalPercentage = (coinChance) + (GameState.Instance.data.GetLockedCharacterCount() > 0 ? 0.1f : 0) + (GameState.Instance.data.GetLockedTrickCount() > 0 ? 0.2f : 0) + (GameState.Instance.data.GetLockedLocationCount() > 0 ? 0.2f : 0);

            // re-weight chances if all prizes are not available
            float coinChanceWeighted = coinChance / totalPercentage;
            // Cumulative band edges on 0 to 1, a kind with nothing locked adding zero width: all
            // locked gives 0.5, 0.6, 0.8, 1.0; only tricks locked gives 0.714, 0.714, 1.0, 1.0.
            float characterChanceWeighted = coinChanceWeighted + (GameState.Instance.data.GetLockedCharacterCount() > 0 ? (0.1f / totalPercentage) : 0);
            float trickChanceWeighted = characterChanceWeighted + (GameState.Instance.data.GetLockedTrickCount() > 0 ? (0.2f / totalPercentage) : 0);
            float locationChanceWeighted = trickChanceWeighted + (GameState.Instance.data.GetLockedLocationCount() > 0 ? (0.2f / totalPercentage) : 0);


            float rand = UnityEngine.Random.value;
            Debug.Log("rand: " + rand + " totalPercentage:" + totalPercentage);

            // after 5 repeated skateboard prizes, start increasing chance for other non repeatable prizes
            if ( GameState.Instance.repeatableCounter == 0 )
            {
                // A counter of zero, left by any non-board prize, puts rand on the board edge, so
                // the next random spin after such a prize always gives a skateboard.
                rand = coinChanceWeighted;
            }
            else if (GameState.Instance.repeatableCounter >= 5)
            {
                // From the fifth board in a row, rand is set onto a locked kind's band edge:
                // character if any is locked, then coin flips may switch it to trick and then
                // location, the later assignment winning. Counts one to four keep the plain draw.
                if (GameState.Instance.data.GetLockedCharacterCount() > 0)
                {
                    rand = characterChanceWeighted;
                }

                if (GameState.Instance.data.GetLockedTrickCount() > 0 && UnityEngine.Random.value > 0.5f)
                {
                    rand = trickChanceWeighted;
                }

                if (GameState.Instance.data.GetLockedLocationCount() > 0 && UnityEngine.Random.value > 0.5f)
                {
                    rand = locationChanceWeighted;
                }

            }

            // Free spins always pay coins and leave the counter alone, whatever the draw gave.
            if (_free)
            {
                prizeType = prizeType.Coins;
                prizeId = "coins";
                isNew = false;
            }
            else if (rand <= coinChanceWeighted)
            {
                // The coinChance band awards a random skateboard; an owned board adds a duplicate
                // instead.
                prizeType = prizeType.Skateboard;
                prizeId = GameState.Instance.data.GetRandomBoard();
                Data.Board board = GameState.Instance.data.GetBoard(prizeId);
                if (board.unlocked)
                {
                    board.duplicates++;
                    isNew = false;
                }
                else
                {
                    board.unlocked = true;
                    isNew = true;
                }

                GameState.Instance.repeatableCounter++;
            }
            else if (rand > coinChanceWeighted && rand <= characterChanceWeighted)
            {
                prizeType = prizeType.Character;
                prizeId = GameState.Instance.data.GetRandomLockedCharacter();
                GameState.Instance.data.GetCharacter(prizeId).unlocked = true;
                isNew = true;

                GameState.Instance.repeatableCounter = 0;
            }
            else if (rand > characterChanceWeighted && rand <= trickChanceWeighted)
            {
                prizeType = prizeType.Trick;
                prizeId = GameState.Instance.data.GetRandomLockedTrick();
                GameState.Instance.data.GetTrick(prizeId).unlocked = true;
                GameState.Instance.data.GetTrick(prizeId).activated = true;
                isNew = true;

                GameState.Instance.repeatableCounter = 0;
            }
            else if (rand > trickChanceWeighted && rand <= locationChanceWeighted)
            {
                prizeType = prizeType.Location;
                prizeId = GameState.Instance.data.GetRandomLockedLocation();
                GameState.Instance.data.GetLocation(prizeId).unlocked = true;
                isNew = true;

                GameState.Instance.repeatableCounter = 0;
            }
        }

        // Triggers the prize animation and swaps the hum for the spin sound.
        anim.SetTrigger("prize");

        vendingSfxLoop.Stop();
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_spin, this.transform.position, 1f, 1f);

        float duration = 1.5f;
        float startTime = Time.unscaledTime;

        float yPos = 0;
        float targetPos = 0;
        if (prizeType == prizeType.Coins) 
        {
            targetPos = 0.8f;
        }
        if (prizeType == prizeType.Character)
        {
            targetPos = 0.6f;
        }
        if (prizeType == prizeType.Location)
        {
            targetPos = 0.4f;
        }
        if (prizeType == prizeType.Trick)
        {
            targetPos = 0.2f;
        }

        // Scrolls the reel for 1.5 unscaled seconds, so it runs even with Time.timeScale at 0. t
        // falls from 1 to 0, and t cubed eases the offset from -3 to the target: at 0.75 s, t
        // cubed is 0.125 and a coin target of 0.8 sits at 0.325.
        while (Time.unscaledTime - startTime <= duration)
        {
            float t = 1 - ((Time.unscaledTime - startTime) / duration);
            yPos = Mathf.Lerp(targetPos, -3f, t * t * t);
            prizeSpinMaterial.mainTextureOffset = new Vector2(0, yPos);
            yield return null;
        }

        // Snaps to the exact target, since the last frame can stop just short of it.
        prizeSpinMaterial.mainTextureOffset = new Vector2(0, targetPos);

        duration = 2f;
        startTime = Time.unscaledTime;
        while (Time.unscaledTime - startTime <= duration)
        {
            yield return null;
        }

        Debug.Log("prizeType:" + prizeType + " prizeId:" + prizeId);
        UpdateUnlockedInfoText();

        if (_free)
        {
            // A free spin starts a new 24-hour wait, stored through WriteTimestamp under
            // "freeSpin".
            GameState.Instance.freeSpinTime = System.DateTime.UtcNow.AddHours(24);
            GameState.Instance.WriteTimestamp("freeSpin", GameState.Instance.freeSpinTime);
        }
        else
        {
            // Paid spins advance the index into prizesOrder.
            GameState.Instance.prizesWonCount += 1;
        }

        // Refresh must precede the prize dialogue because it deactivates UIPrize; with spinning
        // still true, the spin buttons stay hidden until a later frame.
        Refresh();
        UIPrize.GetComponent<UIPrizeDialogue>().Show(prizeType, prizeId, isNew, _free);

        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_vendingMachine_prize, this.transform.position, 1f, 1f);
        if (GameState.Instance.soundOn)
        {
            vendingSfxLoop.Play();
        }

        GameState.Instance.SaveBase();

        spinning = false;

        buttonBack.SetActive(true);
        buttonAd.SetActive(true);
        GameState.Instance.gameUI.UICurrency.SetActive(true);

        yield return null;
    }

    public void ButtonBack()
    {
        GameState.Instance.gameUI.ChangeState(previousGameState);
    }

    public void DebugButton()
    {
        GameState.Instance.coinsCount += 1000;
        GameState.Instance.gameUI.UICurrency.GetComponent<UICurrency>().Refresh();
    }

    /// <summary>
    /// Debug helper that calls ResetAll on the game data and saves the result.
    /// </summary>
    public void DebugButton2()
    {
        GameState.Instance.data.ResetAll();
        GameState.Instance.data.Save();
    }

    public void UpdateUnlockedInfoText()
    {
        // Unlocked over total for characters and locations here, tricks and boards below; 4
        // characters with 1 locked shows "3/4".
        unlockedValueText.text = (GameState.Instance.data.characters.Count - GameState.Instance.data.GetLockedCharacterCount()) + "/" + GameState.Instance.data.characters.Count + "\n" + (GameState.Instance.data.locations.Count - GameState.Instance.data.GetLockedLocationCount()) + "/" + GameState.Instance.data.locations.Count;
        unlockedValue2Text.text = (GameState.Instance.data.tricks.Count - GameState.Instance.data.GetLockedTrickCount()) + "/" + GameState.Instance.data.tricks.Count + "\n" + (GameState.Instance.data.boards.Count - GameState.Instance.data.GetLockedBoardCount()) + "/" + GameState.Instance.data.boards.Count;
    }
}
