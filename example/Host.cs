// The host's part of the start: turns typed lines into frames, input and button clicks, and shows
// the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>Runs one typed command; what it shows goes to standard output.</summary>
    public static void Execute(string line)
    {
        // Splits only on the space character and drops empty pieces, so repeated spaces act as
        // one. A blank line yields no words, and the command is then ignored.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // The text after the command word, trimmed at both ends but with its inner spacing kept.
        // Only "type" uses it, so "type  hi  there " enters "hi  there".
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                // Takes exactly one argument, parsed with the invariant culture so "0.5" works
                // whatever the machine's locale. Negative values are refused before Engine.Run is
                // reached.
                if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0f)
                    Engine.Run(seconds);
                else
                    Console.WriteLine("wait takes a number of seconds");
                break;
            case "key":
                // Enum.TryParse also accepts plain numbers, so "key 9999" would parse;
                // Enum.IsDefined then refuses any value that names no KeyCode member. Names are
                // matched case-sensitively.
                if (words.Length == 2 && Enum.TryParse(words[1], out KeyCode key) && Enum.IsDefined(key))
                    Engine.Press(key);
                else
                    Console.WriteLine("key takes one of: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))));
                break;
            case "swipe":
                // Both deltas must parse as invariant-culture floats, and they are handed on as
                // one vector in pixels, e.g. "swipe 0 -200".
                if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                    && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                    LeanTouch.Swipe(new Vector2(dx, dy));
                else
                    Console.WriteLine("swipe takes two numbers of pixels: DX DY");
                break;
            case "type":
                // Only the objects in Engine.Objects themselves are checked, not their children.
                // The first InputField found receives the whole rest of the line.
                InputField field = Engine.Objects.Select(o => o.GetComponent<InputField>()).FirstOrDefault(f => f != null);
                if (field != null)
                    field.text = rest;
                else
                    Console.WriteLine("no text field is on screen");
                break;
            case "click":
                Click(words);
                break;
            case "pause":
                Engine.Pause(true);
                break;
            case "resume":
                Engine.Pause(false);
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("unknown command: " + words[0] + " (wait, key, swipe, type, click, pause, resume, show)");
                break;
        }
    }

    static void Click(string[] words)
    {
        // The first argument must split on '.' into exactly two parts, e.g. "UIManager.Play". With
        // no argument the empty array fails the length check below.
        string[] target = words.Length > 1 ? words[1].Split('.') : new string[0];
        int argument = 0;
        // Accepted shapes are "click A.B" and "click A.B N", with N a whole number. When N is
        // absent, argument stays 0 and is not passed.
        if (target.Length != 2 || words.Length > 3 || (words.Length == 3 && !int.TryParse(words[2], out argument)))
        {
            Console.WriteLine("click takes Component.Method and an optional whole number");
            return;
        }
        // Searches children too and compares only the short type name, so the first component of
        // that class found under the scene's objects is the one used.
        MonoBehaviour component = Engine.Objects.SelectMany(o => o.GetComponentsInChildren<MonoBehaviour>())
            .FirstOrDefault(c => c.GetType().Name == target[0]);
        // Methods are told apart only by name and parameter count: 0 without N, 1 with it. The
        // first public instance method that fits is taken. A missing component leaves method null
        // through the ?. chain, which gives the same message.
        MethodInfo method = component?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == target[1] && m.GetParameters().Length == words.Length - 2);
        if (method == null)
        {
            Console.WriteLine("no button calls " + words[1] + " in this scene");
            return;
        }
        try
        {
            // N is passed boxed as an int; with no N the method gets an empty argument array.
            method.Invoke(component, words.Length == 3 ? new object[] { argument } : new object[0]);
        }
        catch (TargetInvocationException e)
        {
            // Exceptions raised inside the called method arrive wrapped by reflection. Only the
            // inner exception is handed to Engine.Report, and the command then ends normally.
            Engine.Report(e.InnerException);
        }
    }

    /// <summary>
    /// The active UI objects with their texts, then in the game scene the grid: '.' free, '@' the
    /// player's head, 'O' its land, 'o' its trail, 'B' a bot's head, 'X' bots' land, 'x' their
    /// trails.
    /// </summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        // The first line is the game time to one decimal in invariant format, e.g. "-- 12.3 s".
        screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "-- {0:F1} s", Time.time));
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            // UI is listed only from an object named exactly "Canvas", starting with no indent.
            ShowUi(canvas.transform, "", screen);
        }
        CellManager cells = CellManager.instance;
        // With no CellManager, or before any cell exists, only the UI part is returned.
        if (cells == null || cells.cellsList.Count == 0)
        {
            return screen.ToString();
        }
        Player main = cells.mainPlayer != null ? cells.mainPlayer.GetComponent<Player>() : null;
        // With no main player, -1 is used as the main id. Any cell or player whose id is not -1
        // then gets the bots' letters.
        int mainId = main != null ? main.playerId : -1;
        // Indexed [x, y], with x running over vCells and y over hCells. Each cell in cellsList
        // overwrites its own slot.
        char[,] grid = new char[cells.vCells, cells.hCells];
        foreach (Cell cell in cells.cellsList)
        {
            char c = '.';
            if (cell.captured)
                c = cell.owner == mainId ? 'O' : 'X';
            // A playerId above zero marks a trail on the cell. It replaces the land letter unless
            // the cell is already captured land of that same player. For example, on a cell owned
            // by bot 3, playerId 3 keeps 'X', while the main player's id there gives 'o'.
            if (cell.playerId > 0 && !(cell.captured && cell.owner == cell.playerId))
                c = cell.playerId == mainId ? 'o' : 'x';
            grid[cell.x, cell.y] = c;
        }
        foreach (Player p in GameManager.instance.GetPlayers())
        {
            // Dead players and players that own no cells get no head mark.
            if (p != null && !p.died && p.ownedCells.Count > 0)
            {
                // Adding 0.5 and then flooring rounds to the nearest cell: x 4.6 gives 5, and x
                // 4.4 gives 4.
                int x = Mathf.FloorToInt(p.transform.position.x + 0.5f), y = Mathf.FloorToInt(p.transform.position.y + 0.5f);
                // Heads outside the grid are skipped instead of indexing out of range. Inside the
                // grid, a head overwrites the letter its cell had.
                if (x >= 0 && x < cells.vCells && y >= 0 && y < cells.hCells)
                    grid[x, y] = p.playerId == mainId ? '@' : 'B';
            }
        }
        // Rows are printed from the highest y down, so larger y appears higher in the text. Each
        // row runs x from 0 upward.
        for (int y = cells.hCells - 1; y >= 0; y--)
        {
            for (int x = 0; x < cells.vCells; x++)
            {
                screen.Append(grid[x, y]);
            }
            screen.AppendLine();
        }
        return screen.ToString();
    }

    static void ShowUi(Transform node, string indent, StringBuilder screen)
    {
        for (int i = 0; i < node.childCount; i++)
        {
            Transform child = node.GetChild(i);
            // An inactive object is skipped together with its whole subtree.
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            // An object at world |x| of 700 or more, or with zero x scale, counts as off screen.
            // Its own line is left out, but its children are still walked at the same indent, and
            // each child is tested in turn.
            if (Mathf.Abs(child.position.x) >= 700f || child.localScale.x == 0f)
            {
                ShowUi(child, indent, screen);
                continue;
            }
            Text text = child.GetComponent<Text>();
            Image image = child.GetComponent<Image>();
            // Each shown object gets one line: its name, then ": text" for a Text, " [sprite]" for
            // an Image with a sprite, and the width when it is nonzero.
            screen.Append(indent + child.gameObject.name);
            if (text != null)
                screen.Append(": " + text.text);
            if (image != null && image.sprite != null)
                screen.Append(" [" + image.sprite.name + "]");
            RectTransform rect = child as RectTransform;
            if (rect != null && rect.sizeDelta.x != 0f)
                screen.Append(string.Format(CultureInfo.InvariantCulture, " (width {0:F1})", rect.sizeDelta.x));
            screen.AppendLine();
            // Children are listed below their parent with two more spaces of indent.
            ShowUi(child, indent + "  ", screen);
        }
    }
}
