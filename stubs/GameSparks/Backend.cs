// Stand-in for the hosted game backend (GameSparks). It keeps players, challenges and messages in
// one JSON file (setting GAMESPARKS_STORE; default a file in the temp folder), so that two running
// copies of the game, signed in as two users, play each other. Each request locks the file, reads
// it, applies its rule and writes it back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;

namespace GameSparks.Core
{
    public static class Backend
    {
        internal class Player
        {
            public string Id, DisplayName, FacebookId;
            public DateTime LastSeen;
        }

        internal class Challenge
        {
            public string Id, ShortCode, ChallengerId, State, NextPlayer, MovedFrom, MovedTo;
            public int? PlayerNumber;
            public DateTime EndTime;
            public List<string> Challenged, Accepted, AttackerCells, DefenderCells, KingCell;
        }

        internal class Message
        {
            public string PlayerId;
            public Challenge Challenge;
        }

        internal class Store
        {
            public List<Player> Players = new List<Player>();
            public List<Challenge> Challenges = new List<Challenge>();
            public List<Message> Messages = new List<Message>();
        }

        /// <summary>A player counts as online when the program was seen this recently.</summary>
        internal static readonly TimeSpan OnlineWindow = TimeSpan.FromSeconds(5);

        // The board's starting layout, as the game lays it out, given to each game that starts.
        static readonly string Attackers = "3,0 4,0 5,0 6,0 7,0 5,1 0,3 0,4 0,5 0,6 0,7 1,5 10,3 10,4 10,5 10,6 10,7 9,5 3,10 4,10 5,10 6,10 7,10 5,9";
        static readonly string Defenders = "5,3 4,4 5,4 6,4 3,5 4,5 6,5 7,5 4,6 5,6 6,6 5,7";
        static readonly string King = "5,5";

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>The player signed in on this program.</summary>
        internal static string PlayerId;

        static string StorePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAMESPARKS_STORE");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "gamesparks-store.json") : path;
            }
        }

        internal static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>Runs one request against the stored data; the signed-in player is marked as seen.</summary>
        internal static T Change<T>(Func<Store, Player, T> change)
        {
            using (FileStream file = Open())
            {
                Store store = file.Length == 0 ? new Store() : JsonSerializer.Deserialize<Store>(file, json);
                Player me = store.Players.Find(p => p.Id == PlayerId);
                if (me != null)
                    me.LastSeen = DateTime.UtcNow;
                T result = change(store, me);
                file.SetLength(0);
                file.Position = 0;
                JsonSerializer.Serialize(file, store, json);
                return result;
            }
        }

        static FileStream Open()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(StorePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 500)
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>RECEIVED for a challenged player who has not answered yet, else the challenge's state; null when not the player's.</summary>
        internal static string StateFor(Challenge challenge, string playerId)
        {
            if (challenge.ChallengerId != playerId && !challenge.Challenged.Contains(playerId))
                return null;
            if (challenge.State == "ISSUED" && challenge.Challenged.Contains(playerId) && !challenge.Accepted.Contains(playerId))
                return "RECEIVED";
            return challenge.State;
        }

        internal static void StartGame(Challenge challenge)
        {
            challenge.State = "RUNNING";
            // Attackers move first, and the challenger attacks.
            challenge.NextPlayer = challenge.ChallengerId;
            challenge.AttackerCells = Attackers.Split(' ').ToList();
            challenge.DefenderCells = Defenders.Split(' ').ToList();
            challenge.KingCell = King.Split(' ').ToList();
        }

        /// <summary>Records a move, moves the piece's entry in the stored layout and tells both players.</summary>
        internal static void TakeTurn(Store store, Challenge challenge, string movedFrom, string movedTo, int? playerNumber)
        {
            challenge.MovedFrom = movedFrom;
            challenge.MovedTo = movedTo;
            challenge.PlayerNumber = playerNumber;
            foreach (List<string> cells in new[] { challenge.AttackerCells, challenge.DefenderCells, challenge.KingCell })
            {
                int index = cells.IndexOf(movedFrom);
                if (index >= 0)
                    cells[index] = movedTo;
            }
            challenge.NextPlayer = challenge.Accepted.First(id => id != challenge.NextPlayer);
            foreach (string playerId in challenge.Accepted)
                store.Messages.Add(new Message { PlayerId = playerId, Challenge = challenge });
        }

        /// <summary>Takes the signed-in player's waiting messages out of the store.</summary>
        internal static List<ChallengeTurnTakenMessage> TakeMessages() => Change((store, me) =>
        {
            List<Message> mine = store.Messages.FindAll(m => me != null && m.PlayerId == me.Id);
            store.Messages.RemoveAll(mine.Contains);
            return mine.Select(m => new ChallengeTurnTakenMessage { Challenge = ListChallengeResponse._Challenge.From(m.Challenge, store) }).ToList();
        });
    }
}
