using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start's commands as a user types them, without real-time waits.</summary>
static class Play
{
    public static string Run(params string[] commands)
    {
        BlockingCollection<string> lines = new BlockingCollection<string>();
        foreach (string command in commands)
            lines.Add(command);
        lines.CompleteAdding();
        return Output(() => Program.Run(lines, false));
    }

    /// <summary>What the action prints, the game's log included.</summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>A fresh program at its menu, signed in as nobody, with a store of its own.</summary>
    public static string Start(string store = null)
    {
        Environment.SetEnvironmentVariable("GAMESPARKS_STORE", store ?? Path.GetTempFileName());
        Environment.SetEnvironmentVariable("FB_USER", null);
        ChallengeTurnTakenMessage.Listener = null;
        Program.Start();
        return Run("wait 0.1");
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    public static string Text(string name) => Find<Text>(name)?.text ?? Find<TextMesh>(name).text;
    public static GameManager Game => Find<GameManager>("MainCamera");
    public static Cell Cell(int x, int y) => Find<Gameboard>("Gameboard").GameboardCells[x, y];

    /// <summary>What `show` prints of the board, one string a row.</summary>
    public static string[] Board() => Run("show").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length == 11 && !l.Contains(':')).ToArray();

    /// <summary>Moves a piece by hand, keeping the cells in step, to set up a position.</summary>
    public static Gamepiece Put(int x, int y, int toX, int toY)
    {
        Cell from = Cell(x, y), to = Cell(toX, toY);
        Gamepiece piece = from.occupiedPiece.GetComponent<Gamepiece>();
        from.IsOccupied = false;
        from.occupiedPiece = null;
        to.IsOccupied = true;
        to.occupiedPiece = piece.gameObject;
        piece.CurrentCell = to;
        piece.transform.position = to.Position;
        return piece;
    }

    /// <summary>Signs this program's backend session in as another user, as that user's program does.</summary>
    public static void As(string user)
    {
        Environment.SetEnvironmentVariable("FB_USER", user);
        FB.LogInWithReadPermissions(null, result => { });
        new FacebookConnectRequest().SetAccessToken(AccessToken.CurrentAccessToken.TokenString).Send(null);
    }

    /// <summary>Lets the backend stand-in's poller tick (about once a second of real time).</summary>
    public static string Poll()
    {
        Thread.Sleep(1100);
        return Run("wait 0.1");
    }
}
