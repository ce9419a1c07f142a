/*
 * Drives the character screen with the Player helper: swiping and tapping pick a rider, and
 * UICharacter's training, naming and buying methods are called directly. Coins, gems, levels and
 * texts are then read back, with StartGame showing what was saved. AN_Billing's test answer
 * decides whether a purchase succeeds.
 */
using SA.Android.Vending.Billing;
using UnityEngine;
using Xunit;

public class CharacterScreenTests : GameTest
{
    static UICharacter OpenCharacters()
    {
        return Player.Open<UICharacter>(gameState.Character);
    }

    [Fact]
    public void SwipingToAnOwnedCharacterAndTappingItMakesThemTheRider()
    {
        game.data.GetCharacter(1).unlocked = true;
        // With board 3 selected, both the new rider and its carousel model must carry the Board04
        // mesh.
        game.data.selectedBoardId = 3;
        UICharacter ui = OpenCharacters();
        Assert.Equal(game.data.characters.Count, ui.itemsSlotsHolder.childCount);
        Assert.Equal("2/5", ui.countText.text);

        // A 300-pixel drag to the left centres character 1.
        Player.Drag(540, 240, 1200);
        Assert.Equal("Will", ui.itemNameText.text);
        Player.Tap(540, 1200);

        Assert.Equal(1, game.data.selectedCharacterId);
        Assert.Equal("CharM02(Clone)", game.board.rider.name);
        Assert.Equal("Board04", game.board.rider.GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh.name);
        Assert.True(ui.selectedButton.gameObject.activeSelf);
        ShopButton will = Player.Item(ui.itemsSlotsHolder, 1);
        Assert.True(will.checkEnabledImage.enabled);
        Assert.Equal("Board04", will.itemModelHolder.transform.GetChild(0).GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh.name);
    }

    [Fact]
    public void StartTrainingSpendsCoinsStartsTheCountdownAndIsSaved()
    {
        game.coinsCount = 120;
        UICharacter ui = OpenCharacters();

        // Training skill 1 costs 50 coins here: 120 → 70, shown at once in the currency bar.
        ui.StartTraining(1);
        Data.Character ace = game.data.GetCharacter(0);
        Assert.Equal(70, (int)game.coinsCount);
        Assert.Equal("70", Get<UICurrency>().coinsText.text);
        Assert.True(ace.trainingOn);
        Frames(1);
        Assert.StartsWith("Training!\n0m 1", ui.coincentrationTrainingText.text);
        // While one training runs, the button to start a technique training is hidden.
        Assert.False(ui.buttonStartTechnique.activeSelf);

        ace.trainingOn = false;
        // At technique 3 the next training costs more than the 70 coins left.
        ace.technique = 3;
        ui.StartTraining(0);
        Assert.Equal("Not enough coins", Get<UIPurchase>().headerText.text);

        StartGame();
        Assert.True(game.data.GetCharacter(0).trainingOn);
        Assert.Equal(70, (int)game.coinsCount);
    }

    [Fact]
    public void FinishTrainingTakesAnAdThenGemsAsTheLevelRises()
    {
        Data.Character ace = game.data.GetCharacter(0);
        ace.technique = 2;
        game.goldCount = 2;
        game.coinsCount = 1000;
        UICharacter ui = OpenCharacters();
        ui.StartTraining(0);
        // At technique 2 finishing goes through an ad; two frames later technique is 3 and
        // training is off.
        ui.FinishTraining();
        Assert.Equal(adType.CharacterTraining, game.currentAdType);
        Frames(2);
        Assert.Equal(3, ace.technique);
        Assert.False(ace.trainingOn);

        ui.StartTraining(0);
        // At technique 3 finishing costs gems: 2 are too few, while 5 pay 3, leaving 2 and raising
        // technique to 4.
        ui.FinishTraining();
        Assert.Equal("Not enough gems", Get<UIPurchase>().headerText.text);
        game.goldCount = 5;
        ui.FinishTraining();
        Assert.Equal(2, (int)game.goldCount);
        Assert.Equal(4, ace.technique);
        Assert.Equal("Style training of ACE is now complete!", game.gameUI.notificationText.text);
        // The gem total shows in cashText.
        Assert.Equal("2", Get<UICurrency>().cashText.text);
        StartGame();
        Assert.Equal(4, game.data.GetCharacter(0).technique);
    }

    [Fact]
    public void SetNameRenamesTheCentredCharacterAndAnEmptyFieldIsHarmless()
    {
        UICharacter ui = OpenCharacters();
        ui.ButtonSetName();
        Frames(1);
        Assert.True(ui.UISetName.activeSelf);
        // Saving with the field still empty must not fail; the name text then reads empty.
        ui.ButtonSaveName();
        Assert.Equal("", ui.itemNameText.text);

        ui.nameInputField.text = "Bob";
        ui.ButtonSaveName();
        Frames(1);
        Assert.Equal("Bob", game.data.GetCharacter(0).name);
        Assert.Equal("Bob", ui.itemNameText.text);
    }

    [Theory]
    [InlineData(false, "Purchase failed")]
    [InlineData(true, "Purchase complete")]
    public void BuyingALockedCharacterUnlocksItOnlyWhenPaid(bool paid, string header)
    {
        // The test answer decides whether the next purchase succeeds or fails.
        AN_Billing.SetTestPurchaseAnswer(paid);
        UICharacter ui = OpenCharacters();
        Player.Drag(540, 240, 1200);
        Assert.True(ui.buyButton.activeSelf);
        Assert.Equal("$1.99", ui.priceText.text);

        ui.ButtonBuy();
        Frames(1);

        Assert.Equal(header, Get<UIPurchase>().headerText.text);
        Assert.Equal(paid, ui.selectButton.gameObject.activeSelf);
        // The owned count rises from 1 to 2 only when the purchase is paid.
        Assert.Equal(paid ? "2/5" : "1/5", ui.countText.text);
        StartGame();
        Assert.Equal(paid, game.data.GetCharacter(1).unlocked);
    }
}
