using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Platforms;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The local program is one player; the other player's part goes through the backend stand-in as that player.</summary>
public class OnlineTests
{
    static string SignIn(string user)
    {
        Environment.SetEnvironmentVariable("FB_USER", user);
        return Play.Run("press APIManager MultiPlayerClick", "wait 0.1");
    }

    internal static ListChallengeResponse List(string state)
    {
        ListChallengeResponse list = null;
        // Callers take index 0 of the result, which relies on there being only one challenge in
        // that state.
        new ListChallengeRequest().SetShortCode("tafl").SetState(state).SetEntryCount(50).Send(r => list = r);
        return list;
    }

    static void Challenge(string from, string to)
    {
        // Signing the target in first creates that player before the challenger lists friends, and
        // the challenger stays signed in afterwards.
        Play.As(to);
        Play.As(from);
        ListGameFriendsResponse friends = null;
        new ListGameFriendsRequest().Send(r => friends = r);
        // The target's id is found by display name among the challenger's game friends, and the
        // challenge expires two days from today.
        new CreateChallengeRequest().SetChallengeShortCode("tafl").SetEndTime(DateTime.Today.AddDays(2))
            .SetUsersToChallenge(friends.Friends.Where(f => f.DisplayName == to).Select(f => f.Id).ToList()).Send(null);
    }

    static void AcceptedChallenge()
    {
        Challenge("Ann Lee", "Bob Ray");
        Play.As("Bob Ray");
        // Bob accepts the first challenge he has received, and his session stays active.
        new AcceptChallengeRequest().SetChallengeInstanceId(List("RECEIVED").ChallengeInstances[0].ChallengeId).Send(null);
    }

    /// <summary>Ann challenges Bob and Bob accepts; Ann may make a first move; then the local program signs in as the user and opens the game.</summary>
    internal static string OpenGame(string user, string from = null, string to = null)
    {
        Play.Start();
        AcceptedChallenge();
        if (from != null)
        {
            Play.As("Ann Lee");
            // Player number 2 is the number the attacking side's moves use in these tests.
            TakeTurn(from, to, 2);
        }
        SignIn(user);
        // StartGame is pressed on the RunningGame row that the running-challenges list creates.
        return Play.Run("press Challenges GetRunningChallenges", "wait 0.1", "press RunningGame(Clone) StartGame", "wait 0.2");
    }

    internal static GSResponse TakeTurn(string from, string to, int playerNumber)
    {
        GSResponse response = null;
        // Both cells are sent as "x,y" strings. The full response, errors included, is returned so
        // callers can check refusals.
        new LogChallengeEventRequest().SetChallengeInstanceId(List("RUNNING").ChallengeInstances[0].ChallengeId).SetEventKey("takeTurn")
            .SetEventAttribute("movedFrom", from).SetEventAttribute("movedTo", to).SetEventAttribute("playerNumber", playerNumber).Send(r => response = r);
        return response;
    }

    [Fact]
    public void SigningInShowsThePlayerAndOpensTheOnlinePanel()
    {
        Play.Start();
        Assert.Contains("UserName: Ann Lee", SignIn("Ann Lee") + Play.Run("show"));
        Assert.Equal(12, UserManager.instance.UserID.Length);
        Assert.NotNull(GameObject.Find("OnlinePanel"));

        Play.Start();
        // Without a user the login fails with a warning, and the online panel is not shown.
        Assert.Contains("Warning: Facebook Login Failed:no Facebook user", SignIn(null));
        Assert.Null(GameObject.Find("OnlinePanel"));
    }

    [Fact]
    public void FriendsListEveryOtherPlayerAndOnlyOnlineOnesCanBeChallenged()
    {
        string store = Path.GetTempFileName();
        Play.Start(store);
        Play.As("Cy Fox");
        Play.As("Bob Ray");
        SignIn("Ann Lee");
        JsonNode data = JsonNode.Parse(File.ReadAllText(store));
        // Writing a fixed LastSeen for Cy before the friends list is fetched is what makes Cy's
        // challenge button disabled while Bob's stays enabled.
        data["Players"].AsArray().First(p => (string)p["DisplayName"] == "Cy Fox")["LastSeen"] = "2026-01-01T00:00:00Z";
        File.WriteAllText(store, data.ToJsonString());
        string output = Play.Run("press Friends GetFriends", "wait 0.1", "show");
        Assert.Contains("FriendName: Cy Fox", output);
        Assert.Contains("FriendName: Bob Ray", output);
        Assert.DoesNotContain("FriendName: Ann Lee", output);
        Assert.False(Play.Find<FriendEntry>("FriendEntry(Clone)").challengebutton.interactable);
        // The last FriendEntry row created is expected to be Bob's.
        Assert.True(Host.SceneObjects().Where(o => o.name == "FriendEntry(Clone)").Last().GetComponent<FriendEntry>().challengebutton.interactable);
    }

    [Fact]
    public void ChallengingAFriendSendsATaflChallengeEndingInTwoDays()
    {
        Play.Start();
        Play.As("Bob Ray");
        SignIn("Ann Lee");
        // Bob is the only other registered player, so the single FriendEntry row is his.
        Play.Run("press Friends GetFriends", "wait 0.1", "press FriendEntry(Clone) StartChallenge");
        Play.As("Bob Ray");
        ListChallengeResponse._Challenge challenge = List("RECEIVED").ChallengeInstances.Single();
        Assert.Equal("Ann Lee", challenge.Challenger.Name);
        Assert.Equal(DateTime.Today.AddDays(2), challenge.ExpiryDate);
    }

    [Fact]
    public void ReceivedChallengesAreListedWithChallengerAndExpiry()
    {
        Play.Start();
        Challenge("Bob Ray", "Ann Lee");
        SignIn("Ann Lee");
        string output = Play.Run("press Challenges GetChallengeInvites", "wait 0.1", "show");
        Assert.Contains("ChallengerName: Bob Ray", output);
        Assert.Contains("ExpiryMessage: Expires on " + DateTime.Today.AddDays(2), output);
        // The invite's fbid is expected to be the challenger's name in lower case with a dot.
        Assert.Equal("bob.ray", Play.Find<GameInvite>("GameInvite(Clone)").fbid);
    }

    [Fact]
    public void AcceptedAndDeclinedInvitesGoAndAGoneChallengeKeepsItsRow()
    {
        Play.Start();
        Challenge("Bob Ray", "Ann Lee");
        Challenge("Bob Ray", "Ann Lee");
        Challenge("Bob Ray", "Ann Lee");
        SignIn("Ann Lee");
        // Of three invites, one is accepted and one declined; both rows go, leaving one invite and
        // one running challenge.
        Play.Run("press Challenges GetChallengeInvites", "wait 0.1", "press GameInvite(Clone) AcceptChallenge", "press GameInvite(Clone) DeclineChallenge", "wait 0.1");
        Assert.Single(Play.Find<ChallengeManager>("Challenges").gameInvites);
        Assert.Single(List("RUNNING").ChallengeInstances);

        // Declining the last challenge outside the program makes its later Accept fail, and the
        // row is expected to stay.
        new DeclineChallengeRequest().SetChallengeInstanceId(Play.Find<GameInvite>("GameInvite(Clone)").challengeID).Send(null);
        Assert.Contains("is not waiting for this player's answer", Play.Run("press GameInvite(Clone) AcceptChallenge", "wait 0.1"));
        Assert.NotNull(GameObject.Find("GameInvite(Clone)"));
        Assert.Empty(List("RECEIVED").ChallengeInstances);
    }

    [Fact]
    public void TheBackendRefusesUnknownForeignOutOfTurnAndUnsignedRequests()
    {
        Play.Start();
        GSResponse response = null;
        // No sign-in has happened yet in this program.
        new AccountDetailsRequest().Send(r => response = r);
        Assert.Contains("no player is signed in", response.Errors.JSON);

        Challenge("Ann Lee", "Bob Ray");
        string challengeId = List("ISSUED").ChallengeInstances[0].ChallengeId;
        new AcceptChallengeRequest().SetChallengeInstanceId("gone").Send(r => response = r);
        Assert.Contains("unknown challenge gone", response.Errors.JSON);
        // Cy is neither the challenger nor the challenged player.
        Play.As("Cy Fox");
        new AcceptChallengeRequest().SetChallengeInstanceId(challengeId).Send(r => response = r);
        Assert.Contains("is not this player's", response.Errors.JSON);

        Play.As("Bob Ray");
        new AcceptChallengeRequest().SetChallengeInstanceId(challengeId).Send(r => response = r);
        Assert.False(response.HasErrors);
        // Bob (player 1) may not move first; Ann's move as player 2 succeeds, but her second move
        // in a row is refused.
        Assert.Contains("not this player's turn", TakeTurn("5,3", "2,3", 1).Errors.JSON);
        Play.As("Ann Lee");
        Assert.False(TakeTurn("5,1", "2,1", 2).HasErrors);
        Assert.Contains("not this player's turn", TakeTurn("2,1", "2,2", 2).Errors.JSON);
    }

    [Fact]
    public void TheTimerFiresOnceAnIntervalCarriesTheRemainderAndStopsEvenFromItsCallback()
    {
        // UnityTimer is first fed elapsed amounts by hand, then driven by TimerController after
        // short real sleeps.
        TimerController controller = new TimerController();
        UnityTimer timer = new UnityTimer();
        int fired = 0;
        timer.SetController(controller);
        timer.Initialize(100, () => fired++);
        // 250 against an interval of 100 fires once and carries 150; the next Update(0) uses 100
        // of that and fires, leaving 50, which is too little for a third.
        timer.Update(250);
        Assert.Equal(1, fired);
        timer.Update(0);
        Assert.Equal(2, fired);
        timer.Update(0);
        Assert.Equal(2, fired);

        controller.Initialize();
        System.Threading.Thread.Sleep(2);
        controller.Update();
        Assert.Equal(3, fired);
        // Once stopped, the timer fires neither from the controller nor from a direct Update of
        // 1000.
        timer.Stop();
        System.Threading.Thread.Sleep(2);
        controller.Update();
        timer.Update(1000);
        Assert.Equal(3, fired);

        UnityTimer first = new UnityTimer(), second = new UnityTimer();
        first.SetController(controller);
        second.SetController(controller);
        // The first timer stops itself inside its own callback, so over two controller updates it
        // fires once and the second timer fires twice, taking the count from 3 to 6.
        first.Initialize(0, () => { fired++; first.Stop(); });
        second.Initialize(0, () => fired++);
        System.Threading.Thread.Sleep(2);
        controller.Update();
        System.Threading.Thread.Sleep(2);
        controller.Update();
        Assert.Equal(6, fired);
    }

    [Fact]
    public void RunningGamesShowWhoseTurnItIs()
    {
        string store = Path.GetTempFileName();
        Play.Start(store);
        AcceptedChallenge();
        Play.Run("press Menu SinglePlayerClick", "wait 0.1", "press MainCamera BackToMenuButton", "wait 0.1");
        SignIn("Ann Lee");
        string output = Play.Run("press Challenges GetRunningChallenges", "wait 0.1", "show");
        // Ann, who sent the challenge, has the first turn, so her row reads "Your turn" and its
        // Play button is enabled.
        Assert.Contains("ChallengeLabel: Ann vs Bob", output);
        Assert.Contains("StatusLabel: Your turn", output);
        Assert.True(Play.Find<RunningGame>("RunningGame(Clone)").playButton.interactable);

        // Restarting on the same store keeps the challenge, so Bob sees Ann's turn with Play
        // disabled.
        Play.Start(store);
        SignIn("Bob Ray");
        Assert.Contains("StatusLabel: Ann's turn!", Play.Run("press Challenges GetRunningChallenges", "wait 0.1", "show"));
        Assert.False(Play.Find<RunningGame>("RunningGame(Clone)").playButton.interactable);
    }
}
