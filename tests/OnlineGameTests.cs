using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using Xunit;

public class OnlineGameTests
{
    [Fact]
    public void OpeningAGameLoadsItsStoredLayoutAndGivesThePlayerToMoveItsSide()
    {
        // Ann's stored move from (5,1) to (2,1), sent as player 2, must show up in row 1 and leave
        // Bob on the defenders' turn.
        OnlineTests.OpenGame("Bob Ray", "5,1", "2,1");
        Assert.Equal(3, PlayerPrefs.GetInt("GameMode"));
        Assert.Equal("..A........", Play.Board()[1]);
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
        Play.Run("click 5 3");
        Assert.NotEmpty(Play.Cell(5, 3).occupiedPiece.GetComponent<Gamepiece>().PossibleMoves);
        Play.Run("press MainCamera BackToMenuButton", "wait 0.1");
        // Going back to the menu must clear the turn listener.
        Assert.Null(ChallengeTurnTakenMessage.Listener);
    }

    [Fact]
    public void AMoveIsSentAndItsOwnMessageShowsTheWaitingScreen()
    {
        OnlineTests.OpenGame("Ann Lee");
        Assert.Equal("Attacker Turn", Play.Text("PlayerName"));
        // The move is logged as sent; after a poll its own message comes back, and since it is
        // this player's move the waiting screen appears.
        Assert.Contains("sent turn data", Play.Run("click 5 1", "click 2 1", "wait 7"));
        Play.Poll();
        Assert.True(GameObject.Find("WaitingScreen") != null);

        Play.As("Bob Ray");
        ListChallengeResponse._Challenge challenge = OnlineTests.List("RUNNING").ChallengeInstances[0];
        Assert.Equal("5,1", challenge.ScriptData.GetString("movedFrom"));
        Assert.Equal("2,1", challenge.ScriptData.GetString("movedTo"));
        Assert.Equal(2, challenge.ScriptData.GetInt("playerNumber"));
        // After Ann's move, NextPlayer is the second accepted player.
        Assert.Equal(challenge.Accepted[1].Id, challenge.NextPlayer);
        // attackerCells holds the attackers' positions after the move, so it includes the new cell
        // and drops the old one.
        Assert.Contains("2,1", challenge.ScriptData.GetStringList("attackerCells"));
        Assert.DoesNotContain("5,1", challenge.ScriptData.GetStringList("attackerCells"));
    }

    [Fact]
    public void TheOpponentsMoveIsWalkedAndTheTurnPasses()
    {
        OnlineTests.OpenGame("Bob Ray");
        Assert.Equal("Attacker Turn", Play.Text("PlayerName"));
        Play.As("Ann Lee");
        OnlineTests.TakeTurn("5,1", "2,1", 2);
        Play.As("Bob Ray");
        Play.Poll();
        Play.Run("wait 7");
        Assert.Equal("..A........", Play.Board()[1]);
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
        Play.Run("click 5 3");
        Assert.NotEmpty(Play.Cell(5, 3).occupiedPiece.GetComponent<Gamepiece>().PossibleMoves);
    }

    [Fact]
    public void RefreshAppliesAMissedTurnOnce()
    {
        OnlineTests.OpenGame("Bob Ray");
        Play.As("Ann Lee");
        OnlineTests.TakeTurn("5,1", "2,1", 2);
        Play.As("Bob Ray");
        System.Action<ChallengeTurnTakenMessage> listener = ChallengeTurnTakenMessage.Listener;
        // With the listener detached for one poll, the game misses the message, and row 1 keeps
        // its original attacker until Refresh reloads the turn.
        ChallengeTurnTakenMessage.Listener = null;
        Play.Poll();
        ChallengeTurnTakenMessage.Listener = listener;
        Assert.Equal(".....A.....", Play.Board()[1]);

        Play.Run("press MainCamera RefreshButton", "wait 10");
        Assert.Equal("..A........", Play.Board()[1]);
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
        // A second Refresh sees the same move again and reports it as ignored, without changing
        // the turn.
        Assert.Contains("ignored turn data: 5,1 to 2,1", Play.Run("press MainCamera RefreshButton", "wait 4"));
        Assert.Equal("Defender Turn", Play.Text("PlayerName"));
    }

    [Fact]
    public void TurnDataThatDoesNotFitTheBoardIsIgnored()
    {
        OnlineTests.OpenGame("Bob Ray");
        string before = string.Join("\n", Play.Board());
        // The cases are a non-numeric coordinate, an empty start cell (2,2), an occupied target
        // (5,0), and the defender on (5,3) moved under player number 2.
        foreach (string[] move in new[] { new[] { "x,1", "2,1" }, new[] { "2,2", "2,3" }, new[] { "5,1", "5,0" }, new[] { "5,3", "2,3" } })
        {
            GSData turn = new GSData { { "movedFrom", move[0] }, { "movedTo", move[1] }, { "playerNumber", 2 } };
            // The registered listener is called directly with a hand-made message, so no backend
            // round trip is involved.
            string output = Play.Output(() => ChallengeTurnTakenMessage.Listener(new ChallengeTurnTakenMessage { Challenge = new ListChallengeResponse._Challenge { ScriptData = turn } }));
            Assert.Contains("ignored turn data: " + move[0] + " to " + move[1], output);
        }
        Play.Run("wait 3");
        // After the wait, every row must match the board from before the four messages.
        Assert.Equal(before, string.Join("\n", Play.Board()));
    }
}
