/*
 * Tests the vending prize rules and the prize dialogue. The constructor gives 10000 coins and
 * opens the Vending state, and VendingTests.Spin runs a spin. The first three paid prizes follow
 * the digits of prizesOrder. After that, a random draw picks the prize by weight bands, and
 * repeatableCounter tracks boards in a row. SeedFirstDraw makes that draw predictable, and the
 * later tests call Show and Close directly to check each prize type's model and texts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PrizeTests : GameTest
{
    UIPrizeDialogue prize { get { return Get<UIPrizeDialogue>(); } }

    public PrizeTests()
    {
        game.coinsCount = 10000;
        game.gameUI.ChangeState(gameState.Vending);
    }

    /// <summary>Seeds the engine's random so the spin's first draw falls between _min and _max.</summary>
    static void SeedFirstDraw(float _min, float _max)
    {
        // Tries seeds 1, 2, 3 and so on until the first Random.value falls inside the range, then
        // seeds again with that value so the spin's first draw repeats it.
        int seed = 0;
        do { Random.InitState(++seed); } while (Random.value is float v && (v < _min || v > _max));
        Random.InitState(seed);
    }

    [Fact]
    public void TheFirstThreePaidPrizesFollowPrizesOrderAndFallBackWhenTheFixedOneIsOwned()
    {
        // As the asserts show, the digits 3, 1, 2 give a location, a trick and a character, in
        // that order.
        game.prizesOrder = 312;
        VendingTests.Spin(false);
        Assert.Equal("Lake Baikal", prize.prizeNameText.text);
        VendingTests.Spin(false);
        Assert.Equal("Tail Grab", prize.prizeNameText.text);
        VendingTests.Spin(false);
        Assert.Equal("Will", prize.prizeNameText.text);
        Assert.True(game.data.GetLocation("flipskater.iap.location02").unlocked);
        Assert.True(game.data.GetCharacter("flipskater.iap.character02").unlocked);
        Assert.Equal(3, game.prizesWonCount);

        // Owned fixed prizes give a random locked one of the kind; none locked drops to the draw (a board).
        game.prizesWonCount = 0;
        // Lake Baikal and Will are already owned, so the fixed prizes become a random locked
        // location (3 locked become 2) and a random locked character other than Will.
        game.prizesOrder = 322;
        VendingTests.Spin(false);
        Assert.Equal(2, game.data.GetLockedLocationCount());
        Assert.Equal("You have received new location!", prize.prizeTypeText.text);
        VendingTests.Spin(false);
        Assert.Equal(2, game.data.GetLockedCharacterCount());
        Assert.NotEqual("Will", prize.prizeNameText.text);
        Assert.True(game.data.characters.Single(c => c.name == prize.prizeNameText.text).unlocked);
        // With nothing locked, the third spin falls back to the draw and gives a board, which
        // starts the board counter at 1.
        game.data.UnlockAll();
        VendingTests.Spin(false);
        Assert.EndsWith("skateboard!", prize.prizeTypeText.text);
        Assert.Equal(1, game.repeatableCounter);
    }

    [Theory]
    [InlineData(0f, 0.5f, "skateboard")]
    [InlineData(0.51f, 0.59f, "character")]
    [InlineData(0.61f, 0.79f, "trick")]
    [InlineData(0.81f, 1f, "location")]
    public void AfterTheFirstThreeTheDrawFollowsTheWeightBands(float _min, float _max, string _type)
    {
        // A won count of 3 skips the fixed order. The counter of 2 is below the limit that forces
        // a category.
        game.prizesWonCount = 3;
        game.repeatableCounter = 2;
        int locked = game.data.GetLockedCharacterCount() + game.data.GetLockedTrickCount() + game.data.GetLockedLocationCount();

        // The bands are below 0.5 for a board, 0.5 to 0.6 for a character, 0.6 to 0.8 for a trick
        // and above 0.8 for a location; the theory data stays clear of the band edges.
        SeedFirstDraw(_min, _max);
        VendingTests.Spin(false);

        Assert.EndsWith(" " + _type + "!", prize.prizeTypeText.text);
        bool board = _type == "skateboard";
        // A board raises the counter from 2 to 3 and unlocks nothing; any other prize resets the
        // counter to 0 and unlocks exactly one item.
        Assert.Equal(board ? 3 : 0, game.repeatableCounter);
        Assert.Equal(board ? locked : locked - 1, game.data.GetLockedCharacterCount() + game.data.GetLockedTrickCount() + game.data.GetLockedLocationCount());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AfterANonBoardPrizeTheNextIsABoardNewOrADuplicate(bool _owned)
    {
        game.prizesWonCount = 3;
        // A counter of 0 means the last prize was not a board, so this spin must give a board.
        game.repeatableCounter = 0;
        foreach (Data.Board b in game.data.boards) b.unlocked = _owned;

        VendingTests.Spin(false);

        Data.Board won = game.data.boards.Single(b => b.name == prize.prizeNameText.text);
        Assert.True(won.unlocked);
        // When all boards are already owned, the won board gains a duplicate, loses the "new"
        // wording and shows Upgrade Now.
        Assert.Equal(_owned ? 1 : 0, won.duplicates);
        Assert.Equal(_owned ? "You have received skateboard!" : "You have received new skateboard!", prize.prizeTypeText.text);
        Assert.Equal(_owned, prize.buttonUpgradeNow.activeSelf);
        Assert.Equal(1, game.repeatableCounter);
    }

    [Fact]
    public void FiveBoardsInARowForceALockedCategory()
    {
        game.prizesWonCount = 3;
        // Five boards in a row, with a draw in the board band, must still give a locked category;
        // since only characters remain locked, the prize is a character (4 locked become 3).
        game.repeatableCounter = 5;
        foreach (Data.Trick t in game.data.tricks) t.unlocked = true;
        foreach (Data.Location l in game.data.locations) l.unlocked = true;
        SeedFirstDraw(0f, 0.1f);

        VendingTests.Spin(false);

        Assert.Equal("You have received new character!", prize.prizeTypeText.text);
        Assert.Equal(3, game.data.GetLockedCharacterCount());
        Assert.Equal(0, game.repeatableCounter);
    }

    [Fact]
    public void ShowPresentsEachPrizeTypeAndCloseRemovesItsModel()
    {
        prize.Show(prizeType.Skateboard, "flipskater.iap.board08", true, false);
        Assert.Equal("Mystic", prize.prizeNameText.text);
        Assert.Equal("You have received new skateboard!", prize.prizeTypeText.text);
        GameObject model = prize.modelHolder.transform.GetChild(0).gameObject;
        Assert.Equal("Board08(Clone)", model.name);
        Assert.True(model.GetComponent<Rigidbody>().isKinematic);
        Assert.True(prize.buttonManage.activeSelf);
        prize.Close();
        Assert.Equal(0, prize.modelHolder.transform.childCount);
        Assert.False(prize.gameObject.activeSelf);

        prize.Show(prizeType.Character, "flipskater.iap.character02", true, false);
        model = prize.modelHolder.transform.GetChild(0).gameObject;
        Assert.Equal("CharM02(Clone)", model.name);
        Assert.Equal("You have received new character!", prize.prizeTypeText.text);
        Assert.Equal(1f, model.GetComponent<SkinnedMeshRenderer>().material.GetFloat("_RimLight"));
        Assert.Null(model.GetComponent<CapsuleCollider>());
        prize.Close();

        prize.Show(prizeType.Trick, "flipskater.iap.trick03", true, false);
        Animator pose = prize.modelHolder.transform.GetChild(0).GetComponent<Animator>();
        Assert.Equal("CharAce(Clone)", pose.gameObject.name);
        Assert.Equal("TricksAnimatorController", pose.runtimeAnimatorController.name);
        // Trick 03 sets the animator's trick parameter to 2, and speed 0 freezes the pose.
        Assert.Equal(2f, pose.GetFloat("trick"));
        Assert.Equal(0f, pose.speed);
        prize.Close();

        prize.Show(prizeType.Location, "flipskater.iap.location02", true, false);
        Assert.Equal("Lake Baikal", prize.prizeNameText.text);
        Assert.True(prize.contentImage.enabled);
        Assert.Equal("Icons/Locations/Location_icon_01", prize.contentImage.sprite.name);

        // A null id leaves the dialogue showing its error text instead of a prize.
        prize.Show(prizeType.Board, null, false, false);
        Assert.Equal("ERROR! Prize id is NULL!", prize.prizeTypeText.text);
    }

    [Fact]
    public void UpgradeNowOpensTheBoardScreenAtTheWonBoard()
    {
        Data.Board board = game.data.GetBoard("flipskater.iap.board08");
        board.unlocked = true;
        // An owned board with no duplicates shows Manage; with one duplicate it shows the upgrade
        // text and hides Manage.
        prize.Show(prizeType.Board, board.iap_id, false, false);
        Assert.True(prize.buttonManage.activeSelf);
        prize.Close();

        board.duplicates = 1;
        prize.Show(prizeType.Board, board.iap_id, false, false);
        Assert.Equal("Improve performance by upgrading your board!", prize.exraInfoText.text);
        Assert.False(prize.buttonManage.activeSelf);
        // Entering the Board state after Upgrade Now must open the board screen at the board that
        // was won.
        prize.ButtonUpgradeNow();
        game.gameUI.ChangeState(gameState.Board);
        Frames(2);
        Assert.Equal("Mystic", Get<UIBoard>().itemNameText.text);
    }
}
