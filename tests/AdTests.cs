/*
 * Runs the rewarded-ad flow end to end, checking coins, panels and game state. Each test ends a
 * run through RunEndTests.Crash and asks for an ad type with game.ShowAd. It then advances frames,
 * which the timings here treat as 1/60 s each. Turning game.rewardedPlacement.Ready off stands for
 * no ad being available, and OnFinished(false) stands for a failed ad.
 */
using Xunit;

public class AdTests : GameTest
{
    /// <summary>
    /// Looked up again on each use, so every read sees the current UIVideoAd.
    /// </summary>
    UIVideoAd videoAd { get { return Get<UIVideoAd>(); } }

    [Fact]
    public void AWatchedAdPaysItsCoinsAndOffersAnother()
    {
        game.saveMeOn = false;
        game.currentAdValue = 30;
        RunEndTests.Crash();
        game.ShowAd((int)adType.Coins);
        Assert.True(videoAd.UIConnecting.activeSelf);
        // Two frames let the ad run and pay: the 30 set above lands in the coins and the post-ad
        // panel shows.
        Frames(2);
        Assert.Equal(30, (int)game.coinsCount);
        Assert.True(videoAd.UIPostAd.activeSelf);
        Assert.Equal("+30", videoAd.rewardedAdValueText.text);
        Assert.Equal("+" + game.currentAdValue, videoAd.postAdValueText.text);
        Assert.Equal("30", Get<UICurrency>().coinsText.text);
        // After the first ad, currentAdValue holds the next offer, as the post-ad text checks. A
        // second ad therefore brings the total to 30 + next.
        int next = game.currentAdValue;
        videoAd.WatchAnother();
        Frames(2);
        Assert.Equal(30 + next, (int)game.coinsCount);
        videoAd.Close();
        Assert.False(videoAd.gameObject.activeSelf);
        // Once closed, the game-over screen shows the next offer in its own wording.
        Assert.Equal("+ " + game.currentAdValue + " COINS", Get<UIGameOver>().adValueText.text);
        // StartGame loads the saved data again, so the total must have been stored.
        StartGame();
        Assert.Equal(30 + next, (int)game.coinsCount);
    }

    [Fact]
    public void ASaveMeAdContinuesTheRunAndTheNextCostsAGem()
    {
        RunEndTests.Crash(500);
        game.ShowAd((int)adType.SaveMe);
        Frames(2);
        Assert.Equal(gameState.Game, GameState.currentGameState);
        Assert.False(game.board.crashed || videoAd.gameObject.activeSelf || game.gameUI.UISaveMe.activeSelf);
        // A second crash in the same continued run offers save-me again, now priced at one gem.
        game.board.Crash();
        Assert.Equal("1", Get<UISaveMe>().gemsCountText.text);
    }

    [Fact]
    public void DoubleUpAfterAPinataPaysItAgainAndClosesToGameOver()
    {
        game.currentAdValue = 40;
        // The second argument ends the run in a pinata. Closing save-me moves on, so the double-up
        // ad pays the pinata's 40 once more: 40 + 40 = 80.
        RunEndTests.Crash(0, true);
        Get<UISaveMe>().ButtonClose();
        game.ShowAd((int)adType.DoubleUp);
        Frames(2);
        Assert.Equal(80, (int)game.coinsCount);
        Assert.True(videoAd.UIDoubleUpPostAd.activeSelf);
        Assert.Equal("+80", videoAd.rewardedDoubleAdValueText.text);
        videoAd.DoubleUpClose();
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.False(game.gameUI.UIPinata.activeSelf);
    }

    [Fact]
    public void ThePerformanceBoostRaisesTheStatsWhileItsTimerRuns()
    {
        game.saveMeOn = false;
        RunEndTests.Crash();
        Data.Board board = game.data.GetBoard(game.data.selectedBoardId);
        Data.Character rider = game.data.GetCharacter(game.data.selectedCharacterId);
        // Baseline stats are taken before the boost, so both the raise and the return to normal
        // can be compared.
        float speed = board.GetMaxSpeed(), multiplier = rider.GetScoreMultiplier();
        Frames(60);
        game.ShowAd((int)adType.PerformanceBoost);
        // The boost is 600 s. About 30 frames after it starts, 600 − 0.5 leaves roughly 599.5 s,
        // shown as 09m 59s.
        Frames(31);
        Assert.InRange(game.performanceBoostTimer, 599.4f, 599.6f);
        Assert.Equal("09m 59s", Get<UIBoostNotification>().boostTimerText.text);
        Assert.False(Get<UIGameOver>().performanceBoostButton.activeSelf);
        Assert.False(videoAd.gameObject.activeSelf);
        Assert.True(board.GetMaxSpeed() > speed && rider.GetScoreMultiplier() > multiplier);
        // A timer almost at zero runs out within the next frame or two, so the stats fall back.
        game.performanceBoostTimer = 0.01f;
        Frames(2);
        Assert.Equal(speed, board.GetMaxSpeed());
        Assert.Equal("Performance boost finished!", Get<UIBoostNotification>().infoText.text);
    }

    [Theory]
    [InlineData(gameState.Character)]
    [InlineData(gameState.Board)]
    public void TrainingSkipAdsFinishTheTraining(gameState screen)
    {
        game.coinsCount = 5000;
        game.gameUI.ChangeState(screen);
        Frames(2);
        int riderId = game.data.selectedCharacterId, boardId = game.data.selectedBoardId;
        // Both skills start at 1, so a finished training or upgrade must read 2.
        game.data.GetCharacter(riderId).technique = game.data.GetBoard(boardId).acceleration = 1;
        // Skill 0 of the rider is technique and skill 1 of the board is acceleration. At level 1
        // finishing goes through an ad, as the board tests show with currentAdType.
        if (screen == gameState.Character) { Get<UICharacter>().StartTraining(0); Get<UICharacter>().FinishTraining(); }
        else { Get<UIBoard>().StartUpgrade(1); Get<UIBoard>().FinishUpgrade(); }
        Frames(2);
        Assert.False(videoAd.gameObject.activeSelf);
        StartGame();
        Data.Character rider = game.data.GetCharacter(riderId);
        Data.Board board = game.data.GetBoard(boardId);
        Assert.Equal(2, screen == gameState.Character ? rider.technique : board.acceleration);
        Assert.False(rider.trainingOn || board.trainingOn);
    }

    [Fact]
    public void WithNoAdIn12SecondsASaveMeRequestEndsTheRunOnce()
    {
        game.rewardedPlacement.Ready = false;
        game.vendingTutorialComplete = true;
        RunEndTests.Crash();
        game.ShowAd((int)adType.SaveMe);
        // 710 frames is about 11.8 s, still under the 12 s wait, so the connecting panel stays and
        // the run is not over.
        Frames(710);
        Assert.True(videoAd.UIConnecting.activeSelf);
        Assert.Equal(gameState.Game, GameState.currentGameState);
        // Sixty more frames pass 12 s. The request then gives up and the run ends as a game over,
        // counted once.
        Frames(60);
        Assert.False(videoAd.gameObject.activeSelf || game.gameUI.UISaveMe.activeSelf);
        Assert.Equal(gameState.GameOver, GameState.currentGameState);
        Assert.Equal(1, game.noHighscoreGameplayRuns);
        Assert.True(Find("buttonPlay").activeSelf && Find("buttonMainMenu").activeSelf);
    }

    [Fact]
    public void AnAdReadyWhileConnectingIsShownAndPaid()
    {
        game.saveMeOn = false;
        game.rewardedPlacement.Ready = false;
        RunEndTests.Crash();
        game.ShowAd((int)adType.Coins);
        Frames(30);
        // The ad becomes ready partway through connecting; ten more frames are enough for it to
        // show and pay previousAdValue.
        game.rewardedPlacement.Ready = true;
        Frames(10);
        Assert.True(videoAd.UIPostAd.activeSelf);
        Assert.Equal(game.previousAdValue, (int)game.coinsCount);
    }

    [Theory]
    [InlineData(adType.SaveMe, false, gameState.GameOver)]
    [InlineData(adType.SaveMe, true, gameState.Pinata)]
    [InlineData(adType.DoubleUp, true, gameState.GameOver)]
    public void AFailedAdShowsNoAdsAndItsOkMovesOn(adType type, bool pinata, gameState after)
    {
        game.rewardedPlacement.Ready = false;
        game.vendingTutorialComplete = true;
        RunEndTests.Crash(0, pinata);
        if (type == adType.DoubleUp) Get<UISaveMe>().ButtonClose();
        game.ShowAd((int)type);
        // Reporting a failed ad brings up the no-ads panel instead of a reward.
        game.rewardedPlacement.OnFinished(false);
        Assert.True(videoAd.UINoAd.activeSelf);
        videoAd.ButtonNoAdsOk();
        // 240 frames give about 4 s for the screens to move on after the OK.
        Frames(240);
        Assert.False(videoAd.gameObject.activeSelf || game.gameUI.UISaveMe.activeSelf);
        Assert.Equal(after, GameState.currentGameState);
        // The run ends once: one pinata paid, or one game over counted.
        Assert.Equal((pinata ? 1 : 0, after == gameState.GameOver ? 1 : 0), (game.pinataCount, game.noHighscoreGameplayRuns));
    }
}
