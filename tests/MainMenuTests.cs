/*
 * Tests the main menu, and also holds the Output helper that other test classes import statically
 * to capture console text. ReturnToMenu leaves the menu for Settings, enters it again and runs a
 * frame; the tests use it to trigger what the menu does on return, such as updating the news
 * badge, showing the pinata button and opening the rating dialogue.
 */
using System;
using System.IO;
using UnityEngine;
using TMPro;
using Xunit;

public class MainMenuTests : GameTest
{
    // What the game writes to the console (logs, opened pages) meanwhile.
    public static string Output(Action action)
    {
        // The previous writer is restored in finally, so an action that throws does not leave the
        // console redirected for later tests.
        TextWriter console = Console.Out;
        var captured = new StringWriter();
        Console.SetOut(captured);
        try { action(); } finally { Console.SetOut(console); }
        return captured.ToString();
    }

    static string Text(string name) { return Find(name).GetComponent<TextMeshProUGUI>().text; }

    UIMainMenu menu { get { return Get<UIMainMenu>(); } }

    void ReturnToMenu()
    {
        game.gameUI.ChangeState(gameState.Settings);
        game.gameUI.ChangeState(gameState.MainMenu);
        Frames(1);
    }

    [Fact]
    public void ButtonPlayPlaysTheStartSoundAndResetsTheBoard()
    {
        GameObject rider = game.board.rider;
        game.board.score = 500;
        menu.ButtonPlay();
        Frames(1);
        Assert.Equal(0, game.board.score);
        // A destroyed Unity object compares as false, so the old rider must be gone while a new
        // one exists.
        Assert.False(rider);
        Assert.True(game.board.rider);
        Assert.Same(SoundManager.Instance.sfx_startPlay, SoundManager.Instance.sfxSource.clip);
    }

    [Fact]
    public void TheStartSignsInShowsUrgentNewsAndTheReturnShowsBadgeAndPinata()
    {
        // Without a prefs file, the start behaves like a first launch.
        File.Delete(prefsPath);
        string start = Output(StartGame);
        // The (.|\n)* part lets other lines come between the two log entries.
        Assert.Matches("Google Api avaliable(.|\n)*Signed in as", start);
        Assert.Contains("Newsfeed [urgent]: A new version", start);
        Assert.Equal("2", Text("newsCountText"));

        Assert.Contains("Welcome, skater!", Output(menu.ButtonNewsfeed));
        Assert.False(menu.pinataButton.activeSelf);
        game.pinataCount = 1;
        ReturnToMenu();
        Assert.False(menu.newsCountHolder.activeSelf);
        Assert.True(menu.pinataButton.activeSelf);
    }

    [Theory]
    [InlineData(90.5 * 60, "1h 30m")]
    [InlineData(5.5 * 60, "5m 30s")]
    public void ThePinataTimerCountsDownToReady(double seconds, string shown)
    {
        // The extra 0.4 s covers the time spent before the frame. Above an hour the text shows
        // hours and minutes (90.5 min gives "1h 30m"); below an hour it shows minutes and seconds.
        game.pinataTime = DateTime.UtcNow.AddSeconds(seconds + 0.4);
        Frames(1);
        Assert.Equal(shown, Text("pinataTimerText"));
    }

    [Theory]
    [InlineData(1, 0, false, true)]
    [InlineData(2, 0, false, false)]
    [InlineData(1, 1, false, false)]
    [InlineData(1, 0, true, false)]
    public void TheRatingDialogueOpensOnReturnAfterTheFirstPrize(int prizes, int dismissed, bool rated, bool opens)
    {
        // The dialogue opens only in the first row: exactly one prize won, never dismissed and not
        // rated.
        game.prizesWonCount = prizes;
        game.ratingDismissedCount = dismissed;
        game.rated = rated;
        ReturnToMenu();
        Assert.Equal(opens, game.gameUI.UIRateUs.activeSelf);
        Assert.Equal(opens, game.ratingShown);
    }

    [Fact]
    public void TheTestButtonsOpenTheirPagesAndTheBackKeyQuits()
    {
        Assert.Contains("TopSkaterRate pop-up", Output(menu.ButtonRateTest));
        Assert.Contains("OpenURL https://example.com/more-games", Output(menu.ButtonMoreGamesTest));
        // Escape on the menu must request quitting the application.
        Engine.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.True(Application.quitRequested);
    }
}
