/*
 * Covers the vending machine: what it shows on entry, the paid, gold and daily free spins with
 * their costs and prizes, whether those results are saved, Back routing past Store, and the debug
 * buttons. Spin presses the spin button through GameState.Instance and waits for the whole spin to
 * finish. Several tests end with StartGame to check that a result was saved and not only held in
 * memory.
 */
using System;
using UnityEngine;
using Xunit;

public class VendingTests : GameTest
{
    UIVending vending { get { return Get<UIVending>(); } }
    UIPrizeDialogue prize { get { return Get<UIPrizeDialogue>(); } }

    /// <summary>A spin runs 1.5 s of strip and 2 s of wait; 4 s covers it.</summary>
    internal static void Spin(bool _free)
    {
        GameState.Instance.gameUI.UIVending.GetComponent<UIVending>().ButtonSpin(_free);
        Frames(240);
    }

    [Fact]
    public void TheVendingScreenShowsPricesAndCountsAndStartsItsLoopAfterTheEnterAnimation()
    {
        game.gameUI.ChangeState(gameState.Vending);

        // A spin costs 100 coins, and the counters show owned over total for each catalogue. At
        // the start the free spin is offered instead of the paid button.
        Assert.Equal("100", vending.spinPriceText.text);
        Assert.Equal("+ " + game.currentAdValue + " COINS", vending.adValueText.text);
        Assert.Equal("1/5\n1/5", vending.unlockedValueText.text);
        Assert.Equal("1/6\n1/24", vending.unlockedValue2Text.text);
        Assert.True(vending.buttonFreeSpin.activeSelf);
        Assert.False(vending.buttonSpin.activeSelf);
        Assert.False(vending.vendingSfxLoop.isPlaying);
        // The sound loop starts only after the enter animation, so it is still silent at once and
        // playing after 70 frames.
        Frames(70);
        Assert.True(vending.vendingSfxLoop.isPlaying);

        game.gameUI.ChangeState(gameState.Map);
        // With sound off, entering the screen again must not start the loop.
        game.soundOn = false;
        game.gameUI.ChangeState(gameState.Vending);
        Frames(70);
        Assert.False(vending.vendingSfxLoop.isPlaying);
    }

    [Fact]
    public void APaidSpinTakesTheCoinsAppliesThePrizeShowsItAndSaves()
    {
        game.coinsCount = 250;
        game.gameUI.ChangeState(gameState.Vending);
        Spin(false);

        // 250 minus the 100 price leaves 150. A paid spin adds to both spinCount and
        // prizesWonCount.
        Assert.Equal(150, (int)game.coinsCount);
        Assert.Equal(1, game.spinCount);
        Assert.Equal(1, game.prizesWonCount);
        // The strip texture stops at the prize's row. The first paid spin gives Tail Grab, which
        // raises the trick count from 1/6 to 2/6.
        Assert.Equal(new Vector2(0, 0.2f), vending.prizeSpinMaterial.mainTextureOffset);
        Assert.Equal("Tail Grab", prize.prizeNameText.text);
        Assert.Equal("You have received new trick!", prize.prizeTypeText.text);
        Assert.Equal("2/6\n1/24", vending.unlockedValue2Text.text);

        StartGame();
        Assert.Equal(150, (int)game.coinsCount);
        Assert.Equal(1, game.prizesWonCount);
        Assert.True(game.data.GetTrick("flipskater.iap.trick03").unlocked);
    }

    [Fact]
    public void WithoutCoinsAGemSpinIsOfferedAndWithNeitherTheNotEnoughCoinsDialogue()
    {
        game.gameUI.ChangeState(gameState.Vending);
        // With the starting coins and no gold, the spin opens the purchase dialogue and not the
        // gold offer.
        vending.ButtonSpin(false);
        Assert.Equal("Not enough coins", Get<UIPurchase>().headerText.text);
        Assert.True(game.gameUI.UIPurchase.activeSelf);
        Assert.False(vending.UISpinWithCash.activeSelf);

        // 99 coins is one short of the price, so with 1 gold the gold spin is offered instead. It
        // uses the gold and leaves the coins untouched.
        game.coinsCount = 99;
        game.goldCount = 1;
        vending.ButtonSpin(false);
        Assert.True(vending.UISpinWithCash.activeSelf);
        vending.SpinGold();
        Frames(240);
        Assert.Equal(0, (int)game.goldCount);
        Assert.Equal(99, (int)game.coinsCount);
        Assert.Equal(1, game.prizesWonCount);
        Assert.True(prize.gameObject.activeSelf);
    }

    [Fact]
    public void TheDailyFreeSpinAlwaysGivesCoinsAndWaitsADay()
    {
        game.gameUI.ChangeState(gameState.Vending);
        Spin(true);

        // The free spin pays 25 to 75 coins into an empty purse, so the amount shown equals the
        // new total. It counts as neither a spin nor a prize.
        int won = int.Parse(prize.coinsText.text);
        Assert.InRange(won, 25, 75);
        Assert.Equal(won, (int)game.coinsCount);
        Assert.Equal("You have received coins!", prize.prizeTypeText.text);
        Assert.Equal(0, game.spinCount);
        Assert.Equal(0, game.prizesWonCount);
        // The next free spin is set a day ahead, and the paid button replaces the free one.
        Assert.InRange(game.freeSpinTime - DateTime.UtcNow, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
        Assert.True(vending.buttonSpin.activeSelf);
        Assert.False(vending.buttonFreeSpin.activeSelf);
        // The countdown reads 23h and 5x minutes because only seconds have passed since the spin.
        Assert.StartsWith("Next free daily prize in <color=#FFCB00>23h 5", vending.freeSpinInfoText.text);

        StartGame();
        Assert.Equal(won, (int)game.coinsCount);
        Assert.InRange(game.freeSpinTime - DateTime.UtcNow, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
    }

    [Fact]
    public void BackReturnsToTheScreenBeforeVendingAndStore()
    {
        // Store and Vending are skipped, so Back from Vending returns to Map, the screen that came
        // before them.
        game.gameUI.ChangeState(gameState.Map);
        game.gameUI.ChangeState(gameState.Vending);
        game.gameUI.ChangeState(gameState.Store);
        game.gameUI.ChangeState(gameState.Vending);
        vending.ButtonBack();
        Assert.Equal(gameState.Map, GameState.currentGameState);
        Assert.True(game.gameUI.UIMap.activeSelf);
    }

    [Fact]
    public void TheDebugButtonsAddCoinsAndResetTheSavedCatalogue()
    {
        game.gameUI.ChangeState(gameState.Vending);
        vending.DebugButton();
        // From the starting state the debug button brings the coins to 1000, and the currency
        // label follows.
        Assert.Equal(1000, (int)game.coinsCount);
        Assert.Equal("1000", Get<UICurrency>().coinsText.text);

        game.data.GetCharacter("flipskater.iap.character02").unlocked = true;
        game.SaveBase();
        // DebugButton2 clears the unlock both in memory and in storage, so the restarted game
        // still sees the character as locked.
        vending.DebugButton2();
        Assert.False(game.data.GetCharacter("flipskater.iap.character02").unlocked);
        StartGame();
        Assert.False(game.data.GetCharacter("flipskater.iap.character02").unlocked);
    }
}
