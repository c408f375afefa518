// Stand-in for the backend SDK (GameSparks): its data object, responses, message and the
// interfaces that src/GameSparks/Platforms implements. Only the members that the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Core
{
    /// <summary>Named values as the backend sends them: strings, numbers and string lists.</summary>
    public class GSData : Dictionary<string, object>
    {
        public string GetString(string key) => TryGetValue(key, out object value) ? value?.ToString() : null;
        public int? GetInt(string key) => TryGetValue(key, out object value) && value != null ? Convert.ToInt32(value) : null;
        public List<string> GetStringList(string key) => TryGetValue(key, out object value) ? value as List<string> : null;
        public string JSON => JsonSerializer.Serialize(this, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        public override string ToString() => JSON;
    }

    public interface IGameSparksTimer
    {
        void Initialize(int interval, Action callback);
        void Trigger();
        void Stop();
    }
}

namespace GameSparks.RT
{
    /// <summary>The real-time socket; nothing here opens one.</summary>
    public interface IGameSparksWebSocket
    {
    }
}

namespace GameSparks.Api.Responses
{
    public class GSResponse
    {
        public GSData Errors;
        public bool HasErrors => Errors != null;
    }

    public class AuthenticationResponse : GSResponse
    {
        public string DisplayName, UserId;
    }

    public class AccountDetailsResponse : GSResponse
    {
        public string DisplayName, UserId;
        public GSData ExternalIds;
    }

    public class ListGameFriendsResponse : GSResponse
    {
        public class _Player
        {
            public string DisplayName, Id;
            public GSData ExternalIds;
            public bool? Online;
        }

        public List<_Player> Friends = new List<_Player>();
    }

    public class ListChallengeResponse : GSResponse
    {
        public class _Challenge
        {
            public class _PlayerDetail
            {
                public string Id, Name;
                public GSData ExternalIds;
            }

            public string ChallengeId, NextPlayer;
            public _PlayerDetail Challenger;
            public List<_PlayerDetail> Accepted;
            public DateTime? ExpiryDate;
            public GSData ScriptData;

            internal static _Challenge From(Backend.Challenge challenge, Backend.Store store)
            {
                GSData scriptData = new GSData();
                if (challenge.KingCell != null)
                {
                    scriptData["attackerCells"] = challenge.AttackerCells;
                    scriptData["defenderCells"] = challenge.DefenderCells;
                    scriptData["kingCell"] = challenge.KingCell;
                }
                if (challenge.MovedFrom != null)
                {
                    scriptData["movedFrom"] = challenge.MovedFrom;
                    scriptData["movedTo"] = challenge.MovedTo;
                    scriptData["playerNumber"] = challenge.PlayerNumber;
                }
                Func<string, _PlayerDetail> detail = id =>
                {
                    Backend.Player player = store.Players.Find(p => p.Id == id);
                    return new _PlayerDetail { Id = id, Name = player.DisplayName, ExternalIds = new GSData { { "FB", player.FacebookId } } };
                };
                return new _Challenge
                {
                    ChallengeId = challenge.Id,
                    NextPlayer = challenge.NextPlayer,
                    Challenger = detail(challenge.ChallengerId),
                    Accepted = challenge.Accepted.Select(detail).ToList(),
                    ExpiryDate = challenge.EndTime,
                    ScriptData = scriptData
                };
            }
        }

        public List<_Challenge> ChallengeInstances = new List<_Challenge>();
    }

    public class GetChallengeResponse : GSResponse
    {
        public ListChallengeResponse._Challenge Challenge;
    }
}

namespace GameSparks.Api.Messages
{
    public class ChallengeTurnTakenMessage
    {
        /// <summary>Raised for each turn message that the signed-in player's program picks up.</summary>
        public static Action<ChallengeTurnTakenMessage> Listener;

        public ListChallengeResponse._Challenge Challenge;
    }
}
