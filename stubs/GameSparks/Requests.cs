// Stand-in for the backend SDK's requests (GameSparks). Each is served by the backend stand-in in
// Backend.cs before Send returns, and the callback gets the answer.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;
using static GameSparks.Core.Backend;

namespace GameSparks.Api.Requests
{
    public abstract class GSRequest<TResponse> where TResponse : GSResponse, new()
    {
        internal virtual bool NeedsPlayer => true;

        internal abstract TResponse Serve(Store store, Player me);

        public void Send(Action<TResponse> callback)
        {
            TResponse response = Change((store, me) => me == null && NeedsPlayer ? Fail("authentication", "no player is signed in") : Serve(store, me));
            callback?.Invoke(response);
        }

        internal static TResponse Fail(string key, string error) => new TResponse { Errors = new GSData { { key, error } } };

        /// <summary>The challenge with this id, or why the signed-in player can't have it.</summary>
        internal static string FindChallenge(Store store, Player me, string id, out Challenge challenge)
        {
            challenge = store.Challenges.Find(c => c.Id == id);
            if (challenge == null)
                return "unknown challenge " + id;
            return StateFor(challenge, me.Id) == null ? "challenge " + id + " is not this player's" : null;
        }
    }

    public class FacebookConnectRequest : GSRequest<AuthenticationResponse>
    {
        string accessToken;

        public FacebookConnectRequest SetAccessToken(string token)
        {
            accessToken = token;
            return this;
        }

        // The player is always the one that the token's Facebook user has, created at first sign-in.
        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value) => this;
        public FacebookConnectRequest SetSwitchIfPossible(bool value) => this;

        internal override bool NeedsPlayer => false;

        internal override AuthenticationResponse Serve(Store store, Player me)
        {
            string[] parts = (accessToken ?? "").Split('|');
            if (parts.Length != 2 || parts[0] == "" || parts[1] == "")
                return Fail("accessToken", "not a Facebook access token");
            Player player = store.Players.Find(p => p.FacebookId == parts[0]);
            if (player == null)
                store.Players.Add(player = new Player { Id = NewId(), DisplayName = parts[1], FacebookId = parts[0] });
            player.LastSeen = DateTime.UtcNow;
            PlayerId = player.Id;
            return new AuthenticationResponse { DisplayName = player.DisplayName, UserId = player.Id };
        }
    }

    public class AccountDetailsRequest : GSRequest<AccountDetailsResponse>
    {
        internal override AccountDetailsResponse Serve(Store store, Player me) =>
            new AccountDetailsResponse { DisplayName = me.DisplayName, UserId = me.Id, ExternalIds = new GSData { { "FB", me.FacebookId } } };
    }

    /// <summary>Every other player is a friend here.</summary>
    public class ListGameFriendsRequest : GSRequest<ListGameFriendsResponse>
    {
        internal override ListGameFriendsResponse Serve(Store store, Player me)
        {
            ListGameFriendsResponse response = new ListGameFriendsResponse();
            foreach (Player player in store.Players.Where(p => p.Id != me.Id))
            {
                response.Friends.Add(new ListGameFriendsResponse._Player
                {
                    DisplayName = player.DisplayName,
                    Id = player.Id,
                    ExternalIds = new GSData { { "FB", player.FacebookId } },
                    Online = DateTime.UtcNow - player.LastSeen < OnlineWindow
                });
            }
            return response;
        }
    }

    public class CreateChallengeRequest : GSRequest<GSResponse>
    {
        string shortCode;
        DateTime endTime;
        List<string> users = new List<string>();

        public CreateChallengeRequest SetChallengeShortCode(string code)
        {
            shortCode = code;
            return this;
        }

        public CreateChallengeRequest SetEndTime(DateTime time)
        {
            endTime = time;
            return this;
        }

        public CreateChallengeRequest SetUsersToChallenge(List<string> userIds)
        {
            users = userIds;
            return this;
        }

        /// <summary>
        /// The text is ignored here, while GameSparks passes the challenge message on with the
        /// challenge to the challenged players.
        /// </summary>
        public CreateChallengeRequest SetChallengeMessage(string text) => this;

        internal override GSResponse Serve(Store store, Player me)
        {
            string unknown = users.FirstOrDefault(id => !store.Players.Exists(p => p.Id == id));
            if (users.Count == 0 || unknown != null)
                return Fail("usersToChallenge", "unknown player " + unknown);
            store.Challenges.Add(new Challenge
            {
                Id = NewId(),
                ShortCode = shortCode,
                ChallengerId = me.Id,
                State = "ISSUED",
                EndTime = endTime,
                Challenged = users.ToList(),
                Accepted = new List<string> { me.Id }
            });
            return new GSResponse();
        }
    }

    public class ListChallengeRequest : GSRequest<ListChallengeResponse>
    {
        string shortCode, state;
        long entryCount;

        public ListChallengeRequest SetShortCode(string code)
        {
            shortCode = code;
            return this;
        }

        public ListChallengeRequest SetState(string challengeState)
        {
            state = challengeState;
            return this;
        }

        public ListChallengeRequest SetEntryCount(long count)
        {
            entryCount = count;
            return this;
        }

        internal override ListChallengeResponse Serve(Store store, Player me) => new ListChallengeResponse
        {
            ChallengeInstances = store.Challenges.Where(c => c.ShortCode == shortCode && StateFor(c, me.Id) == state)
                .Take((int)entryCount).Select(c => ListChallengeResponse._Challenge.From(c, store)).ToList()
        };
    }

    /// <summary>Accepting and declining: only a challenge that the player has received and not answered.</summary>
    public abstract class ChallengeAnswerRequest<TRequest> : GSRequest<GSResponse> where TRequest : ChallengeAnswerRequest<TRequest>
    {
        string challengeId;

        public TRequest SetChallengeInstanceId(string id)
        {
            challengeId = id;
            return (TRequest)this;
        }

        internal abstract void Answer(Challenge challenge, Player me);

        internal override GSResponse Serve(Store store, Player me)
        {
            string error = FindChallenge(store, me, challengeId, out Challenge challenge);
            if (error == null && StateFor(challenge, me.Id) != "RECEIVED")
                error = "challenge " + challengeId + " is not waiting for this player's answer";
            if (error != null)
                return Fail("challengeInstanceId", error);
            Answer(challenge, me);
            return new GSResponse();
        }
    }

    public class AcceptChallengeRequest : ChallengeAnswerRequest<AcceptChallengeRequest>
    {
        /// <summary>
        /// The message is ignored here, while GameSparks passes it on with the acceptance to the
        /// other players in the challenge.
        /// </summary>
        public AcceptChallengeRequest SetMessage(string message) => this;

        /// <summary>The game starts once every challenged player has accepted.</summary>
        internal override void Answer(Challenge challenge, Player me)
        {
            challenge.Accepted.Add(me.Id);
            if (challenge.Challenged.All(challenge.Accepted.Contains))
                StartGame(challenge);
        }
    }

    public class DeclineChallengeRequest : ChallengeAnswerRequest<DeclineChallengeRequest>
    {
        internal override void Answer(Challenge challenge, Player me) => challenge.State = "DECLINED";
    }

    public class LogChallengeEventRequest : GSRequest<GSResponse>
    {
        string challengeId, eventKey;
        readonly GSData attributes = new GSData();

        public LogChallengeEventRequest SetChallengeInstanceId(string id)
        {
            challengeId = id;
            return this;
        }

        public LogChallengeEventRequest SetEventKey(string key)
        {
            eventKey = key;
            return this;
        }

        public LogChallengeEventRequest SetEventAttribute(string key, object value)
        {
            attributes[key] = value;
            return this;
        }

        /// <summary>"takeTurn" is taken only from the player to move; no captures are computed.</summary>
        internal override GSResponse Serve(Store store, Player me)
        {
            string error = FindChallenge(store, me, challengeId, out Challenge challenge);
            if (error == null && (challenge.State != "RUNNING" || challenge.NextPlayer != me.Id))
                error = "it is not this player's turn in challenge " + challengeId;
            if (error != null)
                return Fail("challengeInstanceId", error);
            if (eventKey != "takeTurn")
                return Fail("eventKey", "unknown event " + eventKey);
            TakeTurn(store, challenge, attributes.GetString("movedFrom"), attributes.GetString("movedTo"), attributes.GetInt("playerNumber"));
            return new GSResponse();
        }
    }

    public class GetChallengeRequest : GSRequest<GetChallengeResponse>
    {
        string challengeId;

        public GetChallengeRequest SetChallengeInstanceId(string id)
        {
            challengeId = id;
            return this;
        }

        internal override GetChallengeResponse Serve(Store store, Player me)
        {
            string error = FindChallenge(store, me, challengeId, out Challenge challenge);
            return error != null ? Fail("challengeInstanceId", error) : new GetChallengeResponse { Challenge = ListChallengeResponse._Challenge.From(challenge, store) };
        }
    }
}
