/*
 * Drives the board screen as a player would. Player opens a screen through the UI state change,
 * then feeds the mouse position and button into the engine one frame at a time, so the carousel
 * sees presses, drags and taps. The tests swipe between boards and tap the centred one to select
 * it. They also call UIBoard's upgrade methods directly, checking coins, gems, duplicates and
 * skill levels, and use StartGame to see what was saved.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The player: opens a screen, and moves a finger on the 1080x1920 screen one frame a step as the host's
/// mouse command runs it.
/// </summary>
static class Player
{
    public static T Open<T>(gameState state) where T : Component
    {
        GameState.Instance.gameUI.ChangeState(state);
        // Two frames pass before the lookup, which finds the screen's object by the component's
        // type name.
        Engine.Frame();
        Engine.Frame();
        return SceneBuilder.Find(typeof(T).Name).GetComponent<T>();
    }

    /// <summary>
    /// The carousel button at that index.
    /// </summary>
    public static ShopButton Item(Transform holder, int index)
    {
        // Slots sit in the holder in board order, one child per board.
        return holder.GetChild(index).GetComponent<ShopButton>();
    }

    public static void Press(float x, float y)
    {
        // With zero frames Move only sets the cursor, so the press lands at x, y in the same
        // frame.
        Move(x, y, 0);
        Engine.SetMouseButton(0, true);
        Engine.Frame();
    }

    public static void Move(float x, float y, int frames = 1)
    {
        Engine.SetMouse(x, y);
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    public static void Lift(int frames)
    {
        Engine.SetMouseButton(0, false);
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    /// <summary>
    /// Presses at x0, slides to x1 and, unless flung, rests there a frame so nothing coasts; then lifts
    /// and lets the carousel settle.
    /// </summary>
    public static void Drag(float x0, float x1, float y, bool fling = false)
    {
        Press(x0, y);
        Move((x0 + x1) / 2, y);
        // For Drag(540, 270, …): a frame pressed at 540, a frame at 405, then one frame at 270 for
        // a fling or two to rest, and 90 frames with the button up.
        Move(x1, y, fling ? 1 : 2);
        Lift(90);
    }

    public static void Tap(float x, float y)
    {
        Press(x, y);
        Lift(1);
    }
}

public class BoardScreenTests : GameTest
{
    static UIBoard OpenBoards()
    {
        return Player.Open<UIBoard>(gameState.Board);
    }

    [Fact]
    public void SwipingToAnOwnedBoardAndTappingItPutsTheRiderOnIt()
    {
        game.data.GetBoard(1).unlocked = true;
        UIBoard ui = OpenBoards();
        // One carousel slot per board, and slot 1 holds a clone of the second board's model.
        Assert.Equal(game.data.boards.Count, ui.itemsSlotsHolder.childCount);
        Assert.Equal("Board02(Clone)", Player.Item(ui.itemsSlotsHolder, 1).itemModelHolder.transform.GetChild(0).name);
        // The first number counts owned boards: board 0 plus board 1 unlocked above.
        Assert.Equal("2/24", ui.countText.text);

        // A 270-pixel drag to the left brings the next board, board 1, to the centre.
        Player.Drag(540, 270, 1200);
        Assert.Equal("Tuxedo", ui.itemNameText.text);
        Assert.True(ui.selectButton.gameObject.activeSelf);
        // A tap at the centre within the carousel's height selects the centred owned board.
        Player.Tap(540, 1200);

        Assert.Equal(1, game.data.selectedBoardId);
        Assert.Equal("Board02", game.board.rider.GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh.name);
        Assert.True(ui.selectedButton.gameObject.activeSelf);
        Assert.True(Player.Item(ui.itemsSlotsHolder, 1).checkEnabledImage.enabled);
        // The previously chosen board 0 now shows the unchecked mark.
        Assert.True(Player.Item(ui.itemsSlotsHolder, 0).checkDisabledImage.enabled);
    }

    [Fact]
    public void AFlingCoastsOnAndTapsOnALockedBoardOrOutsideTheBandSelectNothing()
    {
        game.data.GetBoard(1).unlocked = true;
        UIBoard ui = OpenBoards();
        // A fling keeps moving past board 1 and stops on a board that is not owned, which shows
        // the vending button; the tap there must not change the selection.
        Player.Drag(540, 270, 1200, fling: true);
        Assert.NotEqual("Tuxedo", ui.itemNameText.text);
        Assert.True(ui.vendingButton.activeSelf);
        Player.Tap(540, 1200);

        ui.ViewBoard(1);
        // A drag and tap at y = 300 lie outside the carousel band: the view stays on board 1 and
        // board 0 stays selected.
        Player.Drag(540, 270, 300);
        Player.Tap(540, 300);
        Assert.Equal("Tuxedo", ui.itemNameText.text);
        Assert.Equal(0, game.data.selectedBoardId);
    }

    [Fact]
    public void StartUpgradeSpendsADuplicateBeforeCoinsAndIsSaved()
    {
        Data.Board board = game.data.GetBoard(0);
        // A duplicate pays for the upgrade first: duplicates go 1 → 0 and the 100 coins are
        // untouched.
        board.duplicates = 1;
        game.coinsCount = 100;
        UIBoard ui = OpenBoards();

        ui.StartUpgrade(0);
        Assert.Equal(0, board.duplicates);
        Assert.Equal(100, (int)game.coinsCount);
        Assert.True(board.trainingOn);
        // The upgrade runs about 19 s from now, so the text a frame later reads 0m 1x s.
        Assert.InRange((board.trainingTime - DateTime.UtcNow).TotalSeconds, 18, 20);
        Frames(1);
        Assert.StartsWith("Training!\n0m 1", ui.heightTrainingText.text);

        board.trainingOn = false;
        // With no duplicate left this upgrade costs the full 100 coins: 100 → 0. The next one then
        // finds too few coins.
        ui.StartUpgrade(1);
        Assert.Equal(0, (int)game.coinsCount);
        Assert.Equal("0", Get<UICurrency>().coinsText.text);
        ui.StartUpgrade(0);
        Assert.Equal("Not enough coins", Get<UIPurchase>().headerText.text);

        StartGame();
        board = game.data.GetBoard(0);
        Assert.True(board.trainingOn);
        // The saved training is the last one started, skill 1.
        Assert.Equal(1, board.trainedSkill);
        Assert.Equal(0, (int)game.coinsCount);
    }

    [Theory]
    [InlineData(3, 5, 2, 4, "Height upgrade of STANDARD board is now complete!")]
    [InlineData(1, 0, 0, 2, "Height upgrade of STANDARD board is now complete!")]
    [InlineData(3, 2, 2, 3, null)]
    [InlineData(0, 5, 5, 0, null)]
    public void FinishUpgradeTakesGemsOrAnAdByLevel(int level, int gems, int gemsLeft, int levelAfter, string notification)
    {
        Data.Board board = game.data.GetBoard(0);
        board.height = level;
        game.goldCount = gems;
        game.coinsCount = 1000;
        UIBoard ui = OpenBoards();
        ui.StartUpgrade(0);

        ui.FinishUpgrade();
        Frames(2);

        Assert.Equal(gemsLeft, (int)game.goldCount);
        Assert.Equal(levelAfter, board.height);
        // Training stays on exactly when the level did not rise.
        Assert.Equal(levelAfter == level, board.trainingOn);
        if (notification != null) Assert.Equal(notification, game.gameUI.notificationText.text);
        if (level == 1) Assert.Equal(adType.BoardTraining, game.currentAdType);
        if (levelAfter == 3) Assert.Equal("Not enough gems", Get<UIPurchase>().headerText.text);
        StartGame();
        Assert.Equal(levelAfter, game.data.GetBoard(0).height);
    }

    [Fact]
    public void ATrainingEndsAtItsTimeAlsoOneThatRanOutWhileTheGameWasClosed()
    {
        Data.Board board = game.data.GetBoard(0);
        int height = board.height;
        game.coinsCount = 1000;
        UIBoard ui = OpenBoards();
        ui.StartUpgrade(0);
        // A finish time of now makes the next frame complete the upgrade.
        board.trainingTime = DateTime.UtcNow;
        Frames(1);
        Assert.Equal(height + 1, board.height);
        Assert.False(board.trainingOn);
        Assert.Equal("Height upgrade of STANDARD board is now complete!", game.gameUI.notificationText.text);

        Data.Character character = game.data.GetCharacter(0);
        character.trainingOn = true;
        character.trainedSkill = 1;
        // A character training that ended a second ago is saved and loaded by StartGame. It
        // completes at load: trained skill 1 is earnings, so coincentration reads 1.
        character.trainingTime = DateTime.UtcNow.AddSeconds(-1);
        game.SaveBase();
        StartGame();
        Assert.Equal(1, game.data.GetCharacter(0).coincentration);
        Assert.Equal("Earnings training of ACE is now complete!", game.gameUI.notificationText.text);
        Assert.Equal(height + 1, game.data.GetBoard(0).height);
    }

    [Fact]
    public void ViewBoardJumpsToABoardAndKeepsTheViewForAnUnknownId()
    {
        UIBoard ui = OpenBoards();
        ui.ViewBoard(24);
        Frames(1);
        // After ViewBoard(11), the centred board must still be Hotdog thirty frames later.
        Assert.Equal("Hotdog", ui.itemNameText.text);
        ui.ViewBoard(11);
        Frames(30);
        Assert.Equal("Hotdog", ui.itemNameText.text);
    }
}
