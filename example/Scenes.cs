// The game's scenes as their scene files would hold them, built in code (scene files and art are not
// part of this project): the objects, their components, and the fields the editor wires.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    // A board scene: its text, the next scene, the power that its extra button gives (ExtraPwr n: 0 double
    // move, 1 freeze, 2 fake target, 3 delete), then its map: 'o' a hex with a square, 'A' a triangle,
    // 'D' a triangle that moves twice a turn, '.' a free hex; every second row stands half a hex to the right.
    // A board whose text is "Endless" is the endless mode: its first square is on the board, the others
    // wait as its extras.
    public static readonly Dictionary<string, string> boards = new Dictionary<string, string>
    {
        { "Lvl1", "1.1 Lvl2 1 o..... .....A" },
        { "Lvl2", "1.2 Lvl3 3 o......A ........ o......A" },
        { "Lvl3", "1.3 Lvls 0 o....... .......D" },
        { "Endless", "Endless Endless 2 ..o.... ....... o.....o ...A... o.....o ....... ..o...o" },
    };

    /// <summary>
    /// Names not known here log an error and build nothing. A board's string is split on spaces
    /// into its text, next scene, power number and map rows.
    /// </summary>
    public static void Build(string name)
    {
        if (name == "Home") Home();
        else if (name == "Lvls") Lvls();
        else if (name == "Tutorial") Tutorial();
        else if (boards.ContainsKey(name)) Board(boards[name].Split(' '));
        else Debug.LogError("no scene " + name);
    }

    /// <summary>
    /// Accepts the same names as Build, so Host can refuse an unknown name before it asks for a
    /// load.
    /// </summary>
    public static bool Has(string name)
    {
        return name == "Home" || name == "Lvls" || name == "Tutorial" || boards.ContainsKey(name);
    }

    static void Home()
    {
        Cam(new Color32(218, 220, 220, 255));
        HomeMan hm = Add<HomeMan>(Obj("HomeMan"));
        hm.SlideAnim = Add<Animation>(Obj("Home"));
        hm.OptAnim = Add<Animation>(Obj("Options"));
        hm.InfoAnim = Add<Animation>(Obj("Info"));
        // Options and Info start hidden; only the Home panel shows.
        hm.OptAnim.gameObject.SetActive(false);
        hm.InfoAnim.gameObject.SetActive(false);
        GameObject bgs = Obj("bgs");
        Add<AudioSource>(bgs);
        Add<DontDest>(bgs);
        // The bgs object, with its AudioSource and DontDest, is registered with the engine as a
        // prefab and given to HomeMan as bgmPrefab.
        Engine.Prefab(bgs);
        hm.bgmPrefab = bgs;
        hm.master = new AudioMixer();
        hm.sfxImage = Add<Image>(Obj("SfxImage"));
        hm.MusicImage = Add<Image>(Obj("MusicImage"));
        hm.DarkSwImage = Add<Image>(Obj("DarkSwImage"));
        hm.DarkSwImage.color = new Color32(88, 88, 88, 255);
        // Two label arrays of eight entries in the same order; the first eight Texts below are
        // built from the English ones.
        hm.strgsEng = new[] { "Play", "Options", "Info", "Levels", "Music", "Sound", "Dark", "Language" };
        hm.strgsTr = new[] { "Oyna", "Ayarlar", "Bilgi", "Bölümler", "Müzik", "Ses", "Karanlık", "Dil" };
        List<Text> txts = new List<Text>();
        foreach (string s in hm.strgsEng) txts.Add(Txt(s, null));
        txts.Add(Txt("HexaTurn", null));
        txts.Add(Txt("pelvolin", null));
        hm.txts = txts.ToArray();
        hm.restxt = Txt("", null, "restxt");
        // Ninety-six scene names, Lvl1 to Lvl96, each with a state that starts at 0.
        hm.comst = new string[96];
        hm.comstates = new int[96];
        for (int i = 0; i < 96; i++) hm.comst[i] = "Lvl" + (i + 1);
        // Each button is named after a HomeMan method without a parameter, so Btn looks the method
        // up with no parameter types.
        foreach (string m in new[] { "LoadLvls", "OpenCloseOptions", "OpenCloseInfo", "Lang", "MusicOnf", "SfxOnf", "DarkSwitch", "GPlaygames", "AchUI", "EmailUs", "Eric", "Fb", "Tw", "Rate" })
        {
            Btn(m, "", null, hm);
        }
        // Buttons "TurnnAch 0" to "TurnnAch 7" call TurnnAch with their number.
        for (int i = 0; i < 8; i++) Btn("TurnnAch " + i, "", null, hm);
    }

    static void Lvls()
    {
        Cam(new Color32(218, 220, 220, 255));
        MainMan mm = Add<MainMan>(Obj("MainMan"));
        List<Button> lvls = new List<Button>();
        foreach (string lvl in boards.Keys)
        {
            Button b = Btn(lvl, lvl, null, null);
            // The foreach variable is new in each pass, so each listener loads its own level.
            b.onClick.AddListener(() => SceneManager.LoadScene(lvl, LoadSceneMode.Single));
            if (!boards[lvl].StartsWith("Endless")) lvls.Add(b);      // the endless mode is open from the start
        }
        // Every level button but the first collected starts locked; MainMan.UnlockAll opens them
        // all.
        for (int i = 1; i < lvls.Count; i++) lvls[i].interactable = false;
        mm.lvlButtons = lvls.ToArray();
        IAPManager iap = Add<IAPManager>(Obj("IAPManager"));
        iap.mm = mm;
        iap.resultText = Txt("", null, "resultText");
        iap.RemoveAdsButton = Obj("RemoveAds");
        iap.IAPpnel = Obj("IAPpanel");
        iap.Price1Text = Txt("0.99", iap.IAPpnel.transform);
        iap.Price2Text = Txt("1.99", iap.IAPpnel.transform);
        iap.Price3Text = Txt("2.99", iap.IAPpnel.transform);
        // These buttons are children of the IAP panel and call IAPManager methods of their names.
        foreach (string m in new[] { "BuyRAds", "BuyRAdsUnlock", "BuyRAdsUnlockPlus", "RestorePurchases" }) Btn(m, "", iap.IAPpnel.transform, iap);
        GameObject sound = Obj("SlideSound");
        Add<AudioSource>(sound);
        Add<DontDoDest>(sound);
    }

    static void Tutorial()
    {
        // Escape sits on the camera object and drives the Tutos texts.
        Escape esc = Add<Escape>(Cam(new Color32(218, 220, 220, 255)).gameObject);
        esc.tts = Add<Tutos>(Obj("Tutos"));
        esc.tts.txts = new[] { Txt("Tap a hex to block it", null), Txt("Trap the triangles", null), Txt("Keep the squares", null) };
    }

    // A board scene: a level (GameManager, Pathfinding) or the endless mode (GameManEndless, PathfindingEndless).
    static void Board(string[] map)
    {
        // The board's text decides the mode: "Endless" builds the endless manager and triangles,
        // any other text a level.
        bool endls = map[0] == "Endless";
        Camera cam = Cam(new Color32(218, 220, 220, 255));
        // The camera's own sound is the one Host reports as "the camera shakes".
        Add<AudioSource>(cam.gameObject).clip = new AudioClip();
        MainCam mc = Add<MainCam>(cam.gameObject);
        mc.endls = endls;
        mc.nextLvlName = map[1];
        mc.lvlText = Txt(map[0], null, "lvlText").gameObject;
        mc.lvlText.SetActive(false);
        mc.buttons = Add<Animation>(Obj("Buttons"));
        mc.buttons.clip = "ButtonsAnim";
        Add<RectTransform>(mc.buttons.gameObject);

        GameObject man = Obj(endls ? "GameManEndless" : "GameManager");
        GameManager gm = endls ? null : Add<GameManager>(man);
        GameManEndless gme = endls ? Add<GameManEndless>(man) : null;
        dynamic manager = endls ? gme : gm;      // the twin managers' fields have the same names
        AdMngr adm = Add<AdMngr>(Obj("AdMngr"));
        // In the endless mode gm is null here, as it is on every hex below.
        adm.raInt = 0;
        adm.endls = endls;
        adm.gm = gm;
        WaypointPathfinder wp = Add<WaypointPathfinder>(Obj("WaypointPathfinder"));
        List<GameObject> targs = manager.targs;

        List<Vector3> starts = new List<Vector3>();
        List<bool> doublers = new List<bool>();
        // Map rows start at map[3]; r - 3 is the row index.
        for (int r = 3; r < map.Length; r++)
        {
            for (int c = 0; c < map[r].Length; c++)
            {
                // Hexes are named by their count so far, so hexN is wp.nodes[N], the number Host
                // taps.
                GameObject hex = Obj("hex" + wp.nodes.Count, null, "Waypoint");
                // Odd rows shift half a hex right: row 1, column 2 lands at (2.5, -0.866, 0).
                hex.transform.position = new Vector3(c + (r - 3) % 2 * 0.5f, -(r - 3) * 0.866f, 0);
                Add<SpriteRenderer>(hex);
                Add<BoxCollider>(hex).size = new Vector3(0.5f, 0.5f, 2f);
                WaypointNode node = Add<WaypointNode>(hex);
                node.gm = gm;
                node.gme = gme;
                node.endls = endls;
                wp.nodes.Add(node);
                if (map[r][c] == 'o')
                {
                    node.dia = Obj("square", hex.transform);
                    node.dia.transform.localScale = new Vector3(0.4f, 0.4f, 0);
                    Add<SpriteRenderer>(node.dia);
                    // A level shows every square; the endless mode shows only the first one built
                    // (row 0, column 2 on its map) and keeps the rest hidden in gme.extras.
                    node.dia.SetActive(!endls || targs.Count == 0);
                    if (node.dia.activeSelf) targs.Add(node.dia);
                    else gme.extras.Add(node.dia);
                }
                if (map[r][c] == 'A' || map[r][c] == 'D')
                {
                    starts.Add(hex.transform.position);
                    doublers.Add(map[r][c] == 'D');
                }
            }
        }
        // Fake targets, eight in the endless mode and one in a level, start hidden below the board
        // with the tag "fake" that Pathfinding and Board test for.
        for (int i = 0; i < (endls ? 8 : 1); i++)
        {
            GameObject f = Obj("fake", null, "fake");
            f.transform.position = new Vector3(0, -7, -1);
            Add<SpriteRenderer>(f);
            f.SetActive(false);
            manager.faketargs.Add(f);
        }

        for (int i = 0; i < starts.Count; i++)
        {
            // Triangles are named e0, e1, ... and tagged Player, the names Host taps.
            GameObject en = Obj("e" + i, null, "Player");
            en.transform.position = starts[i];
            Add<BoxCollider>(en).size = new Vector3(0.5f, 0.5f, 0.5f);
            GameObject sprite = Obj("sprite", en.transform);
            sprite.transform.localPosition = new Vector3(0, 0.01f, -2);
            sprite.transform.localScale = new Vector3(0.5f, 0.5f, 0);
            // Pathfinding shows sprites[freezeTurn]: index 0 unfrozen, 1 and 2 the frozen looks.
            Sprite[] sprites = { new Sprite { name = "triangle" }, new Sprite { name = "frozen 1" }, new Sprite { name = "frozen 2" } };
            Add<SpriteRenderer>(sprite).sprite = sprites[0];
            // Pathfinding shows part 0 where a square is taken and part 1 where a fake is used.
            GameObject[] diaParts = { Obj("eaten"), Obj("fakeUsed") };
            diaParts[0].SetActive(false);
            diaParts[1].SetActive(false);
            // The cast gives the conditional one type; p is dynamic, so the fields below are found
            // at run time.
            dynamic p = endls ? Add<PathfindingEndless>(en) : (Component)Add<Pathfinding>(en);
            p.gm = manager;
            // Each triangle gets its own copy of the targets, so one triangle's removals leave the
            // others' lists alone.
            p.targets.AddRange(targs);
            // The first look point is one unit above the start.
            p.lookposs.Add(starts[i] + new Vector3(0, 1, 0));
            p.sprites = sprites;
            p.diaParts = diaParts;
            p.doubler = doublers[i];
            if (endls) p.diaAnim = Obj("deleted");
            manager.enemys.Add(p);
        }

        // Undo and the power buttons below call the manager's methods of their names; the extra
        // power's button carries the board's number.
        Button undo = Btn("Undo", "undo", null, manager);
        Add<Animation>(undo.gameObject).clip = "UndoAnim";
        Add<AudioSource>(undo.gameObject);
        Btn("Rest", "restart", mc.buttons.transform, mc);
        Btn("MainMenu", "menu", mc.buttons.transform, mc);
        Button freeze = Btn("FreezeEnPwr", "", null, manager), doubleM = Btn("DoubleMPwr", "", null, manager), fake = Btn("FakeTarPwr", "", null, manager);
        Button delete = Btn("DeleteSqPwr", "", null, manager), extra = Btn("ExtraPwr " + map[2], "", null, manager);
        Btn("Noads", "", null, adm);
        manager.Adm = adm;
        manager.mc = mc;
        manager.undoAnim = undo.GetComponent<Animation>();
        manager.EnSfx = Add<AudioSource>(Obj("EnSfx"));
        manager.Freezebutton = freeze;
        manager.DoubleMbutton = doubleM;
        manager.Ftarbutton = fake;
        manager.Deletebutton = delete;
        manager.Extrabutton = extra;
        // Both managers start with one freeze and one delete; a level also gets one double move
        // and stops here, and the rest is for the endless mode only.
        manager.FreezePwr = manager.deletePwr = 1;
        manager.canClick = true;
        if (!endls)
        {
            gm.DoublePwr = 1;
            return;
        }
        gme.endls = true;
        gme.stage = 5;
        gme.dias.Add(null);
        gme.dias.Add(null);
        gme.undoText = Txt("0", null, "undos");
        gme.scoreText = Txt("0", null, "score");
        gme.diaText = Txt("0", null, "squares");
        gme.diaAnim = Add<Animation>(gme.diaText.gameObject);
        gme.diaAnim.clip = "DiaAnim";
        gme.bottmText = Txt("", null, "bottom");
        gme.bonusSli = Add<Slider>(Obj("bonus"));
        // The bonus slider runs from 0 to 20.
        gme.bonusSli.maxValue = 20;
        gme.FFButton = Btn("LvlCont", "end the round", null, gme).gameObject;
        gme.FFButton.SetActive(false);

        // The game-over menu starts inactive with alpha 0; Show lists it as a menu while it is
        // active.
        GameObject menu = Obj("GoMenu");
        gme.GoMenu = Add<CanvasGroup>(menu);
        gme.GoMenu.alpha = 0;
        GOMenu gom = Add<GOMenu>(menu);
        gom.gme = gme;
        gom.adman = adm;
        gom.newText = Txt("new", menu.transform, "new").gameObject;
        gom.newText.SetActive(false);
        gom.scoret = Txt("", menu.transform, "menuScore");
        gom.hight = Txt("", menu.transform, "menuHighScore");
        gom.SqAt = Txt("", menu.transform, "menuSquares");
        gom.txts = new[] { Txt("score", menu.transform), Txt("high score", menu.transform), Txt("squares", menu.transform) };
        Btn("RestEndls", "again", menu.transform, mc);
        Btn("MainMenuEndls", "menu", menu.transform, mc);
        Btn("Leaderboards", "leaderboard", menu.transform, gom);
        adm.goman = gom;
        adm.DoubADButton = Btn("ShowRewardBasedVideo", "2x", menu.transform, adm).gameObject;
        adm.DoubADButton.SetActive(false);
        menu.SetActive(false);
    }

    static Camera Cam(Color32 background)
    {
        // Camera.main finds the camera tagged MainCamera, and Show reads its background from
        // there.
        Camera cam = Add<Camera>(Obj("Main Camera", null, "MainCamera"));
        cam.backgroundColor = background;
        cam.transform.position = new Vector3(3, -2, -10);
        return cam;
    }

    static GameObject Obj(string name, Transform parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>
    /// The default name "Text" is the one Show prints without a name.
    /// </summary>
    static Text Txt(string text, Transform parent, string name = "Text")
    {
        Text t = Add<Text>(Obj(name, parent));
        t.text = text;
        return t;
    }

    // A button is named by the target's method that it calls, with its number where the method takes one;
    // its label is a child.
    static Button Btn(string name, string label, Transform parent, object target)
    {
        Button b = Add<Button>(Obj(name, parent));
        Add<Image>(b.gameObject).color = new Color32(112, 112, 112, 255);
        Txt(label, b.transform);
        if (target != null)
        {
            string[] w = name.Split(' ');
            // Looks for a method with one int parameter when the name has a number and with none
            // otherwise; the lookup happens once, when the button is built.
            MethodInfo m = target.GetType().GetMethod(w[0], w.Length > 1 ? new[] { typeof(int) } : System.Type.EmptyTypes);
            // The number is parsed at each click; an exception thrown by the method arrives
            // wrapped in a TargetInvocationException, which Host unwraps.
            b.onClick.AddListener(() => m.Invoke(target, w.Length > 1 ? new object[] { int.Parse(w[1]) } : null));
        }
        return b;
    }

    // As a scene load does, the component's lists and arrays start empty, not null.
    static T Add<T>(GameObject go) where T : Component, new()
    {
        T c = go.AddComponent<T>();
        // Only public instance fields are filled; a field that already holds a list or array is
        // kept.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.GetValue(c) == null && (f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType)))
            {
                // Arrays get length 0; lists are made with their parameterless constructor.
                f.SetValue(c, f.FieldType.IsArray ? System.Array.CreateInstance(f.FieldType.GetElementType(), 0) : System.Activator.CreateInstance(f.FieldType));
            }
        }
        return c;
    }
}
