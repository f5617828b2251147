using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program's scene 0 afresh for a test, with its own save folder and a fixed seed, and
/// keeps what the game prints.
/// </summary>
public static class Game
{
    public const string Seen = "{\"hasSeenTuto\":true}";
    public static StringWriter Output;

    public static void Launch(string save = null, int seed = 1)
    {
        Scenes.Register();
        Engine.dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Engine.dataPath);
        if (save != null)
        {
            File.WriteAllText(SavePath, save);
        }
        TutoManager.hasBeenSeen = false;
        UnityEngine.Random.InitState(seed);
        Output = new StringWriter();
        Console.SetOut(Output);
        Engine.Start(0);
        Engine.Run(0.1f);
    }

    public static string SavePath
    {
        get { return Path.Combine(Engine.dataPath, "playerInfo.dat"); }
    }

    public static Save Saved
    {
        get { return JsonUtility.FromJson<Save>(File.ReadAllText(SavePath)); }
    }

    public static Player Player
    {
        get { return CellManager.instance.mainPlayer != null ? CellManager.instance.mainPlayer.GetComponent<Player>() : null; }
    }

    public static void Play(string nickname)
    {
        Host.Execute("type " + nickname);
        Host.Execute("click GameManager.StartGame");
        Engine.Run(0.6f);
    }

    /// <summary>Leaves that many bots on the map (0 for none), as a smaller nbBot would.</summary>
    public static void Bots(int count)
    {
        GameManager.instance.nbBot = count + 1;
        GameManager.instance.RestartMap();
    }

    public static T Find<T>()
    {
        return Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public static GameObject Ui(string name)
    {
        return GameObject.Find(name);
    }

    public static void RunUntil(Func<bool> done, float seconds = 10f)
    {
        for (float t = 0f; t < seconds && !done(); t += Engine.step)
        {
            Engine.Frame();
        }
        Assert.True(done(), "not reached in " + seconds + " s");
    }

    /// <summary>Runs until the player's head heads for that cell, relative to its start cell.</summary>
    public static void HeadFor(int dx, int dy, CellCoord start)
    {
        RunUntil(() =>
        {
            CellCoord head = CellManager.instance.ConvertIDToCellCoord(Player.currentCellId);
            return head.x == start.x + dx && head.y == start.y + dy;
        });
    }

    /// <summary>The centre of the player's base.</summary>
    public static CellCoord Start()
    {
        CellCoord centre = new CellCoord();
        centre.x = (int) Player.ownedCells.Average(c => c.x);
        centre.y = (int) Player.ownedCells.Average(c => c.y);
        return centre;
    }

    /// <summary>Steers the player down until it dies, and returns it.</summary>
    public static Player RunDownToDeath()
    {
        Player player = Player;
        Host.Execute("key DownArrow");
        RunUntil(() => player.died, 20f);
        return player;
    }

    /// <summary>Runs until the player has died and the game has ended.</summary>
    public static void Die()
    {
        RunDownToDeath();
        RunUntil(() => Player == null, 20f);
        Engine.Run(1.5f);
    }
}
