/*
 * Checks a newly started game: it opens at the main menu with five characters, Miami selected, the
 * Los Angeles environment loaded and the piñata timer showing ready.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TheGameStartsAtTheMainMenuWithTheDefaultCatalogue()
    {
        Assert.Equal(gameState.MainMenu, GameState.currentGameState);
        Assert.True(game.gameUI.UIMainMenu.activeInHierarchy);
        Assert.Equal(5, game.data.characters.Count);
        Assert.Equal("Miami", game.data.GetLocation(game.data.selectedLocationId).name);
        Assert.Equal("READY!", Find("pinataTimerText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("LosAngelesHolder(Clone)", game.environment.name);
    }
}
