/*
 * Presses the settings screen's buttons and checks each one's stored value, its toggle images, its
 * sounds and any dialogue it opens. The constructor opens the Settings state and runs one frame
 * before every test. Reopen passes through the main menu so the screen is set up again, which the
 * country-dependent ads group relies on. Shown asserts that a toggle displays exactly one of its
 * two images and returns whether the on image is the one showing.
 */
using System.Reflection;
using SA.Android.GMS.Auth;
using UnityEngine;
using Xunit;
using static MainMenuTests;

public class SettingsTests : GameTest
{
    UISettings settings { get { return Get<UISettings>(); } }

    public SettingsTests()
    {
        game.gameUI.ChangeState(gameState.Settings);
        Frames(1);
    }

    void Reopen()
    {
        game.gameUI.ChangeState(gameState.MainMenu);
        game.gameUI.ChangeState(gameState.Settings);
    }

    static bool Shown(UIToggle toggle)
    {
        Assert.NotEqual(toggle.ImageOn.activeSelf, toggle.ImageOff.activeSelf);
        return toggle.ImageOn.activeSelf;
    }

    [Fact]
    public void TutorialTurnsAllTutorialsOffAndSyncProgressStaysOff()
    {
        // At the start the tutorials are still pending, so the toggle begins on.
        Assert.True(Shown(settings.tutorialToggle));
        settings.ButtonTutorial();
        Assert.False(Shown(settings.tutorialToggle));
        Assert.True(game.tutorialComplete && game.trickTutorialComplete && game.trickCombineTutorialComplete && game.vendingTutorialComplete);
        // Switching the toggle off plays the switch-off clip.
        Assert.Same(SoundManager.Instance.sfx_settingsSwitch_off, SoundManager.Instance.sfxSource.clip);
        settings.ButtonTutorial();
        Assert.False(game.tutorialComplete || game.trickTutorialComplete || game.trickCombineTutorialComplete || game.vendingTutorialComplete);
        Assert.Equal("ver " + Application.version, settings.versionText.text);

        // Sync progress opens its dialogue and stays off without a cloud token.
        settings.ButtonSyncProgress();
        Assert.True(settings.UISyncProgress.activeSelf);
        Assert.False(game.syncProgress || Shown(settings.syncProgressToggle));
    }

    [Theory]
    [InlineData("ButtonSaveMe", "saveMeOn", "saveMeToggle")]
    [InlineData("ButtonMusic", "musicOn", "musicToggle")]
    [InlineData("ButtonSfx", "soundOn", "sfxToggle")]
    [InlineData("ButtonLeftHanded", "leftHanded", "leftHandedToggle")]
    public void EachToggleShowsAndFlipsItsSavedValue(string button, string field, string toggleName)
    {
        // Reflection pairs each button with its bool field on GameState and its toggle on
        // UISettings, so one test body covers all four rows. A renamed member makes GetField
        // return null and the test fail.
        FieldInfo value = typeof(GameState).GetField(field);
        var toggle = (UIToggle)typeof(UISettings).GetField(toggleName).GetValue(settings);
        bool before = (bool)value.GetValue(game);
        Assert.Equal(before, Shown(toggle));
        typeof(UISettings).GetMethod(button).Invoke(settings, null);
        Assert.Equal(!before, (bool)value.GetValue(game));
        Assert.Equal(!before, Shown(toggle));
    }

    [Fact]
    public void MusicFadesOutAndInAndSoundOffStopsTheEnvironment()
    {
        // Music off fades the track to silence and stops it within 70 frames. Switching it back on
        // fades in, so 30 frames later the volume is only partway up, between 0.3 and 0.7.
        settings.ButtonMusic();
        Frames(70);
        Assert.False(game.musicSource.isPlaying);
        Assert.Equal(0f, game.musicSource.volume);
        settings.ButtonMusic();
        Frames(30);
        Assert.InRange(game.musicSource.volume, 0.3f, 0.7f);
        // Sound off stops the environment's own AudioSource at once.
        Assert.True(game.environment.GetComponent<AudioSource>().isPlaying);
        settings.ButtonSfx();
        Assert.False(game.environment.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TargetedAdsShowOnlyInTheEUAndGiveConsentThenOpenTheConsentDialogue()
    {
        // The country is set before Reopen because the ads group is shown or hidden when the
        // screen opens: it is hidden for US and shown for FR.
        game.userCountry = "US";
        Reopen();
        Assert.False(settings.targetedAdsGroup.activeSelf || settings.targetedAdsToggle.gameObject.activeInHierarchy);
        game.userCountry = "FR";
        Reopen();
        Assert.True(settings.targetedAdsToggle.gameObject.activeInHierarchy);
        Assert.False(Shown(settings.targetedAdsToggle));
        settings.ButtonTargetedAds();
        Assert.True(Shown(settings.targetedAdsToggle) && Mc.Ads.Configurator.userConsentGDPR);
        // Consent is stored in the encrypted player prefs as 1.
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("userConsent", 0));

        // Pressing again while the toggle is on keeps consent at 1 and opens the GDPR dialogue,
        // tagged with the settings context.
        settings.ButtonTargetedAds();
        Assert.Equal(1, game.userConsent);
        Assert.True(game.gameUI.UIGDPR.activeSelf);
        Assert.Equal("settings_popup", Get<UIGDPR>().context);
    }

    [Fact]
    public void GoogleAchievementsSignsInFirstThenOpensThePage()
    {
        // Clearing the private static account forces the first press to sign in. That first press
        // only signs in, and the second press opens the achievements page.
        typeof(AN_GoogleSignIn).GetField("lastSignedInAccount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        string first = Output(settings.ButtonGoogleAchievements);
        Assert.True(first.Contains("Signed in as") && !first.Contains("Activity opened"));
        Assert.Contains("Activity opened: com.google.android.gms.games.VIEW_ACHIEVEMENTS", Output(settings.ButtonGoogleAchievements));
    }
}
