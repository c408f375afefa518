/*
 * Starts a game against the computer from the menu, then checks a board row, the turn label and
 * the turn count, first after the computer's opening move and again after its reply to two
 * defender clicks.
 */
using Xunit;

public class AITests
{
    [Fact]
    public void TheComputerOpensAndAnswersTheDefendersMoves()
    {
        Play.Start();
        Play.Run("press Menu AIPlayerClick", "wait 8");
        Assert.Equal("..A........", Play.Board()[1]);
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));

        Play.Run("click 3 0");
        Assert.Empty(Play.Cell(3, 0).occupiedPiece.GetComponent<Gamepiece>().PossibleMoves);
        string output = Play.Run("click 5 3", "click 2 3", "wait 20");
        Assert.Contains("Best Move: (1.0, 3.0) with gamepiece at: (0.0, 3.0)", output);
        Assert.Equal(".AD.......A", Play.Board()[3]);
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
        Assert.Equal(4, Play.Game.TurnNumber);
    }
}
