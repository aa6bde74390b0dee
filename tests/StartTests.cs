/*
 * Starts a new game, checks the home screen's start button, then clicks it and checks the level
 * select's title and counts.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsHomeThenTheLevelSelectWithItsClearCounts()
    {
        var game = new Game().Start();
        Assert.Contains("Canvas/HomeRoot/StartButton [button]", game.Screen);

        game.Run("click StartButton", "wait 1");
        // Read the screen once so every assertion below checks the same text.
        var screen = game.Screen;
        Assert.Contains("Canvas/LevelSelectRoot/Title: BASIC", screen);
        Assert.Contains("Canvas/LevelSelectRoot/ClearCount: 0/68", screen);
        Assert.Contains("LEVEL 10", screen);
        Assert.Contains("★     0/50", screen);
    }
}
