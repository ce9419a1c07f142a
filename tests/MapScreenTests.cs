/*
 * Tests the location map screen: the cards with their prices and stats, selecting and buying, the
 * navigation dots, and the globe that turns with drags. OpenMap changes to the Map state and
 * returns its UIMap. The tests then read cards through Player.Item by their index under
 * itemsSlotsHolder and feed pointer input through Player's Press, Move, Lift, Tap and Drag calls.
 * Selecting an owned location reloads the environment and rider and returns to the main menu,
 * while locked cards offer Buy and Vending instead.
 */
using SA.Android.Vending.Billing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapScreenTests : GameTest
{
    static UIMap OpenMap()
    {
        return Player.Open<UIMap>(gameState.Map);
    }

    [Fact]
    public void SelectingAnOwnedLocationLoadsItAndReturnsToTheMainMenu()
    {
        // The location with this id is the card at index 1, yet the test expects the selected id
        // to become 2 after selecting it.
        Data.Location copacabana = game.data.GetLocation("flipskater.iap.location03");
        copacabana.unlocked = true;
        copacabana.highscore = 1234;
        copacabana.flips = 7;
        copacabana.highestVert = 3.5f;
        GameObject rider = game.board.rider;
        UIMap ui = OpenMap();
        Assert.Equal("Copacabana", Player.Item(ui.itemsSlotsHolder, 1).itemNameText.text);
        // The stat texts open a colour tag and never close it, and the assert matches that exact
        // text.
        Assert.Equal("Highscore: <color=#FFCB00>1234", Player.Item(ui.itemsSlotsHolder, 1).highscoreText.text);
        Assert.Equal("Most Flips: <color=#FFCB00>7", Player.Item(ui.itemsSlotsHolder, 1).flipsText.text);
        Assert.Equal("Highest Vert: <color=#FFCB00>3.5m", Player.Item(ui.itemsSlotsHolder, 1).vertText.text);
        Assert.True(Player.Item(ui.itemsSlotsHolder, 1).selectButton.gameObject.activeSelf);

        ui.ButtonSelect(copacabana.iap_id);
        Frames(1);

        Assert.Equal(2, game.data.selectedLocationId);
        // Selecting a location swaps the environment clone, removes the old one and builds a new
        // rider.
        Assert.Equal("RioDeJaneiroHolder(Clone)", game.environment.name);
        Assert.Null(Find("LosAngelesHolder(Clone)"));
        Assert.True(rider == null && game.board.rider != null);
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
        Assert.True(Player.Item(ui.itemsSlotsHolder, 1).selectedButton.gameObject.activeSelf);
    }

    [Fact]
    public void LockedCardsShowPriceBuyAndVendingAndOneDotPerLocation()
    {
        UIMap ui = OpenMap();
        Assert.Equal(game.data.locations.Count, ui.mapNavigationHolder.transform.childCount);
        Assert.Equal("1/5", ui.countText.text);
        ShopButton lisbon = Player.Item(ui.itemsSlotsHolder, 2);
        Assert.Equal("$1.99", lisbon.priceText.text);
        Assert.True(lisbon.buyButton.activeSelf && lisbon.vendingButton.activeSelf);
        Assert.False(lisbon.selectButton.gameObject.activeSelf || lisbon.selectedButton.gameObject.activeSelf);
        // Dot 0 is the current location and uses sprite 1, while dot 2 uses sprite 0, so sprite 1
        // marks the selected location.
        Assert.Equal(ui.navigationSprites[1], ui.mapNavigationHolder.transform.GetChild(0).GetComponent<Image>().sprite);
        Assert.Equal(ui.navigationSprites[0], ui.mapNavigationHolder.transform.GetChild(2).GetComponent<Image>().sprite);

        // Selecting a locked card changes neither the location nor the state.
        ui.ButtonSelect(lisbon.iap_id);
        Assert.Equal(0, game.data.selectedLocationId);
        Assert.Equal(gameState.Map, GameState.currentGameState);
        // No test purchase answer is set, so buying fails and the location stays locked.
        ui.ButtonBuy(lisbon.iap_id);
        Frames(1);
        Assert.Equal("Purchase failed", Get<UIPurchase>().headerText.text);
        Assert.False(game.data.GetLocation(lisbon.iap_id).unlocked);
    }

    [Fact]
    public void DragsScrollTheCardsTurnTheGlobeAndAtRestItFacesTheSelectedPin()
    {
        UIMap ui = OpenMap();
        // After this drag the selection moves to card 1, and its dot takes the highlight sprite.
        Player.Drag(540, 140, 1500);
        Assert.Equal(1, ui.selectedItemIndex);
        Assert.Equal(ui.navigationSprites[1], ui.mapNavigationHolder.transform.GetChild(1).GetComponent<Image>().sprite);

        Player.Press(540, 500);
        Quaternion before = ui.planetModel.transform.rotation;
        // A 300-pixel horizontal move turns the globe by more than 5 degrees while the press
        // lasts.
        Player.Move(240, 500, 5);
        Assert.True(Quaternion.Angle(before, ui.planetModel.transform.rotation) > 5);
        Player.Lift(240);

        Assert.Equal(2, ui.selectedItemIndex);
        // When the press is released, the selection advances to 2 and the globe settles so that
        // this pin points within 0.05 of the (0, 0.5, -1) direction.
        Vector3 pin = ui.planetModel.transform.rotation * ui.mapLocations[2].transform.localPosition.normalized;
        Assert.True(Vector3.Distance(new Vector3(0, 0.5f, -1).normalized, pin) < 0.05f);
    }

    [Fact]
    public void APressThatTravelledOver20PixelsIsNoTapAndVendingOpensTheVendingScreen()
    {
        game.data.GetLocation("flipskater.iap.location03").unlocked = true;
        UIMap ui = OpenMap();
        // The press moves 25 pixels (540 to 515), which is over the 20-pixel limit, so the select,
        // buy and vending calls made while it lasts are all ignored.
        Player.Press(540, 1500);
        Player.Move(515, 1500);
        ui.ButtonSelect("flipskater.iap.location03");
        ui.ButtonBuy("flipskater.iap.location04");
        ui.ButtonVending();
        Assert.Equal(0, game.data.selectedLocationId);
        Assert.False(game.gameUI.UIPurchase.activeSelf);
        Assert.Equal(gameState.Map, GameState.currentGameState);
        Player.Lift(60);

        // A tap without movement lets ButtonVending through; Back on the vending screen then
        // returns to the map.
        Player.Tap(540, 1500);
        ui.ButtonVending();
        Frames(2);
        Assert.Equal(gameState.Vending, GameState.currentGameState);
        Get<UIVending>().ButtonBack();
        Frames(1);
        Assert.Equal(gameState.Map, GameState.currentGameState);
    }
}
