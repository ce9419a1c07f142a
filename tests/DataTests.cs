/*
 * Checks game.data directly: stat getters, weighted random picks, unlocking and resetting, and
 * loading saved values from PlayerPrefs. Each test sets fields or keys, then reads back through
 * the getters, using StartGame where loading is involved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    Data data { get { return game.data; } }

    // Fighter rides best at location 4 (+1 height, +1 acceleration); Will's two skills are set to riderLevel.
    [Theory]
    [InlineData(3, true, 4, 17.5f, 1.0f, 2, 2.4f, 1.6f)]
    [InlineData(3, false, 0, 16.5f, 0.8f, 1, 2.8f, 1.2f)]
    [InlineData(14, true, 4, 22.0f, 2.0f, 11, 0.6f, 3.2f)]
    [InlineData(-3, false, 0, 15.0f, 0.5f, 0, 3.0f, 1.0f)]
    public void StatTablesClampTheBoardsAndAddTheBoost(int level, bool boost, int location, float speed, float accel, int riderLevel, float delay, float multiplier)
    {
        // Any positive boost timer turns the boost on for the getters.
        game.performanceBoostTimer = boost ? 60f : 0f;
        data.selectedLocationId = location;
        Data.Board board = data.GetBoard(16);
        // Level 14 gives the same maximum as a top level (22.0 speed, 2.0 acceleration), and −3
        // the minimum (15.0, 0.5).
        board.height = board.acceleration = level;
        Data.Character rider = data.GetCharacter(1);
        rider.coincentration = rider.technique = riderLevel;

        Assert.Equal((speed, accel), (board.GetMaxSpeed(), board.GetAcceleration()));
        Assert.Equal((delay, multiplier), (rider.GetPickupDelay(), rider.GetScoreMultiplier()));
    }

    [Fact]
    public void RandomBoardPicksATierByItsShareThenAnyBoardInIt()
    {
        // A fixed seed makes the 20000 draws repeatable. The shares are held near 66 %, 25 %, 7 %
        // and 2 %, which sum to 100 %.
        Random.InitState(7);
        List<Data.Board> picks = Enumerable.Range(0, 20000).Select(_ => data.GetBoard(data.GetRandomBoard())).ToList();

        float Share(Data.Board.Type type) => picks.Count(b => b.type == type) / 20000f;
        Assert.InRange(Share(Data.Board.Type.Standard), 0.645f, 0.675f);
        Assert.InRange(Share(Data.Board.Type.Pro), 0.235f, 0.265f);
        Assert.InRange(Share(Data.Board.Type.Champion), 0.06f, 0.08f);
        Assert.InRange(Share(Data.Board.Type.Legend), 0.015f, 0.025f);
        // Owned boards are drawn too.
        Assert.Equal(data.boards.Count, picks.Distinct().Count());
    }

    [Fact]
    public void RandomLockedPicksTakeOnlyLockedItemsAndNoneAfterUnlockAll()
    {
        // Character 2 is unlocked first, so the random locked pick must skip it.
        data.GetCharacter(2).unlocked = true;
        for (int i = 0; i < 30; i++)
        {
            Assert.False(data.GetCharacter(data.GetRandomLockedCharacter()).unlocked);
            Assert.False(data.GetTrick(data.GetRandomLockedTrick()).unlocked);
            Assert.False(data.GetLocation(data.GetRandomLockedLocation()).unlocked);
        }

        data.UnlockAll();

        Assert.Null(data.GetRandomLockedCharacter());
        Assert.Null(data.GetRandomLockedTrick());
        Assert.Null(data.GetRandomLockedLocation());
        Assert.Equal(0, data.GetLockedBoardCount());
        Assert.Equal(data.tricks.Count, data.GetActiveTrickCount());
    }

    [Fact]
    public void ResetAllBringsBackTheDefaultsAndLeavesThePrefs()
    {
        data.UnlockAll();
        data.GetCharacter(1).technique = 7;
        data.GetLocation(0).highscore = 900;
        // Saved before the reset. ResetAll changes only the data in memory, so the prefs still
        // hold unlocked 1, technique 7 and highscore 900.
        game.SaveBase();

        data.ResetAll();

        Assert.False(data.GetCharacter(1).unlocked);
        Assert.Equal(1, data.GetCharacter(1).technique);
        Assert.Equal(0, data.GetLocation(0).highscore);
        Assert.Equal(1, data.GetActiveTrickCount());
        Assert.Equal((1, 7, 900), (PlayerPrefs.GetInt("ch1unlocked"), PlayerPrefs.GetInt("ch1technique"), PlayerPrefs.GetInt("lo0highscore")));
    }

    [Fact]
    public void LoadMatchesSavedSlotsById()
    {
        // Slot numbers lie past the board list: for each slot, its id key decides which board gets
        // that slot's values.
        int last = data.boards.Count + 7;
        foreach ((string key, int value) in new[] {
            ("bo" + last + "id", 24), ("bo" + last + "unlocked", 1), ("bo" + last + "height", 9),
            ("bo" + (last + 1) + "id", 23), ("bo" + (last + 1) + "unlocked", 1),
            ("lo0id", 0), ("lo0unlocked", 0), ("lo1id", 3), ("lo1unlocked", 1), ("lo1highscore", 77),
            ("ch0id", 2), ("ch0unlocked", 1), ("tr0id", 4), ("tr0unlocked", 1) })
            PlayerPrefs.SetInt(key, value);

        StartGame();

        Assert.Equal((true, 9), (data.GetBoard(24).unlocked, data.GetBoard(24).height));
        // The next slot, with id 23 and unlocked 1, must still leave board 23 locked.
        Assert.False(data.GetBoard(23).unlocked);
        // Location 0 stays unlocked even though its saved slot says 0.
        Assert.True(data.GetLocation(0).unlocked);
        Assert.Equal((true, 77), (data.GetLocation(3).unlocked, data.GetLocation(3).highscore));
        Assert.Equal((true, true), (data.GetCharacter(0).unlocked, data.GetCharacter(2).unlocked));
        // The trick stored with id 4 comes back unlocked but not activated.
        Assert.Equal((true, false), (data.GetTrick("flipskater.iap.trick05").unlocked, data.GetTrick("flipskater.iap.trick05").activated));
    }
}
