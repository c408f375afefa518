/*
 * Plays local two-player games through the program's command loop. Each test starts a fresh
 * program and store with Play.Start and opens the board with the menu's SinglePlayerClick. "click
 * x y" selects a piece or a target cell, and "wait s" lets game time pass so that moves and turn
 * changes finish. Play.Board reads the "show" dump back as rows, where the row index is y and the
 * character index is x. Positions come from real clicks, or from Play.Put, which moves a piece and
 * its cell bookkeeping without any turn logic.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LocalGameTests
{
    [Fact]
    public void TwoPlayersTakeTurnsAndAFlankedPieceIsCaptured()
    {
        Play.Start();
        Play.Run("press Menu SinglePlayerClick", "wait 0.1");
        string board = string.Join("", Play.Board());
        // A fresh board has 24 attackers, 12 defenders, the king on (5,5), and a '+' on each of
        // the four corners.
        Assert.Equal(24, board.Count(c => c == 'A'));
        Assert.Equal(12, board.Count(c => c == 'D'));
        Assert.Equal('K', Play.Board()[5][5]);
        Assert.Equal(4, board.Count(c => c == '+'));
        Assert.Equal("Attacker Turn", Play.Text("PlayerName"));

        Play.Run("click 5 3");
        // It is the attackers' turn, so the defender on (5,3) is given no moves.
        Assert.Empty(Play.Cell(5, 3).occupiedPiece.GetComponent<Gamepiece>().PossibleMoves);
        Play.Run("click 7 0");
        // Selecting the attacker on (7,0) paints its reachable cell (7,3) with Player2Color.
        Assert.Equal(Play.Game.Player2Color, Play.Cell(7, 3).GetComponent<MeshRenderer>().material.color);

        Play.Run("click 7 3", "wait 7");
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
        Assert.Equal("Player: 1\nTurn Number: 2", Play.Text("TextStats"));
        // Defender (5,7) to (8,7), attacker (7,3) to (6,3), then defender back to (8,8), which
        // puts attacker (6,3) beside defender (5,3).
        Play.Run("click 5 7", "click 8 7", "wait 7", "click 7 3", "click 6 3", "wait 7", "click 8 7", "click 8 8", "wait 7");
        Assert.Equal("A....DA...A", Play.Board()[3]);
        // Attacker (4,0) to (4,3) flanks defender (5,3) between (4,3) and (6,3), so row 3 loses
        // its D and row 0 loses the A at x=4.
        Play.Run("click 4 0", "click 4 3", "wait 14");
        Assert.Equal("+..A.AA...+", Play.Board()[0]);
        Assert.Equal("A...A.A...A", Play.Board()[3]);
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
    }

    [Fact]
    public void ClicksOnNothingOrWhileAMoveRunsAreIgnored()
    {
        Play.Start();
        Play.Run("press Menu SinglePlayerClick", "wait 0.1");
        Host.Click(new Vector3(1000, 1000, 0));
        Assert.DoesNotContain("Error", Play.Run("wait 0.1"));
        // The clicks on (3,0) and (3,1) come while the move from (5,1) to (2,1) is still running,
        // so only that one move happens and row 0 keeps all its attackers.
        Play.Run("click 5 1", "click 2 1", "wait 0.5", "click 3 0", "click 3 1", "wait 8");
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
        Assert.Equal("+..AAAAA..+", Play.Board()[0]);
    }

    [Fact]
    public void TheKingOnACornerWinsForTheDefenders()
    {
        Play.Start();
        Play.Run("press Menu SinglePlayerClick", "wait 0.1");
        // The king goes from the throne to (2,0) by hand, and its move to corner (0,0) is started
        // directly as a coroutine, bypassing click handling.
        Play.Put(5, 5, 2, 0);
        Play.Game.TurnPlayerNumber = 1;
        Play.Game.StartCoroutine(Play.Game.MoveGamepiece(Play.Cell(2, 0).occupiedPiece.GetComponent<Gamepiece>(), Play.Cell(0, 0)));
        Assert.Contains("WinText: Defender Wins!", Play.Run("wait 12", "show"));
    }

    [Fact]
    public void TheSurroundedKingWinsForTheAttackers()
    {
        Play.Start();
        Play.Run("press Menu SinglePlayerClick", "wait 0.1");
        // The king sits on (2,2) with attackers on (1,2), (2,1) and (3,2); the attacker from (6,0)
        // is placed on (2,7) and then moved to (2,3) to close the fourth side.
        Play.Put(5, 5, 2, 2);
        Play.Put(3, 0, 1, 2);
        Play.Put(4, 0, 2, 1);
        Play.Put(5, 1, 3, 2);
        Gamepiece attacker = Play.Put(6, 0, 2, 7);
        Play.Game.StartCoroutine(Play.Game.MoveGamepiece(attacker, Play.Cell(2, 3)));
        Assert.Contains("WinText: Attacker Wins!", Play.Run("wait 14", "show"));
    }

    [Fact]
    public void TheTurnTimerCountsTheCurrentTurnOnly()
    {
        Play.Start();
        Play.Run("press Menu SinglePlayerClick", "wait 4.5");
        Assert.Equal("5", Play.Text("TurnCounter"));
        Play.Run("click 5 1", "click 2 1", "wait 7");
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
        // The counter shown on the defenders' turn must be between 1 and 6, so it cannot include
        // the 4.5 s and the attackers' 7 s that came before it.
        int counted = int.Parse(Play.Text("TurnCounter"));
        Assert.InRange(counted, 1, 6);
        Play.Run("wait 2.5");
        Assert.InRange(int.Parse(Play.Text("TurnCounter")) - counted, 2, 3);
    }
}
