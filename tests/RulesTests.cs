/*
 * Checks capture and movement rules on a local board. Pieces are rearranged with Play.Put, and
 * GameManager.CheckForCapture or Gamepiece.FindPossibleMoves is called directly, so no turn or
 * animation runs. CheckForCapture returns null when nothing is taken, and otherwise a list whose
 * length the tests check. DeserializeData is checked for reading "x,y" strings.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    static void LocalGame()
    {
        Play.Start();
        Play.Run("press Menu SinglePlayerClick", "wait 0.1");
    }

    [Fact]
    public void AnOrdinaryPieceIsCapturedWhenFlankedOnOneAxisOrAgainstACorner()
    {
        LocalGame();
        // A defender on (2,2) with one attacker above it on (2,1) is safe; an attacker below on
        // (2,3) flanks it vertically, giving two entries.
        Gamepiece defender = Play.Put(5, 3, 2, 2);
        Play.Put(5, 1, 2, 1);
        Assert.Null(Play.Game.CheckForCapture(defender));
        Play.Put(4, 0, 2, 3);
        Assert.Equal(2, Play.Game.CheckForCapture(defender).Count);

        // Moving the lower attacker to (3,2) leaves an L shape, which is no flank; (1,2) then
        // completes a horizontal pair.
        Play.Put(2, 3, 3, 2);
        Assert.Null(Play.Game.CheckForCapture(defender));
        Play.Put(3, 0, 1, 2);
        Assert.NotNull(Play.Game.CheckForCapture(defender));

        // A piece on (1,0) beside corner (0,0) is taken by one attacker on (2,0), with the corner
        // as the second side; the same holds for (0,1) with (0,2).
        Gamepiece beside = Play.Put(4, 4, 1, 0);
        Assert.Null(Play.Game.CheckForCapture(beside));
        Play.Put(5, 0, 2, 0);
        Assert.NotNull(Play.Game.CheckForCapture(beside));
        Gamepiece below = Play.Put(4, 6, 0, 1);
        Assert.Null(Play.Game.CheckForCapture(below));
        Play.Put(6, 0, 0, 2);
        Assert.NotNull(Play.Game.CheckForCapture(below));
    }

    [Fact]
    public void TheKingNeedsFourEnemiesOrThreeAndTheThrone()
    {
        LocalGame();
        // The king on (2,2) with three attackers around it survives; the fourth, on (3,2),
        // captures it with four entries.
        Gamepiece king = Play.Put(5, 5, 2, 2);
        Play.Put(5, 1, 2, 1);
        Play.Put(4, 0, 2, 3);
        Play.Put(3, 0, 1, 2);
        Assert.Null(Play.Game.CheckForCapture(king));
        Play.Put(6, 0, 3, 2);
        Assert.Equal(4, Play.Game.CheckForCapture(king).Count);

        // The king is moved to (5,4) beside the now empty throne (5,5); attackers on (5,3), (4,4)
        // and (6,4) together with the throne capture it with three entries.
        Play.Put(5, 4, 8, 8);
        Play.Put(2, 2, 5, 4);
        Play.Put(2, 1, 5, 3);
        Play.Put(1, 2, 4, 4);
        Assert.Null(Play.Game.CheckForCapture(king));
        Play.Put(3, 2, 6, 4);
        Assert.Equal(3, Play.Game.CheckForCapture(king).Count);
    }

    [Fact]
    public void MovesStopAtPiecesAndTheThroneAndAttackersStayOffCorners()
    {
        LocalGame();
        Gamepiece attacker = Play.Cell(3, 0).occupiedPiece.GetComponent<Gamepiece>();
        // The attacker on (3,0) reaches (3,4) down its column but stops before (3,5); along row 0
        // it reaches (1,0) but not corner (0,0).
        Vector2[] moves = attacker.FindPossibleMoves(new Vector2(3, 0), Color.white).Select(c => c.CellID).ToArray();
        Assert.Contains(new Vector2(3, 4), moves);
        Assert.DoesNotContain(new Vector2(3, 5), moves);
        Assert.Contains(new Vector2(1, 0), moves);
        Assert.DoesNotContain(new Vector2(0, 0), moves);

        // The piece from (4,6), placed on (2,0), may enter corner (0,0).
        Assert.Contains(new Vector2(0, 0), Play.Put(4, 6, 2, 0).FindPossibleMoves(new Vector2(2, 0), Color.white).Select(c => c.CellID));

        // With the king and the pieces on (5,6) and (5,7) moved away, the attacker on (5,8)
        // reaches (5,6) but not the empty throne (5,5).
        Play.Put(5, 5, 9, 9);
        Play.Put(5, 6, 8, 8);
        Play.Put(5, 7, 7, 8);
        Gamepiece walker = Play.Put(5, 9, 5, 8);
        moves = walker.FindPossibleMoves(new Vector2(5, 8), Color.white).Select(c => c.CellID).ToArray();
        Assert.Contains(new Vector2(5, 6), moves);
        Assert.DoesNotContain(new Vector2(5, 5), moves);
    }

    [Fact]
    public void DeserializeDataReadsXYPairs()
    {
        // Each string is split on its comma into x then y; "7" has no y part and throws
        // IndexOutOfRangeException.
        Assert.Equal(new[] { new Vector2(5, 1), new Vector2(10, 0) }, APIManager.DeserializeData(new[] { "5,1", "10,0" }));
        Assert.Throws<System.IndexOutOfRangeException>(() => APIManager.DeserializeData(new[] { "7" }));
    }
}
