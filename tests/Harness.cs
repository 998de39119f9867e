using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The server stand-in, started once in-process on a free port.</summary>
public static class Server
{
    static string url;
    public static string Url => url ??= GameServer.ContentServer.Start(0).Urls.First();
}

/// <summary>A clean engine, a temporary saves folder, the player's main scene, and its commands.</summary>
public class Play
{
    public readonly string Saves;

    /// <summary>Starts the player; save (if any) is written first as the game's save file; web requests go to the server stand-in unless offline.</summary>
    public Play(string save = null, string fbUser = "", bool offline = false, string saves = null)
    {
        Saves = saves ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Host.Reset();
        foreach (var f in typeof(GameControlScript).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (!f.IsLiteral && !f.IsInitOnly && !f.FieldType.IsValueType && !f.FieldType.IsGenericType) f.SetValue(null, null);
        Directory.CreateDirectory(Saves);
        if (save != null) File.WriteAllText(Path.Combine(Saves, "gamedata.json"), save);
        Environment.SetEnvironmentVariable("GAME_SAVES", Saves);
        Environment.SetEnvironmentVariable("GAME_FB_USER", fbUser);
        Environment.SetEnvironmentVariable("GAME_WEB_ROUTE", offline ? "http://127.0.0.1:9" : Server.Url);
        Program.Start();
    }

    /// <summary>What the run writes to standard output (the engine's log).</summary>
    public static string Capture(Action run)
    {
        var log = new StringWriter();
        var standard = Console.Out;
        Console.SetOut(log);
        try { run(); } finally { Console.SetOut(standard); }
        return log.ToString();
    }

    public static Transform Find(string name) => GameObject.Find(name)?.transform;
    public static GameControlScript G => GameControlScript.instance;
    public string Do(params string[] commands) => string.Join("\n", commands.Select(Program.Run));
    public static string Text(string name) => GameObject.Find(name)?.GetComponent<TMP_Text>()?.text ?? GameObject.Find(name)?.GetComponent<UnityEngine.UI.Text>()?.text;
    public static bool Active(string name) => GameObject.Find(name) != null;
    public string SaveFile => File.ReadAllText(Path.Combine(Saves, "gamedata.json"));

    /// <summary>A save at a level with some coins, welcome bonus taken, last login today.</summary>
    public static string SaveAt(int level, int coins = 500, int lastLevel = 0) =>
        $"{{\"CURRENT_LEVEL\":{level},\"LAST_LEVEL\":{Math.Max(level, lastLevel)},\"FIRST_LOAD\":true,\"REMAINING_HINTS\":{coins},\"LAST_LOGIN_DATE_TIME\":\"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ss}\"}}";

    /// <summary>Opens the level as its level button does and closes the help.</summary>
    public void Open(int level)
    {
        G.PlayLevel(level);
        Do("wait 2");
        if (G.dialogs[1].gameObject.activeSelf) Do("click btnHelpClose");
    }

    public static string Letter(Transform tile) => tile.GetChild(0).tag == "Black" ? "*" : tile.GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
    /// <summary>The board's playable tiles.</summary>
    public static List<Transform> Tiles => GameObject.Find("GemsParent").transform.Cast<Transform>().Where(t => t.tag != "TopGem").ToList();

    /// <summary>Tile names along adjacent tiles that spell the word, or null.</summary>
    public static string[] PathOf(string word)
    {
        var tiles = Tiles;
        List<Transform> Walk(List<Transform> path)
        {
            if (path.Count == word.Length) return path;
            foreach (var t in tiles.Where(t => !path.Contains(t) && (Letter(t) == word[path.Count].ToString() || Letter(t) == "*")))
            {
                if (path.Count > 0)
                {
                    Vector3 a = path[^1].position, b = t.position;
                    if (Vector3.Distance(new Vector3(a.x, a.y), new Vector3(b.x, b.y)) > t.GetComponent<Renderer>().bounds.size.y + 0.1f) continue;
                }
                var found = Walk(path.Append(t).ToList());
                if (found != null) return found;
            }
            return null;
        }
        return Walk(new List<Transform>())?.Select(t => t.name).ToArray();
    }

    /// <summary>A path that spells the word, replacing the tiles until there is one.</summary>
    public string[] Ensure(string word)
    {
        for (int i = 0; i < 20; i++)
        {
            var path = PathOf(word);
            if (path != null) return path;
            GridManager.Instance.replace_tiles();
            Do("wait 1");
        }
        throw new Exception("no path for " + word);
    }

    /// <summary>Drags the word across the board.</summary>
    public string Spell(string word) => Do("drag " + string.Join(" ", Ensure(word)));
}
