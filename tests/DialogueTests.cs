/*
 * Drives the game's dialogue screens through their button handlers and checks what each answer
 * changes: the privacy consent dialogue, the about pages, the rate-us dialogue, the store with its
 * purchase pop-up, the store scroll position and the notification banner. Each test starts from
 * the scene GameTest builds and reads the console through Output to see logged events and opened
 * pages. It calls StartGame again where a value must survive a restart through the prefs file, and
 * it uses Frames to check timed behaviour at fixed frame counts.
 */
using System;
using SA.Android.Vending.Billing;
using UnityEngine;
using Xunit;
using static MainMenuTests;

public class DialogueTests : GameTest
{
    [Theory]
    [InlineData(true, 1, "gave_ad_permission")]
    [InlineData(false, 0, "denied_ad_permission")]
    public void ConsentAnswersAreSavedPassedOnAndSent(bool agree, int consent, string element)
    {
        // Starts from the opposite answer (0 when agreeing, 1 when declining), so the asserts
        // below pass only if the click really changed the value.
        game.userConsent = 1 - consent;
        game.gameUI.ShowGDPRDialogue("start");
        UIGDPR gdpr = Get<UIGDPR>();
        string sent = Output(agree ? gdpr.ButtonGDPRAgree : gdpr.ButtonGDPRDecline);
        Assert.Contains("SendPrivacyPolicyConsent action=click element=" + element + " context=start", sent);
        // Consent 1 must turn the settings toggle and the ads configurator on, and consent 0 must
        // turn both off.
        Assert.Equal(consent == 1, Get<UISettings>().targetedAdsToggle.isOn);
        Assert.Equal(consent == 1, Mc.Ads.Configurator.userConsentGDPR);
        // The rebuilt scene reads the kept prefs file, so this checks that the answer was saved
        // and not only held in memory.
        StartGame();
        Assert.Equal(consent, game.userConsent);

        Assert.Contains("OpenURL https://example.com/privacy-policy", Output(Get<UIGDPR>().PrivacyPolicy));
    }

    [Fact]
    public void AboutOpensOnItsMainPageAndGoesToTheTeamAndBack()
    {
        UIOther other = Get<UIOther>();
        // Pressing Team before the state is entered must not stick: entering Other is expected to
        // show the main page again.
        other.ButtonTeam();
        game.gameUI.ChangeState(gameState.Other);
        Assert.True(other.UIMain.activeSelf && !other.UITeam.activeSelf);
        other.ButtonTeam();
        Assert.True(other.UITeam.activeSelf && !other.UIMain.activeSelf);
        // The first Back only returns from the team page to the main page, so the state stays
        // Other; the second Back leaves to Settings.
        other.ButtonBack();
        Assert.Equal(gameState.Other, GameState.currentGameState);
        other.ButtonBack();
        Assert.Equal(gameState.Settings, GameState.currentGameState);
        string pages = Output(() => { other.ButtonSupport(); other.ButtonPolicy(); other.ButtonTerms(); });
        // Splitting on the shared page prefix and on newlines leaves only the page names in call
        // order.
        Assert.Equal("support privacy-policy terms", string.Join(" ", pages.Split(new[] { "OpenURL https://example.com/", "\n" }, StringSplitOptions.RemoveEmptyEntries)).Trim());
    }

    [Theory]
    [InlineData("ButtonRateNow", "market://details?id=", 0)]
    [InlineData("ButtonNotReally", "https://example.com/support", 1)]
    [InlineData("ButtonClose", null, 1)]
    public void RateUsAnswers(string button, string page, int dismissed)
    {
        UIRateUs rate = Get<UIRateUs>();
        game.gameUI.ShowRateUsDialogue();
        Assert.True(game.ratingShown && rate.mainScreen.activeSelf);
        rate.ButtonYes();
        Assert.True(rate.rateNowScreen.activeSelf && !rate.mainScreen.activeSelf);
        // Calls the button named in the theory data by reflection, so one test covers all three
        // answers.
        string opened = Output(() => typeof(UIRateUs).GetMethod(button).Invoke(rate, null));
        // For ButtonClose the page is null, so the search text is just the bare prefix and the
        // assert requires that no page was opened at all.
        Assert.Equal(page != null, opened.Contains("OpenURL " + page));
        Assert.Equal(dismissed == 0, game.rated);
        Assert.False(rate.gameObject.activeSelf);
        StartGame();
        // Only Rate Now leaves the dismissal count at 0; the other two add one, and the count must
        // survive the restart.
        Assert.Equal(dismissed, game.ratingDismissedCount);
    }

    [Fact]
    public void TheStoreShowsCataloguePricesAndAnUnpaidBuyFails()
    {
        game.gameUI.ChangeState(gameState.Store);
        UIStore store = Get<UIStore>();
        UIPurchase purchase = Get<UIPurchase>();
        Assert.Equal("$0.99 $19.99", store.priceText[0].text + " " + store.priceText[7].text);
        // No test purchase answer has been set here, so the purchase fails, the OK button shows
        // and no gems are added.
        store.ButtonBuy("flipskater.iap.gems01");
        Assert.Equal("Purchase failed", purchase.headerText.text);
        Assert.True(purchase.okButton.activeSelf && game.goldCount == 0);
        // Passing false as the third argument hides the OK button.
        purchase.Show("Header", "Info", false);
        Assert.True(purchase.infoText.text == "Info" && !purchase.okButton.activeSelf);
        store.ButtonBack();
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
    }

    [Fact]
    public void APaidPackRefreshesTheCurrencyBar()
    {
        // Makes purchases succeed; Dispose in GameTest clears this again.
        AN_Billing.SetTestPurchaseAnswer(true);
        Get<UIStore>().ButtonBuy("flipskater.iap.gems02");
        Get<UIStore>().ButtonBuy("flipskater.iap.coins01");
        Assert.Equal("35 1000", Get<UICurrency>().cashText.text + " " + Get<UICurrency>().coinsText.text);
        Assert.Equal("Purchase complete", Get<UIPurchase>().headerText.text);
    }

    [Theory]
    [InlineData(0, 1f)]
    [InlineData(1, 0f)]
    public void SetStorePositionHoldsTheScrollUntilTheFirstTap(int type, float end)
    {
        game.gameUI.ChangeState(gameState.Store);
        UnityEngine.UI.ScrollRect scroll = Get<UIStore>().scrollbar;
        // Type 0 pins the list to the top (1) and type 1 to the bottom (0); a position set by hand
        // is overwritten on the next frame.
        Get<UIStore>().SetStorePosition(type);
        scroll.verticalNormalizedPosition = 0.5f;
        Frames(1);
        Assert.Equal(end, scroll.verticalNormalizedPosition);
        // After the first press the pin is released, so a later hand-set position of 0.5 holds.
        Engine.SetMouseButton(0, true);
        Frames(1);
        scroll.verticalNormalizedPosition = 0.5f;
        Frames(1);
        Assert.Equal(0.5f, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void TheTrainingBannerSlidesInStaysAndSlidesOut()
    {
        game.gameUI.ShowTrainingFinishedNotification("Training finished!");
        UINotification banner = Get<UINotification>();
        var panel = banner.notification.GetComponent<RectTransform>();
        Assert.Equal("Training finished!", game.gameUI.notificationText.text);
        // After 9 frames the banner is partway down; after 21 it rests at -70, it stays there up
        // to frame 191, and by frame 215 it is hidden and moved back to 100.
        Frames(9);
        Assert.InRange(panel.anchoredPosition.y, -60f, 90f);
        Frames(12);
        Assert.Equal(-70f, panel.anchoredPosition.y);
        Frames(170);
        Assert.True(panel.anchoredPosition.y == -70f && banner.gameObject.activeSelf);
        Frames(24);
        Assert.False(banner.gameObject.activeSelf);
        Assert.Equal(100f, panel.anchoredPosition.y);
    }
}
