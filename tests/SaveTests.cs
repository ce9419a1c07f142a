/*
 * Checks that game progress survives a restart in three ways. The first test saves by quitting,
 * the second by calling SaveBase directly, and in both StartGame then rebuilds the game from what
 * was stored. The third test checks that a Data object writes nothing to PlayerPrefs until
 * LoadData has run on it.
 */
using System;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void PrizesAndAChosenLocationSurviveARestart()
    {
        game.gameUI.ChangeState(gameState.Vending);
        UIVending vending = Get<UIVending>();
        // DebugButton brings the coins to 1000, so three spins at 100 coins each leave the 700
        // that is checked after the restart.
        vending.DebugButton();
        for (int i = 0; i < 3; i++)
        {
            vending.ButtonSpin(false);
            // Waiting 240 frames lets each spin finish before the next one starts.
            Frames(240);
        }
        game.gameUI.ChangeState(gameState.Map);
        Frames(2);
        // Choosing this location sets selectedLocationId to 1 and loads the LakeBaikal
        // environment, and both are checked after the restart.
        Get<UIMap>().ButtonSelect("flipskater.iap.location02");
        game.gameUI.ChangeState(gameState.Trick);
        Frames(2);
        // The toggle acts on the centred trick, and the restart must keep tricks[0] switched off.
        Get<UITrick>().ActivateTrickToggle();

        Engine.Quit(); // the player leaves: OnApplicationQuit, as the host sends at its end
        StartGame();

        Assert.Equal(700, (int)game.coinsCount);
        Assert.Equal(3, game.spinCount);
        // The spins' prizes unlock this trick and this character, and these unlocks must be
        // stored, not only applied in memory.
        Assert.True(game.data.GetTrick("flipskater.iap.trick03").unlocked);
        Assert.True(game.data.GetCharacter("flipskater.iap.character02").unlocked);
        Assert.Equal(1, game.data.selectedLocationId);
        Assert.Equal("LakeBaikalHolder(Clone)", game.environment.name);
        Assert.False(game.data.tricks[0].activated);
        // The currency label must show the loaded coin count, not just the coinsCount field.
        Assert.Equal("700", Get<UICurrency>().coinsText.text);
    }

    [Fact]
    public void SaveBaseWritesEverySavedValueAndAStartReadsThemBack()
    {
        // The three times use different offsets, so two swapped fields would fail the test.
        // DateTime equality compares ticks, so the stored form must keep full precision.
        DateTime trainingEnd = DateTime.UtcNow.AddMinutes(30), spin = DateTime.UtcNow.AddHours(5), pinata = DateTime.UtcNow.AddMinutes(7);
        Data d = game.data;
        // Each value is set away from its usual default, so any field that is not saved shows up
        // as a mismatch.
        d.selectedBoardId = 24; d.selectedCharacterId = 3; d.selectedLocationId = 4;
        Data.Board board = d.GetBoard(24);
        board.unlocked = true; board.height = 11; board.acceleration = 6; board.upgrades = 2; board.duplicates = 5;
        board.trainingOn = true; board.trainedSkill = 1; board.trainingTime = trainingEnd;
        Data.Character rider = d.GetCharacter(3);
        rider.unlocked = true; rider.technique = 4; rider.coincentration = 2; rider.upgrades = 3;
        rider.trainingOn = true; rider.trainedSkill = 0; rider.trainingTime = trainingEnd;
        d.GetLocation(4).unlocked = true; d.GetLocation(4).highscore = 4321; d.GetLocation(4).flips = 9; d.GetLocation(4).highestVert = 6.5f;
        d.tricks[5].unlocked = true; d.tricks[5].activated = false;
        game.coinsCount = 1234; game.goldCount = 56;
        game.tutorialComplete = game.trickTutorialComplete = game.trickCombineTutorialComplete = game.vendingTutorialComplete = true;
        game.saveMeOn = game.musicOn = game.soundOn = false;
        game.leftHanded = game.ratingShown = game.rated = true;
        game.userConsent = 1; game.noHighscoreGameplayRuns = 2; game.prizesWonCount = 3; game.spinCount = 4;
        game.repeatableCounter = 5; game.ratingDismissedCount = 6; game.pinataCount = 7; game.currentAdValue = 42;
        game.freeSpinTime = spin; game.pinataTime = pinata;
        // The values are written by SaveBase alone, with no quit before the restart.
        game.SaveBase();

        StartGame();

        // game.data is read again so the checks see the restarted game's data, not the object that
        // was filled in above.
        d = game.data;
        Assert.Equal((24, 3, 4), (d.selectedBoardId, d.selectedCharacterId, d.selectedLocationId));
        board = d.GetBoard(24);
        Assert.Equal((true, 11, 6, 2, 5, true, 1, trainingEnd), (board.unlocked, board.height, board.acceleration, board.upgrades, board.duplicates, board.trainingOn, board.trainedSkill, board.trainingTime));
        rider = d.GetCharacter(3);
        Assert.Equal((true, 4, 2, 3, true, 0, trainingEnd), (rider.unlocked, rider.technique, rider.coincentration, rider.upgrades, rider.trainingOn, rider.trainedSkill, rider.trainingTime));
        Assert.Equal((true, 4321, 9, 6.5f), (d.GetLocation(4).unlocked, d.GetLocation(4).highscore, d.GetLocation(4).flips, d.GetLocation(4).highestVert));
        Assert.Equal((true, false), (d.tricks[5].unlocked, d.tricks[5].activated));
        Assert.Equal((1234, 56), ((int)game.coinsCount, (int)game.goldCount));
        Assert.True(game.tutorialComplete && game.trickTutorialComplete && game.trickCombineTutorialComplete && game.vendingTutorialComplete);
        Assert.False(game.saveMeOn || game.musicOn || game.soundOn);
        Assert.True(game.leftHanded && game.ratingShown && game.rated);
        Assert.Equal((1, 2, 3, 4, 5, 6, 7, 42), (game.userConsent, game.noHighscoreGameplayRuns, game.prizesWonCount, game.spinCount,
            game.repeatableCounter, game.ratingDismissedCount, game.pinataCount, game.currentAdValue));
        Assert.Equal((spin, pinata), (game.freeSpinTime, game.pinataTime));
    }

    [Fact]
    public void SaveBeforeLoadDataWritesNothing()
    {
        // This is a new Data object rather than the game's, so its Save runs before any LoadData.
        Data fresh = new Data();
        fresh.characters[1].unlocked = true;
        fresh.Save();
        // Save before LoadData writes no keys at all, not even the first character's id.
        Assert.False(PlayerPrefs.HasKey("ch0id"));

        fresh.LoadData();
        fresh.Save();
        // After LoadData, the same Save stores each unlocked flag as an int under a key for each
        // character.
        Assert.Equal(1, PlayerPrefs.GetInt("ch1unlocked"));
    }
}
