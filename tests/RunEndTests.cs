/*
 * Tests how a run ends: the save-me offer, the game-over screen, the vending tutorial, the rating
 * prompt and the pinata. Crash enters the Game state, sets the score and pinata flag, crashes the
 * board and runs two frames. The tests then drive the dialogues that follow through their button
 * handlers. Where a value must be saved, they call StartGame so the scene reloads it from the kept
 * prefs file.
 */
using System;
using UnityEngine;
using Xunit;

public class RunEndTests : GameTest
{
    /// <summary>A run with these results ends in a crash.</summary>
    public static void Crash(int score = 0, bool pinata = false)
    {
        GameState.Instance.gameUI.ChangeState(gameState.Game);
        GameState.Instance.board.score = score;
        GameState.Instance.pickedUpPinata = pinata;
        GameState.Instance.board.Crash();
        Frames(2);
    }

    Data.Location location { get { return game.data.GetLocation(game.data.selectedLocationId); } }

    [Fact]
    public void ACrashOffersSaveMeAndItsTimerEndsTheRun()
    {
        // With a highscore of 0, a score of 1250 is a record. The first save-me offers only the
        // video, and after 240 frames its timer ends the run.
        Crash(1250);
        UISaveMe saveMe = Get<UISaveMe>();
        Assert.True(saveMe.gameObject.activeSelf);
        Assert.Equal("New Record!\nContinue to increase it!", saveMe.infoText.text);
        Assert.True(saveMe.saveMeVideo.activeSelf);
        Assert.False(saveMe.saveMeGems.activeSelf);
        Frames(240);
        Assert.False(saveMe.gameObject.activeSelf);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
    }

    [Theory]
    [InlineData(5, gameState.Game)]
    [InlineData(1, gameState.GameOver)]
    public void SaveMeGemsContinuesOnlyWithEnoughGems(int gold, gameState after)
    {
        // With a record of 2000, a score of 1250 leaves 750 to beat. A save-me count of 2 makes a
        // gem continue cost 2.
        location.highscore = 2000;
        game.board.saveMeCount = 2;
        game.goldCount = gold;
        Crash(1250);
        UISaveMe saveMe = Get<UISaveMe>();
        Assert.Equal("Don’t give up now!\n750 to beat your Record", saveMe.infoText.text);
        Assert.Equal("2", saveMe.gemsCountText.text);
        saveMe.SaveMeGems();
        Assert.Equal(after, GameState.currentGameState);
        Assert.False(saveMe.gameObject.activeSelf);
        Assert.Equal(after == gameState.GameOver, game.gameUI.UIPurchase.activeSelf);
        Assert.Equal(after == gameState.Game ? 3 : 2, game.board.saveMeCount);
        StartGame();
        // With 5 gems the run continues, the count becomes 3 and 3 gems remain; with 1 gem the
        // purchase pop-up opens and the gem count stays at 1.
        Assert.Equal(after == gameState.Game ? 3 : 1, (int)game.goldCount);
    }

    [Fact]
    public void GameOverRecordsTheRunOnceAndShowsIt()
    {
        // Turning saveMeOn off skips the save-me offer and goes straight to game over.
        game.saveMeOn = false;
        game.vendingTutorialComplete = true;
        game.board.flipCount = 7;
        game.board.pickups = 3;
        game.board.maxHeight = 2.5f;
        Crash(1250);
        UIGameOver over = Get<UIGameOver>();
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.Equal(1250, location.highscore);
        Assert.Equal(7, location.flips);
        Assert.Equal(2.5f, location.highestVert);
        // The 7 coins are the +4 bonus plus the +3 from the pickups.
        Assert.Equal(7, (int)game.coinsCount);
        Assert.Equal("7", Get<UICurrency>().coinsText.text);
        Assert.Equal("1250", over.bestScoreText.text);
        Assert.Equal("+4", over.coinsBonusText.text);
        Assert.Equal("+3", over.coinsText.text);
        Assert.Equal("2.5m", over.heightText.text);
        Assert.Equal("Spin available!", over.buttonSpinNowText.text);
        Assert.Equal("+ " + game.currentAdValue + " COINS", over.adValueText.text);
        Assert.True(over.newRecord.activeSelf);
        Assert.True(game.gameUI.UIRateUs.activeSelf);
        Assert.False(over.vendingTutorialText.activeSelf);
        Frames(60);
        Assert.False(over.performanceBoostButton.activeSelf);
        Assert.True(over.buttonViewVideo.activeSelf);

        // Entering GameOver again must not pay the run a second time.
        game.gameUI.ChangeState(gameState.GameOver);
        Assert.Equal(7, (int)game.coinsCount);
        // MainMenuButton restores the normal time scale and clears the score.
        Time.timeScale = 0.3f;
        over.MainMenuButton();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, game.board.score);
        StartGame();
        Assert.Equal(1250, location.highscore);
    }

    [Fact]
    public void ANewPlayerSeesTheVendingTutorialAndTheFifthRunWithoutARecordTheRating()
    {
        game.saveMeOn = false;
        Crash(100);
        UIGameOver over = Get<UIGameOver>();
        // On a first run the tutorial is shown, and the deck, currency bar and rating dialogue
        // stay hidden.
        Assert.True(over.vendingTutorial[0].activeSelf);
        Assert.False(game.gameUI.UIDeck.activeSelf || game.gameUI.UICurrency.activeSelf || game.gameUI.UIRateUs.activeSelf);
        Frames(60);
        Assert.True(over.vendingTutorialText.activeInHierarchy);

        // Pressing Vending completes the tutorial. The free spin is then put an hour ahead, so
        // later game-over screens offer paid prizes instead.
        over.ButtonVending();
        game.freeSpinTime = DateTime.UtcNow.AddHours(1);
        // Runs five more 50-point runs without a record; the rating dialogue stays hidden until
        // the fifth of them.
        for (int run = 1; run <= 5; run++)
        {
            Assert.False(game.gameUI.UIRateUs.activeSelf);
            over.MainMenuButton();
            Crash(50);
        }
        Assert.True(game.gameUI.UIRateUs.activeSelf);
        Assert.False(over.vendingTutorial[0].activeSelf || over.vendingTutorialText.activeInHierarchy);
        Assert.Equal("Get prizes!", over.buttonSpinNowText.text);
        // The vending text counts the coins still needed up to 100.
        Assert.Equal((100 - (int)game.coinsCount) + " Coins for Next Vending", over.vendingText.text);
        Frames(60);
        Assert.True(over.performanceBoostButton.activeSelf);
        over.ButtonPerformanceBoost();
        Assert.True(over.UIPerformanceBoost.activeSelf);
        Assert.False(game.gameUI.UIDeck.activeSelf);
        // The acceleration bar fills to the board's acceleration divided by 10.
        Assert.Equal(game.data.GetBoard(game.data.selectedBoardId).acceleration / 10f, over.accelerationUpgradeFill.fillAmount);
    }

    [Fact]
    public void APinataPaysTheAdValueAndClosesToGameOver()
    {
        // The pinata pays the current ad value, here 50 coins, and sets the next pinata about 3
        // minutes ahead.
        game.currentAdValue = 50;
        Crash(0, true);
        Get<UISaveMe>().ButtonClose();
        UIPinata pinata = Get<UIPinata>();
        Assert.Equal(gameState.Pinata, GameState.currentGameState);
        Assert.Equal("You have received 50 coins!", pinata.infoText.text);
        Assert.Equal(50, (int)game.coinsCount);
        Assert.False(game.pickedUpPinata);
        Assert.InRange((game.pinataTime - DateTime.UtcNow).TotalMinutes, 2.9, 3);
        pinata.ButtonClose();
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.False(pinata.gameObject.activeSelf);
    }

    [Fact]
    public void TheNextPinataComesAfterAnHourWithItsPanelAndTheMenuButton()
    {
        game.saveMeOn = false;
        // Two pinatas in a row; after the second, the next one is about 60 minutes away.
        for (int i = 0; i < 2; i++)
        {
            Crash(0, true);
            Assert.True(Get<UIPinata>().GetComponent<UIDialogue>().dialogue.activeInHierarchy);
            Assert.Equal(game.coinsCount.ToString(), Get<UICurrency>().coinsText.text);
            Get<UIPinata>().ButtonClose();
            Get<UIGameOver>().MainMenuButton();
        }
        Assert.InRange((game.pinataTime - DateTime.UtcNow).TotalMinutes, 59.9, 60);
        Frames(100);
        StartGame();
        // The pinata count survives the restart, and the menu shows the pinata button.
        Assert.Equal(2, game.pinataCount);
        Assert.True(Find("pinataButton").activeSelf);
    }
}
