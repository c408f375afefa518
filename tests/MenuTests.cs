/*
 * Checks the menu scene: credits that type themselves out and loop, the how-to-play pager, exit, a
 * clean start, and coming back to the menu from a game. Buttons are driven with "press <object>
 * <method>" commands, and results are read from UI texts or the "show" dump.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void CreditsTypeOutOneCharacterAtATimeLineAfterLineAndLoop()
    {
        Play.Start();
        Play.Run("wait 0.25");
        string first = Play.Text("Menu");
        // After 0.25 s only a part of the first credit line may be visible, more than one
        // character and fewer than ten.
        Assert.True(first.Length > 1 && first.Length < 10 && "A game of tafl".StartsWith(first), first);
        Play.Run("wait 2");
        Assert.StartsWith("Cod", Play.Text("Menu"));
        // By 6.25 s the credits have passed the line starting "Cod" and begun again from the
        // start.
        Play.Run("wait 4");
        Assert.StartsWith("A ", Play.Text("Menu"));
    }

    [Fact]
    public void HowToPlayPagesOnAndClosesAfterTheLastImage()
    {
        Play.Start();
        string opened = Play.Run("press Menu HowToPlay", "show");
        Assert.Contains("no ad is shown", opened);
        Assert.Contains("HowToPlayText1: How to play, page 1", opened);
        Assert.True(GameObject.Find("HowToPlayImage1").activeSelf);
        Assert.Contains("HowToPlayText2: How to play, page 2", Play.Run("press Menu NextButtonClick", "show"));
        Assert.NotNull(GameObject.Find("HowToPlayImage2"));
        Play.Run("press Menu NextButtonClick");
        // A Next press after the last page removes the whole window, not only the image.
        Assert.Null(GameObject.Find("HowToPlayWindow"));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Play.Start();
        string output = Play.Run("press Menu ExitButton", "show");
        Assert.True(Host.QuitRequested);
        Assert.DoesNotContain("Menu:", output);
    }

    [Fact]
    public void TheMenuSceneStartsWithoutErrors()
    {
        string output = Play.Start();
        Assert.Contains("(7.0, 1.0)", output);
        Assert.DoesNotContain("Error", output);
    }

    [Fact]
    public void BackToMenuReturnsToTheMenuScene()
    {
        Play.Start();
        Play.Run("press Menu SinglePlayerClick", "wait 0.1");
        string output = Play.Run("press MainCamera BackToMenuButton", "wait 0.3", "show");
        Assert.Contains("Menu: ", output);
        // No object tagged Gameboard may remain after leaving the game.
        Assert.Null(GameObject.FindWithTag("Gameboard"));
    }
}
