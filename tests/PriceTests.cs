/*
 * Checks that catalogue prices reach the map cards, the character screen and the store list, and
 * what an id missing from the catalogue shows. CardPrice finds a map card by its shown name and
 * includes inactive cards. Drag presses, moves sideways, releases and then waits 120 frames so the
 * list can settle before the tests read it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SA.Android.Vending.Billing;
using UnityEngine;
using Xunit;

public class PriceTests : GameTest
{
    static string CardPrice(string location)
    {
        return Get<UIMap>().itemsSlotsHolder.GetComponentsInChildren<ShopButton>(true)
            .First(b => b.itemNameText.text == location).priceText.text;
    }

    static void Drag(float fromX, float toX)
    {
        Engine.SetMouse(fromX, 1000); Engine.SetMouseButton(0, true); Frames(1);
        Engine.SetMouse(toX, 1000); Frames(1);
        Engine.SetMouseButton(0, false); Frames(120);
    }

    [Fact]
    public void LockedItemsAndTheStoreShowTheCataloguePrices()
    {
        // A start wakes no screen before the prices come: nothing may throw (exceptions go to stderr).
        StringWriter errors = new StringWriter();
        // Exceptions during the start are written to stderr, so an empty capture means nothing
        // threw before the prices arrived.
        System.Console.SetError(errors);
        try { StartGame(); }
        finally { System.Console.SetError(new StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true }); }
        Assert.Equal("", errors.ToString());

        game.gameUI.ChangeState(gameState.Map);
        Frames(2);
        Assert.Equal("$0.99", CardPrice("Copacabana"));

        game.gameUI.ChangeState(gameState.Character);
        Frames(2);
        // A 300-pixel drag to the left moves the character list on to Mark, who is locked and
        // priced.
        Drag(800, 500);
        UICharacter characters = Get<UICharacter>();
        Assert.Equal("Mark", characters.itemNameText.text);
        Assert.True(characters.buyButton.activeSelf);
        Assert.Equal("$2.99", characters.priceText.text);

        game.gameUI.ChangeState(gameState.Store);
        Frames(2);
        Assert.Equal(new[] { "$0.99", "$4.99", "$9.99", "$19.99", "$0.99", "$4.99", "$9.99", "$19.99" },
            Get<UIStore>().priceText.Select(t => t.text));
    }

    [Fact]
    public void IdsTheCatalogueLacksKeepTheirText()
    {
        // The map and character screens are awake; a fresh Data gets a catalogue with only a few ids.
        game.gameUI.ChangeState(gameState.Map);
        Frames(2);
        game.gameUI.ChangeState(gameState.Character);
        Frames(2);
        game.gameUI.ChangeState(gameState.Store);
        Frames(2);
        UIStore store = Get<UIStore>();
        // Sets the last store entry's text beforehand; the catalogue below has no price for that
        // entry, so it must keep "BEST".
        store.priceText[7].text = "BEST";
        // A fresh Data replaces the old one while the screens stay awake, so InitLocalisedPrices
        // has to update screens that are already built.
        game.data = new Data();
        game.data.LoadData();

        game.data.InitLocalisedPrices(new List<AN_Product> {
            new AN_Product { ProductId = "flipskater.iap.coins01", Price = "1,09 €" },
            new AN_Product { ProductId = "flipskater.iap.location03", Price = "2,29 €" },
            new AN_Product { ProductId = "flipskater.iap.character02", Price = "3,49 €" },
        });

        Assert.Equal("1,09 €", store.priceText[0].text);
        Assert.Equal("BEST", store.priceText[7].text);
        Assert.Equal("2,29 €", CardPrice("Copacabana"));
        // On the map, a location the catalogue lacks shows N/A rather than keeping its text; the
        // character data behaves the same.
        Assert.Equal("N/A", CardPrice("Lake Baikal"));
        Assert.Equal(("3,49 €", "N/A"), (game.data.GetCharacter(1).price, game.data.GetCharacter(2).price));

        game.gameUI.ChangeState(gameState.Character);
        Frames(2);
        Drag(800, 500);
        Assert.Equal("N/A", Get<UICharacter>().priceText.text);
    }
}
