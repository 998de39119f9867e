// The start: registers the main scene under "Home" and "Game", loads it, runs the frames and reads one
// command a line from standard input (see README).
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Start has to run before any command, so that the scene exists and its two seconds of
        // start-up frames have passed.
        Start();
        string line;
        // ReadLine returns null at the end of input, which ends the loop just as "quit" does.
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            // Blank lines never reach Run, because Run reads words[0] and an empty split has no
            // first word.
            if (line.Trim() == "") continue;
            Console.WriteLine("> " + line.Trim());
            var shown = Run(line);
            // An empty result prints nothing, for example after a click that found its button.
            if (shown != "") Console.WriteLine(shown);
        }
    }

    /// <summary>Registers the main scene, loads it and runs the start-up frames.</summary>
    public static void Start()
    {
        Host.RegisterScene("Home", Scene.Build);
        Host.RegisterScene("Game", Scene.Build);
        Host.LoadScene("Home");
        Host.Run(2f);
    }

    /// <summary>Runs one command and its frames, then half a second more; returns what it prints.</summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string result = "";
        switch (words[0])
        {
            case "click":
                // An optional third word is parsed as an int and passed to Host.Click, otherwise
                // 1. For "click btnNext 2" it passes 2.
                if (!Host.Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1)) result = "no active button " + string.Join(" ", words.Skip(1));
                break;
            case "drag":
            case "tap":
                // Each name is looked up only among the direct children of GemsParent. When
                // GemsParent is not active, every entry is null.
                var tiles = words.Skip(1).Select(n => GameObject.Find("GemsParent")?.transform.Find(n)).ToList();
                // Any missing tile stops the command before the mouse is pressed. Only the missing
                // names are listed, and the half second of frames is skipped.
                if (tiles.Any(t => t == null)) return "no tile " + string.Join(" ", words.Skip(1).Where((n, i) => tiles[i] == null));
                foreach (var t in tiles)
                {
                    // The mouse stays down while it moves to each tile in turn, with three frames
                    // at each. A tap is the same as a drag over one tile.
                    Host.SetMouse(true, Camera.main.WorldToScreenPoint(t.position));
                    for (int i = 0; i < 3; i++) Host.Frame();
                }
                Host.SetMouse(false, Input.mousePosition);
                break;
            case "key":
                Host.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "wait":
                // The invariant culture makes "0.5" parse the same on any locale.
                Host.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "show":
                var go = GameObject.Find(words[1]);
                if (go == null) return "nothing active named " + words[1];
                var sb = new StringBuilder();
                Show(go.transform, 0, sb);
                foreach (var label in GUI.Labels) sb.AppendLine("label: " + label);
                result = sb.ToString().TrimEnd();
                break;
            default:
                return "commands: click NAME [N], drag T1 T2 ..., tap T, key F8, wait S, show NAME, quit";
        }
        // The extra half second lets short tweens, such as the 0.25-second scales, finish before
        // the next command or check.
        Host.Run(0.5f);
        return result;
    }

    /// <summary>The active objects under t that are not scaled to nothing, with their texts, sprites and locked buttons.</summary>
    static void Show(Transform t, int depth, StringBuilder sb)
    {
        var line = new StringBuilder(new string(' ', depth * 2) + t.name);
        var text = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<Text>()?.text;
        if (!string.IsNullOrEmpty(text)) line.Append(" \"" + text + "\"");
        var sprite = t.GetComponent<Image>()?.sprite ?? t.GetComponent<SpriteRenderer>()?.sprite;
        if (t.parent?.name == "GemsParent") sprite = t.GetChild(0).GetComponent<SpriteRenderer>().sprite;
        if (sprite != null) line.Append(" [" + sprite.name + "]");
        if (t.GetComponent<Button>() is Button b && !b.interactable) line.Append(" (locked)");
        sb.AppendLine(line.ToString());
        if (t.parent?.name == "GemsParent") return;
        // Inactive children and children scaled to zero on x or y are skipped along with
        // everything under them.
        foreach (Transform c in t)
            if (c.gameObject.activeSelf && c.localScale.x != 0 && c.localScale.y != 0) Show(c, depth + 1, sb);
    }
}
