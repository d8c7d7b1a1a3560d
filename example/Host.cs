// The start: a console host that does the engine's part for the game's scripts (Unity is not rebuilt).
// It opens the scene "Home"; then each line typed is one input:
//   a number    taps that hex                   e0, e1, ...   taps that triangle
//   NAME [n]    presses the button of that name that the scene shows: named after the method it calls,
//               with its number where the method takes one (a level's name in the levels menu)
//   esc [n]     presses Escape (n times, a frame apart)
//   load NAME   opens a scene as the editor would
// After each input it runs a frame, then more until nothing is pending, then prints what the scene shows.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Counts of Engine.asked and Engine.logged entries already printed, so each Show prints only
    /// the entries added since; Start sets both back to 0.
    /// </summary>
    static int asked, logged;
    /// <summary>
    /// Each AudioSource's plays count as of the last Show, so a sound is reported only when its
    /// count has risen since then.
    /// </summary>
    static readonly Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();
    /// <summary>
    /// Last text recorded for each active Text; a Text leaves the map when hidden, so it is
    /// recorded again when it comes back.
    /// </summary>
    static readonly Dictionary<Text, string> seen = new Dictionary<Text, string>();
    /// <summary>
    /// Texts that came up during this input's frames; Show reports those changed or hidden by the
    /// end, then empties the list.
    /// </summary>
    static readonly List<KeyValuePair<Text, string>> passing = new List<KeyValuePair<Text, string>>();

    public static void Main()
    {
        Console.Write(Start("Home"));
        string line;
        // Reads until the end of input, when ReadLine gives null, and echoes each line before its
        // report.
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write("\n> " + line + "\n" + Do(line));
        }
    }

    /// <summary>
    /// Resets the engine and this host's counters before loading, so sounds, asks and logs of an
    /// earlier run are not reported again.
    /// </summary>
    public static string Start(string scene)
    {
        Engine.Reset();
        // Scenes.Build is what the engine is given to build a scene by its name.
        Engine.sceneBuilder = Scenes.Build;
        asked = logged = 0;
        seen.Clear();
        heard.Clear();
        return Do("load " + scene);
    }

    public static string Do(string line)
    {
        // Runs of spaces are dropped, so a blank line gives no words and Input returns "".
        string said = Input(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        Watch();
        // Always runs one frame, then more while the engine has work pending, with 600 frames in
        // all at most; Watch after each frame catches texts that come up and go again within the
        // run.
        for (int i = 0; i < 600 && (i == 0 || Engine.Pending); i++)
        {
            Engine.Frame();
            Watch();
        }
        return said + Show();
    }

    static string Input(string[] w)
    {
        int n = 0, number;
        // Worked out before the empty check, but the length test keeps it from reading w[1]; n
        // stays 0 when the second word is not a number.
        bool withNumber = w.Length > 1 && int.TryParse(w[1], out n);
        if (w.Length == 0)
        {
            return "";
        }
        // "load" with no name falls through and is looked for as a button named "load".
        if (w[0] == "load" && w.Length > 1)
        {
            if (!Scenes.Has(w[1])) return "no scene " + w[1] + "\n";
            SceneManager.LoadScene(w[1], LoadSceneMode.Single);
            return "";
        }
        if (w[0] == "esc")
        {
            // "esc 3" presses three times, each followed by a frame; "esc 0" presses none; "esc x"
            // presses once, since x is not a number.
            for (int i = 0; i < (withNumber ? n : 1); i++)
            {
                Engine.Press(KeyCode.Escape);
                Engine.Frame();
            }
            return "";
        }
        WaypointPathfinder wp = Find<WaypointPathfinder>();
        // A first word that is a number is always a hex tap, so a button whose name starts with a
        // number cannot be pressed this way. The number indexes wp.nodes, whose order Scenes.Board
        // also uses to name the hexes.
        if (int.TryParse(w[0], out number))
        {
            if (wp == null || number < 0 || number >= wp.nodes.Count) return "no hex " + number + "\n";
            wp.nodes[number].gameObject.SendMessage("OnMouseUp");
            return "";
        }
        // Only an object tagged Player, as the triangles e0, e1, ... are, takes a tap here; any
        // other name falls through to the button search.
        GameObject triangle = GameObject.Find(w[0]);
        if (triangle != null && triangle.tag == "Player")
        {
            triangle.SendMessage("OnMouseUp");
            return "";
        }
        // The words are joined with single spaces, so "ExtraPwr 2" matches a button named with its
        // number.
        string name = string.Join(" ", w);
        List<GameObject> buttons = Engine.objects.FindAll(go => go.name == name && go.GetComponent<Button>() != null);
        // Of the buttons with that name, the first that is active and interactable is pressed; the
        // two checks below tell "none exists" from "none can be pressed now".
        GameObject button = buttons.Find(go => go.activeInHierarchy && go.GetComponent<Button>().interactable);
        if (buttons.Count == 0) return "no button " + name + "\n";
        if (button == null) return name + " can't be pressed now\n";
        // The listeners that Scenes.Btn adds call their method through MethodInfo.Invoke, which
        // wraps what the method throws in a TargetInvocationException; the method's own exception
        // goes to Engine.Fail. Other exceptions are not caught here.
        try
        {
            button.GetComponent<Button>().onClick.Invoke();
        }
        catch (TargetInvocationException e)
        {
            Engine.Fail(e.InnerException);
        }
        return "";
    }

    // Keeps the texts that come up while the frames run, to tell of those changed or hidden again by the end.
    static void Watch()
    {
        foreach (GameObject go in Engine.objects)
        {
            Text t = go.GetComponent<Text>();
            // Hiding a Text drops its record, so the same text shown again later counts as a new
            // showing.
            if (t != null && !go.activeInHierarchy) seen.Remove(t);
            if (t == null || !go.activeInHierarchy || seen.GetValueOrDefault(t) == t.text) continue;
            seen[t] = t.text;
            // Only non-empty texts are kept as passing ones; a change back to "" is still recorded
            // in seen.
            if (t.text != "") passing.Add(new KeyValuePair<Text, string>(t, t.text));
        }
    }

    /// <summary>
    /// The first active object, in Engine.objects order, that has a T; inactive objects are
    /// skipped, and null comes back when there is none.
    /// </summary>
    public static T Find<T>() where T : Component
    {
        foreach (GameObject go in Engine.objects)
        {
            if (go.activeInHierarchy && go.GetComponent<T>() != null) return go.GetComponent<T>();
        }
        return null;
    }

    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        Camera cam = Camera.main;
        // The scene line comes first, then the board if the scene has one, then one line per
        // active object, then new sounds, the mixer, passing texts and new asks and logs.
        sb.AppendLine("scene " + SceneManager.GetActiveScene().name + (cam != null ? "   camera " + cam.backgroundColor : ""));
        WaypointPathfinder wp = Find<WaypointPathfinder>();
        if (wp != null)
        {
            Board(sb, wp);
        }
        foreach (GameObject go in Engine.objects)
        {
            if (!go.activeInHierarchy) continue;
            Button b = go.GetComponent<Button>();
            Text t = go.GetComponent<Text>();
            // A button line carries its child label, so a Text whose parent has a Button is not
            // listed again as a text; a text named "Text" is printed without its name.
            if (b != null) sb.AppendLine("button " + go.name + (b.interactable ? "" : " (off)") + " " + go.GetComponent<Image>().color + " \"" + go.GetComponentInChildren<Text>().text + "\"");
            else if (t != null && (go.transform.parent == null || go.transform.parent.gameObject.GetComponent<Button>() == null)) sb.AppendLine("text " + (go.name == "Text" ? "" : go.name + " ") + "\"" + t.text + "\" " + t.color);
            else if (go.GetComponent<Image>() != null) sb.AppendLine("image " + go.name + " " + go.GetComponent<Image>().color);
            // Animations are listed only while one is playing.
            if (go.GetComponent<Animation>() != null && go.GetComponent<Animation>().playing != null) sb.AppendLine("animation " + go.name + " plays " + go.GetComponent<Animation>().playing);
            if (go.GetComponent<Slider>() != null) sb.AppendLine("slider " + go.name + " " + go.GetComponent<Slider>().value);
            // The alpha is printed with at most two decimals, for example 0.5 as "0.5" and 1 as
            // "1".
            if (go.GetComponent<CanvasGroup>() != null) sb.AppendLine("menu " + go.name + " alpha " + go.GetComponent<CanvasGroup>().alpha.ToString("0.##"));
        }
        List<string> sounds = new List<string>();
        foreach (GameObject go in Engine.objects)
        {
            AudioSource a = go.GetComponent<AudioSource>();
            // A source whose plays went from 3 at the last Show to 4 now is listed once, and its
            // count becomes 4 for the next Show.
            if (a != null && a.plays > (heard.ContainsKey(a) ? heard[a] : 0)) sounds.Add(go.name);
            if (a != null) heard[a] = a.plays;
        }
        if (sounds.Count > 0) sb.AppendLine("sounds from " + string.Join(", ", sounds) + (sounds.Contains("Main Camera") ? " (the camera shakes)" : ""));
        HomeMan hm = Find<HomeMan>();
        if (hm != null)
        {
            hm.master.GetFloat("Music", out float music);
            hm.master.GetFloat("sfxs", out float sfx);
            // A UnityEngine.Object converts to true when it is not null; "bgs(Clone)" is the name
            // Unity gives an instantiated copy of bgs.
            sb.AppendLine("mixer Music " + music + ", sfxs " + sfx + (GameObject.Find("bgs(Clone)") ? ", music object bgs(Clone)" : ""));
        }
        foreach (KeyValuePair<Text, string> p in passing)
        {
            // A text still shown unchanged at the end is not listed here, since the object listing
            // above already shows it.
            if (p.Key.text != p.Value || (p.Key.gameObject != null && !p.Key.gameObject.activeInHierarchy)) sb.AppendLine("text " + p.Key.gameObject.name + " \"" + p.Value + "\" was shown for a while");
        }
        passing.Clear();
        // Each loop advances its counter, so every asked and logged entry is printed once.
        for (; asked < Engine.asked.Count; asked++) sb.AppendLine("asked: " + Engine.asked[asked]);
        for (; logged < Engine.logged.Count; logged++) sb.AppendLine("log: " + Engine.logged[logged]);
        return sb.ToString();
    }

    // The board row by row: each hex's number, then . free, # blocked, o square, f fake target, T triangle.
    static void Board(StringBuilder sb, WaypointPathfinder wp)
    {
        List<Vector3> enemies = new List<Vector3>(), fakes = new List<Vector3>();
        foreach (GameObject go in Engine.objects)
        {
            if (go.activeInHierarchy && go.tag == "Player") enemies.Add(go.transform.position);
            if (go.activeInHierarchy && go.tag == "fake") fakes.Add(go.transform.position);
        }
        // NaN equals nothing, so the first hex always starts a row.
        float y = float.NaN;
        List<string> blocked = new List<string>();
        for (int i = 0; i < wp.nodes.Count; i++)
        {
            WaypointNode node = wp.nodes[i];
            Vector3 pos = node.transform.position;
            // A row ends when y changes, which needs wp.nodes in row order, as Scenes.Board adds
            // them.
            if (pos.y != y)
            {
                // Rows at a half x are indented two characters: a hex at x 2.5 gives 2.5 % 1 =
                // 0.5, not 0.
                sb.Append(i == 0 ? "" : "\n").Append(pos.x % 1 != 0 ? "  " : "");
                y = pos.y;
            }
            // A triangle's T overrides a fake's f, which overrides #, o and ., since each later
            // test overwrites c.
            char c = node.blocked ? '#' : node.dia != null && node.dia.activeSelf ? 'o' : '.';
            if (fakes.Exists(f => Vector3.Distance(f, pos) < 0.1f)) c = 'f';
            if (enemies.Exists(e => Vector3.Distance(e, pos) < 0.1f)) c = 'T';
            sb.Append(i.ToString().PadLeft(3)).Append(c);
            // Blocked hexes of the endless mode carry their ucount in parentheses, for example
            // 7(2).
            if (node.blocked) blocked.Add(i + (node.endls ? "(" + node.ucount + ")" : ""));
        }
        sb.AppendLine().AppendLine("blocked: " + string.Join(" ", blocked));
        GameManager gm = Find<GameManager>();
        GameManEndless gme = Find<GameManEndless>();
        if (gm != null)
        {
            sb.AppendLine("canClick " + gm.canClick + ", gameOver " + gm.gameOverUndo + ", freeze " + gm.FreezePwr + ", double " + gm.DoublePwr
                + ", delete " + gm.deletePwr + ", actions [" + string.Join(",", gm.turnsActs) + "]");
            foreach (Pathfinding p in gm.enemys)
            {
                // A triangle whose dline is false is shown as trapped.
                sb.AppendLine(p.gameObject.name + " on hex " + Nearest(wp, p.transform.position) + ", " + p.GetComponentInChildren<SpriteRenderer>().sprite.name + (p.dline ? "" : ", trapped"));
            }
        }
        if (gme != null)
        {
            sb.AppendLine("canClick " + gme.canClick + ", gameOver " + gme.gameOverUndo + ", turned " + gme.turned + ", freeze " + gme.FreezePwr
                + ", actions [" + string.Join(",", gme.turnsActs) + "]");
            foreach (PathfindingEndless p in gme.enemys)
            {
                sb.AppendLine(p.gameObject.name + " on hex " + Nearest(wp, p.transform.position) + ", " + p.GetComponentInChildren<SpriteRenderer>().sprite.name + (p.dline ? "" : ", no square to reach"));
            }
        }
    }

    static int Nearest(WaypointPathfinder wp, Vector3 pos)
    {
        // The index of the first hex within 0.1 of the position, or -1 when none is that close.
        return wp.nodes.FindIndex(n => Vector3.Distance(n.transform.position, pos) < 0.1f);
    }
}
