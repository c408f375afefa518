// The start: plays the engine's part. It builds the scenes, loads the menu, runs frames at 60 a
// second and passes on the commands read from standard input (see README.md).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Input is read on a separate thread so that frames keep running while no line has arrived.
    /// The thread is a background one, so a ReadLine still blocked at quit does not keep the
    /// process alive.
    /// </summary>
    public static void Main()
    {
        // The engine is reset and the menu scene requested before any command can be taken, so the
        // first command already meets the menu.
        Start();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            // End of input closes the collection; once it is also empty, IsCompleted turns true
            // and Run leaves its loop.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // With realTime true, frames are paced to 60 a second; false runs them back to back with
        // no sleep.
        Run(lines, true);
    }

    /// <summary>A fresh engine with the menu scene loading.</summary>
    public static void Start()
    {
        Host.Reset();
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>Runs the commands as they come, one a frame, until quit or the end of input.</summary>
    public static void Run(BlockingCollection<string> lines, bool realTime)
    {
        // clock and frames together give the pacing at the end of the loop; waitFrames counts the
        // frames still to run before the next command is taken.
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        long frames = 0, waitFrames = 0;
        while (!Host.QuitRequested)
        {
            // While waiting, no line is taken but a frame still runs each pass. For "wait 1.5",
            // Math.Round(1.5 * 60) gives 90, so the frame of the wait command plus 90 more run
            // before the next line. A negative wait leaves waitFrames below zero, which counts as
            // no wait.
            if (waitFrames > 0)
                waitFrames--;
            else if (lines.TryTake(out string line))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // quit leaves at once, without running a further frame.
                if (words.Length > 0 && words[0] == "quit")
                    break;
                if (words.Length > 0 && words[0] == "wait")
                    waitFrames = (long)Math.Round(double.Parse(words[1]) * 60);
                else if (words.Length > 0)
                    Execute(words);
            }
            else if (lines.IsCompleted)
                break;
            // One frame runs on every pass, whether a command came or not.
            Host.RunFrame();
            frames++;
            // Frame N is due N * 1000 / 60 ms after the start: after 6 frames that is 100 ms, so
            // at 80 ms elapsed the loop sleeps 20. When behind, the sleep is 0 and the loop
            // catches up.
            if (realTime)
                Thread.Sleep(Math.Max(0, (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds)));
        }
    }

    /// <summary>
    /// Unknown words print the usage line. A missing argument or a non-number also prints it,
    /// through the catch; any other exception is not caught here.
    /// </summary>
    static void Execute(string[] words)
    {
        try
        {
            if (words[0] == "press")
                Press(words[1], words[2], words.Length > 3 ? int.Parse(words[3]) : 1);
            else if (words[0] == "click")
                Click(int.Parse(words[1]), int.Parse(words[2]));
            else if (words[0] == "show")
                Show();
            else
                Console.WriteLine("commands: press OBJECT METHOD [N], click X Y, wait SECONDS, show, quit");
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine("commands: press OBJECT METHOD [N], click X Y, wait SECONDS, show, quit");
        }
    }

    /// <summary>Calls public METHOD() on a component of the Nth active object named OBJECT, as a button's click does.</summary>
    static void Press(string objectName, string methodName, int n)
    {
        // n counts from 1, so Skip(n - 1) with n = 2 passes over the first match. An n of 0 or
        // less skips nothing and gives the first match.
        GameObject target = Host.SceneObjects().Where(o => o.name == objectName).Skip(n - 1).FirstOrDefault();
        // The component chosen is the first whose type has a public method of that name taking no
        // parameters.
        Component component = target == null ? null : Host.Components(target).FirstOrDefault(c => c.GetType().GetMethod(methodName, Type.EmptyTypes) != null);
        if (component == null)
        {
            Console.WriteLine("nothing to press: no active " + objectName + " number " + n + " with " + methodName + "()");
            return;
        }
        try
        {
            // An exception thrown inside the called method arrives wrapped in
            // TargetInvocationException; logging its inner exception reports the game's own error
            // and keeps the frame loop going.
            component.GetType().GetMethod(methodName, Type.EmptyTypes).Invoke(component, null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError(e.InnerException);
        }
    }

    /// <summary>
    /// x and y index GameboardCells, so a value outside the array throws IndexOutOfRangeException,
    /// which Execute turns into the usage line. The cell's ground coordinates x and z become the
    /// click's x and y, with 0 as the third.
    /// </summary>
    static void Click(int x, int y)
    {
        Cell cell = GameObject.FindWithTag("Gameboard").GetComponent<Gameboard>().GameboardCells[x, y];
        Host.Click(new Vector3(cell.Position.x, cell.Position.z, 0));
    }

    /// <summary>
    /// Each object's UI Text, or else its TextMesh, is printed with line breaks shown as " | ". The
    /// board follows as 11 rows (y) of 11 columns (x): K king, A a piece of player 2, D any other
    /// piece, + an empty winning cell, . an empty cell.
    /// </summary>
    static void Show()
    {
        foreach (GameObject gameObject in Host.SceneObjects())
        {
            string text = gameObject.GetComponent<Text>()?.text ?? gameObject.GetComponent<TextMesh>()?.text;
            if (text != null)
                Console.WriteLine(gameObject.name + ": " + text.Replace("\n", " | "));
        }
        GameObject board = GameObject.FindWithTag("Gameboard");
        // The menu scene has no board, so only the texts are printed there.
        if (board == null)
            return;
        Cell[,] cells = board.GetComponent<Gameboard>().GameboardCells;
        for (int y = 0; y < 11; y++)
        {
            char[] row = new char[11];
            for (int x = 0; x < 11; x++)
            {
                Cell cell = cells[x, y];
                // A cell marked occupied whose occupiedPiece is null is drawn as empty.
                Gamepiece piece = cell.IsOccupied && cell.occupiedPiece != null ? cell.occupiedPiece.GetComponent<Gamepiece>() : null;
                row[x] = piece == null ? (cell.WinningCell ? '+' : '.') : piece.IsKing ? 'K' : piece.PlayerNumber == 2 ? 'A' : 'D';
            }
            Console.WriteLine(new string(row));
        }
    }
}
