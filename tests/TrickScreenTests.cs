/*
 * Checks the trick screen. Each slot poses the selected rider and board, the centred trick is
 * described, and a locked trick offers vending while an owned one offers an activation toggle
 * whose state SaveBase keeps. It also checks that Escape closes the help dialogue before it leaves
 * the screen, and that the Map, Board, Character and Trick screens each record which state Back
 * returns to. OpenTricks reaches the Trick state through Player.Open.
 */
using UnityEngine;
using Xunit;

public class TrickScreenTests : GameTest
{
    static UITrick OpenTricks()
    {
        return Player.Open<UITrick>(gameState.Trick);
    }

    [Fact]
    public void EachTrickIsPosedOnTheRiderAndTheCentredTrickIsDescribed()
    {
        // The chosen character and board decide which model and board mesh each slot poses.
        game.data.selectedCharacterId = 2;
        game.data.selectedBoardId = 4;
        UITrick ui = OpenTricks();

        Assert.Equal(game.data.tricks.Count, ui.itemsSlotsHolder.childCount);
        GameObject model = Player.Item(ui.itemsSlotsHolder, 3).itemModelHolder.transform.GetChild(0).gameObject;
        Assert.Equal("CF_05(Clone)", model.name);
        Assert.Equal("Board05", model.GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh.name);
        Animator anim = model.GetComponent<Animator>();
        Assert.Equal("TricksAnimatorController", anim.runtimeAnimatorController.name);
        // Slot 3 holds pose 3 as the animator's trick value, and a speed of 0 keeps the pose
        // still.
        Assert.Equal(3f, anim.GetFloat("trick"));
        Assert.Equal(0f, anim.speed);

        Assert.Equal("Frontside Air", ui.itemNameText.text);
        Assert.Equal("Common Trick", ui.itemInfoText.text);
        Assert.Equal("Difficulty: <color=#FFCB00>Easy", ui.difficultyText.text);
        Assert.Equal("Points: <color=#FFCB00>100", ui.pointsText.text);
        // The counter reads owned over total, so one of six tricks is owned at the start.
        Assert.Equal("1/6", ui.countText.text);
        Assert.False(ui.vendingButton.activeSelf || ui.toggleButton.activeSelf);
    }

    [Fact]
    public void ALockedTrickOffersVendingAndAnOwnedOneAToggleThatTheNextSaveKeeps()
    {
        Data.Trick tailGrab = game.data.tricks[2];
        // Tail Grab is owned and active before the screen opens, so its slot must reflect that.
        tailGrab.unlocked = tailGrab.activated = true;
        UITrick ui = OpenTricks();
        // Each drag moves the carousel on by one trick.
        Player.Drag(540, 240, 1000);
        Assert.Equal("Method Air", ui.itemNameText.text);
        Assert.True(ui.vendingButton.activeSelf && !ui.toggleButton.activeSelf);

        Player.Drag(540, 240, 1000);
        Assert.Equal("Tail Grab", ui.itemNameText.text);
        Assert.True(!ui.vendingButton.activeSelf && ui.toggleButton.activeSelf);
        Assert.True(ui.activateTrickToggle.isOn);

        ui.ActivateTrickToggle();
        ShopButton button = Player.Item(ui.itemsSlotsHolder, 2);
        Assert.False(tailGrab.activated);
        Assert.True(ui.activateTrickToggle.ImageOff.activeSelf && !ui.activateTrickToggle.ImageOn.activeSelf);
        // The slot's check marks follow the toggle at once.
        Assert.True(button.checkDisabledImage.enabled && !button.checkEnabledImage.enabled);

        // After saving and restarting, the cleared activation must persist while the unlock stays.
        game.SaveBase();
        StartGame();
        Assert.False(game.data.tricks[2].activated);
        Assert.True(game.data.tricks[2].unlocked);
    }

    [Fact]
    public void TheBackKeyClosesTheHelpDialogueBeforeLeaving()
    {
        UITrick ui = OpenTricks();
        ui.ButtonHelpPoints();
        Frames(1);
        Assert.True(game.gameUI.UIHelpPoints.activeSelf);

        // The first Escape closes only the dialogue, and the second leaves the trick screen for
        // the main menu.
        Engine.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.False(game.gameUI.UIHelpPoints.activeSelf);
        Assert.Equal(gameState.Trick, GameState.currentGameState);

        Engine.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
    }

    [Fact]
    public void EachScreenKeepsTheStateToGoBackToPastTheShopsBetween()
    {
        foreach (gameState state in new[] { gameState.Map, gameState.Board, gameState.Character, gameState.Trick })
        {
            game.gameUI.ChangeState(state);
            Frames(1);
        }
        // Board, Character and Trick, entered one from another, all keep Map, so Back skips the
        // shops in between. Map itself keeps MainMenu.
        Assert.Equal(gameState.MainMenu, Get<UIMap>().previousGameState);
        Assert.Equal(gameState.Map, Get<UIBoard>().previousGameState);
        Assert.Equal(gameState.Map, Get<UICharacter>().previousGameState);
        Assert.Equal(gameState.Map, Get<UITrick>().previousGameState);

        game.gameUI.ChangeState(gameState.Board);
        Frames(1);
        // Entering Board again from Trick still keeps Map.
        Assert.Equal(gameState.Map, Get<UIBoard>().previousGameState);
    }
}
