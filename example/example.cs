// The example host: does Unity's part for the game's scripts. It builds in code what the scenes and
// prefabs hold (objects, components, inspector values, blank art), registers the scenes "home" and
// "game", loads "home", runs frames and turns typed lines into the player's input.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class example
{
    /// <summary>
    /// Frames that pass before the next line is applied.
    /// </summary>
    public static int wait;

    static GameObject assets;
    static StageInfoRes stageInfoRes;
    static Sprite blank;
    static AudioClip[] clips;
    static Texture[] textures;
    static GameObject stageButton, holder3, holder4, holder6, sta, puz;
    static GameObject[] squ, tri, tri2, hex;

    /// <summary>
    /// Input is read on a background thread so frames keep running while no line has arrived; the
    /// loop applies at most one line per frame and stops once input has ended, every line is taken
    /// and no wait is left.
    /// </summary>
    public static void Main()
    {
        Start();
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // Example: applying "wait 3" leaves three more frames that only count down before the next
        // line is taken, besides the one frame that follows every line.
        while (!lines.IsCompleted || wait > 0)
        {
            if (wait > 0) wait--;
            else if (lines.TryTake(out string line))
            {
                // A bad line, such as "click" with no name, only prints the exception's message,
                // and the next frame still runs.
                try { Apply(line); }
                catch (Exception e) { Console.WriteLine(e.Message); }
            }
            Engine.Frame();
            Thread.Sleep(16);
        }
    }

    /// <summary>
    /// Registers both scenes and loads "home".
    /// </summary>
    public static void Start()
    {
        Engine.scenes["home"] = Home;
        Engine.scenes["game"] = Game;
        // LoadScene only records the name; the Frame below builds home at its end and runs Awake,
        // and Scene has set wait to 1, so the first loop pass leaves a frame for Start before any
        // line is applied.
        SceneManager.LoadScene("home");
        Engine.Frame();
    }

    public static void Apply(string line)
    {
        // Empty entries are dropped, so extra spaces do no harm, and a blank line has no first
        // word and reaches case null.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (word.FirstOrDefault())
        {
        case "click":
            Click(word[1]);
            break;
        // press sets the button, then falls into move, so "press 100 200" both places the pointer
        // and holds the button; Input.Step reports the change as a button-down on the next frame.
        case "press":
            Input.mouseButton = true;
            goto case "move";
        case "move":
            Input.mousePosition = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0);
            break;
        case "release":
            Input.mouseButton = false;
            break;
        case "wait":
            wait = int.Parse(word[1]);
            break;
        case "show":
            foreach (Transform root in Engine.roots.ToList()) Show(root, 0);
            break;
        case "export":
            stageInfoRes.ExportJson(word[1]);
            break;
        case null:
            break;
        default:
            Console.WriteLine("unknown: " + line);
            break;
        }
    }

    /// <summary>
    /// Does what the button's OnClick does, where the button is shown.
    /// </summary>
    static void Click(string name)
    {
        // Find only sees active objects, so a button that is hidden or not in the current scene is
        // ignored silently.
        GameObject button = GameObject.Find(name);
        if (button == null) return;
        // Checks run in this order: start_b and hint go to Canvas, and the hint broadcast reaches
        // every descendant that has hintB; reset_data goes to its own component; names starting
        // with stage go to the object's parent; any other name becomes a method on GameMgr, so
        // "click undo" calls undo there.
        if (name == "start_b") GameObject.Find("Canvas").SendMessage("start_button");
        else if (name == "reset_data") button.SendMessage("reset");
        else if (name == "hint") GameObject.Find("Canvas").BroadcastMessage("hintB");
        else if (name.StartsWith("stage")) button.transform.parent.SendMessage("onclick");
        else GameObject.Find("GameMgr").SendMessage(name);
    }

    /// <summary>
    /// The renderer's stand-in: each shown object with its tag, screen position and what it shows.
    /// </summary>
    static void Show(Transform t, int depth)
    {
        // An inactive object ends the walk for its whole subtree, while an active one that shows
        // nothing is left unprinted but still has its children listed one level deeper.
        GameObject g = t.gameObject;
        if (!g.activeSelf) return;
        bool drawn = g.GetComponent<SpriteRenderer>() != null || g.GetComponent<BoxCollider2D>() != null;
        // The first source present wins, down to an empty string for an object that has only a
        // sprite renderer or box; an image named hint under the canvas prints as "  hint (540,
        // 960) blank".
        string shows = g.GetComponent<Text>()?.text ?? g.GetComponent<Image>()?.sprite.name ?? g.GetComponent<RawImage>()?.texture.name
            ?? g.GetComponent<Animator>()?.ToString() ?? (drawn ? "" : null);
        if (shows != null)
        {
            Console.WriteLine(new string(' ', 2 * depth) + g.name + (g.tag == "Untagged" ? "" : " [" + g.tag + "]")
                + " (" + Math.Round(t.position.x) + ", " + Math.Round(t.position.y) + ") " + shows);
        }
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1);
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps local values, so x and y are offsets from the
    /// parent; a null parent leaves the object a root.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    static GameObject Img(string name, Transform parent)
    {
        GameObject g = Make(name, parent);
        g.AddComponent<Image>().sprite = blank;
        return g;
    }

    /// <summary>
    /// What both scenes hold: the camera, the canvas, the sounds. The next line waits one frame, in
    /// which the new scene's scripts start.
    /// </summary>
    static Transform Scene()
    {
        // assets is kept across loads, so only the first scene builds the prefabs and art, and
        // every later load reuses the same static instances.
        if (!assets) Assets();
        wait = 1;
        // The stub camera maps screen points to world points unchanged, so a canvas child at local
        // (0, 0) sits at the screen point (540, 960) that move lines use.
        Make("Main Camera", null).AddComponent<Camera>().transform.position = new Vector3(540, 960, -10);
        Transform canvas = Make("Canvas", null, 540, 960).transform;
        // Each clip becomes a Sound named after it at volume 1. audio's Awake runs only after the
        // builder returns, because Wake is held back while a scene is built, so the sounds array
        // is already filled when Awake adds the sources. The same holds for every field these
        // builders assign after AddComponent.
        new GameObject("audio").AddComponent<audio>().sounds = clips.Select(c => new Sound { clip = c, volume = 1, audioName = c.name }).ToArray();
        return canvas;
    }

    static void Home()
    {
        Transform canvas = Scene();
        main_menu menu = new GameObject("Mgr").AddComponent<main_menu>();
        menu.stageButton = stageButton;
        menu.stageInfoRes = stageInfoRes;
        mian_ani ani = canvas.gameObject.AddComponent<mian_ani>();
        ani.logo = Make("logo", canvas);
        ani.logo.AddComponent<Animator>();
        ani.stage_buttons = Make("stage_buttons", canvas);
        ani.stage_buttons.AddComponent<Animator>();
        Make("Content", ani.stage_buttons.transform);
        ani.start_b = Img("start_b", canvas);
        Img("reset_data", canvas).AddComponent<resetdata>();
    }

    static void Game()
    {
        Transform canvas = Scene();
        // Click sends every button name it does not handle itself to GameMgr, so each such name is
        // looked up as a method of this stage component.
        stage s = new GameObject("GameMgr").AddComponent<stage>();
        s.stageInfoRes = stageInfoRes;
        (s.holder3, s.holder4, s.holder6, s.sta, s.puz) = (holder3, holder4, holder6, sta, puz);
        (s.squ, s.tri, s.tri2, s.hex) = (squ, tri, tri2, hex);
        stage_num_img num = new GameObject("stage_num").AddComponent<stage_num_img>();
        num.textures = textures;
        GameObject[] n = new[] { "n_1", "n_2", "n_3" }.Select(name => Make(name, num.transform)).ToArray();
        foreach (GameObject digit in n) digit.AddComponent<RawImage>();
        (num.n_1, num.n_2, num.n_3) = (n[0], n[1], n[2]);
        // clear_img starts hidden; counter's check shows it once no cell tagged slot is left.
        s.clear_img = Img("clear_img", canvas);
        s.clear_img.SetActive(false);
        s.txt = Make("txt", canvas).AddComponent<Text>();
        foreach (string button in new[] { "home", "skip", "previous", "next", "reset", "undo", "hint" }) Img(button, canvas);
        (s.hintB, s.preB, s.skipB) = (GameObject.Find("hint"), GameObject.Find("previous"), GameObject.Find("skip"));
    }

    /// <summary>
    /// The prefabs and art, built once under one inactive root kept across scene loads.
    /// </summary>
    static void Assets()
    {
        // An inactive root keeps every prefab below it from waking, updating, colliding or being
        // found; DontDestroyOnLoad spares it when Frame kills the old scene's roots.
        assets = new GameObject("assets");
        assets.SetActive(false);
        Object.DontDestroyOnLoad(assets);
        Transform a = assets.transform;
        blank = new Sprite { name = "blank" };
        clips = new[] { "button", "clear", "error", "pick", "place", "back" }.Select(name => new AudioClip { name = name }).ToArray();
        textures = Enumerable.Range(0, 10).Select(i => new Texture { name = i.ToString() }).ToArray();

        stageButton = Img("stage_button", a);
        stage_button b = stageButton.AddComponent<stage_button>();
        Transform t = stageButton.transform;
        b.text = Make("Text", t).AddComponent<Text>();
        Img("Button", t);
        (b.clear, b.L, b.S) = (Img("clear", t), Img("L", t), Img("S", t));
        GameObject[] digits = Enumerable.Range(1, 5).Select(i => Img("N" + i, t)).ToArray();
        foreach (GameObject digit in digits) digit.SetActive(false);
        (b.N1, b.N2, b.N3, b.N4, b.N5) = (digits[0], digits[1], digits[2], digits[3], digits[4]);
        b.BN = Enumerable.Range(0, 10).Select(i => new Sprite { name = i.ToString() }).ToArray();
        b.BkN = Enumerable.Range(0, 10).Select(i => new Sprite { name = "k" + i }).ToArray();
        b.black = new Sprite { name = "black" };
        b.BS = new Sprite { name = "BS" };

        // Square and hexagon cubes get 0.5 boxes and triangles get 0.2; tri2 differs from tri only
        // by its 180 degree turn.
        squ = Cubes("squ", 0.5f, 0);
        hex = Cubes("hex", 0.5f, 0);
        tri = Cubes("tri", 0.2f, 0);
        tri2 = Cubes("tri2", 0.2f, 180);
        sta = Make("sta", a);
        sta.AddComponent<stagehint>();
        puz = Make("puz", a);
        puz.AddComponent<puzzle_holder>();
        puz.AddComponent<BoxCollider2D>();

        // Cells are (x, y, turn) triples. holder4 is a 2 by 2 grid at ±0.5; holder3 is four
        // triangles in a row at x -0.75, -0.25, 0.25 and 0.75, turned 0 and 180 in turn; holder6
        // is three cells at x -1, 0 and 1.
        holder4 = Holder("holder4", 0.5f, -0.5f, 0.5f, 0, 0.5f, 0.5f, 0, -0.5f, -0.5f, 0, 0.5f, -0.5f, 0);
        holder3 = Holder("holder3", 0.2f, -0.75f, 0, 0, -0.25f, 0, 180, 0.25f, 0, 0, 0.75f, 0, 180);
        holder6 = Holder("holder6", 0.5f, -1, 0, 0, 0, 0, 0, 1, 0, 0);

        GameObject stage1 = Stage("stage1", 4, new Vector2(0, 4.5f), new Vector2(0, 3.5f));
        GameObject stage2 = Stage("stage2", 3, new Vector2(-0.5f, 4), new Vector2(0.5f, 4));
        GameObject stage3 = Stage("stage3", 6, new Vector2(-1, 4), new Vector2(0.5f, 4));
        // Piece i of stage1 and stage2 uses prefab index i, so the two pieces of a stage differ in
        // colour.
        for (int i = 0; i < 2; i++)
        {
            Piece(stage1, i, new Vector2(2, 1), (squ[i], -0.5f), (squ[i], 0.5f));
            Piece(stage2, i, new Vector2(1, 1), (tri[i], -0.25f), (tri2[i], 0.25f));
        }
        Piece(stage3, 0, new Vector2(1, 1), (hex[0], 0));
        Piece(stage3, 1, new Vector2(2, 1), (hex[1], -0.5f), (hex[1], 0.5f));
        stageInfoRes = ScriptableObject.CreateInstance<StageInfoRes>();
        stageInfoRes.stage = new[] { stage1, stage2, stage3 };
    }

    /// <summary>
    /// Two prefabs of one kind of cube, index 0 and 1, one colour each.
    /// </summary>
    static GameObject[] Cubes(string name, float size, float turn)
    {
        return new[] { new Color(1, 0.5f, 0, 1), new Color(0, 0.5f, 1, 1) }.Select(color =>
        {
            GameObject g = Make(name, assets.transform);
            g.transform.localEulerAngles = new Vector3(0, 0, turn);
            g.AddComponent<cube>();
            g.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
            g.AddComponent<SpriteRenderer>().color = color;
            return g;
        }).ToArray();
    }

    /// <summary>
    /// A board: its "counter" holds the free cells, each given as x, y and turn.
    /// </summary>
    static GameObject Holder(string name, float size, params float[] cells)
    {
        GameObject holder = Make(name, assets.transform);
        GameObject counter = Make("counter", holder.transform);
        counter.AddComponent<counter>();
        // The numbers are read three at a time; a count that is not a multiple of 3 makes cells[i
        // + 1] or cells[i + 2] throw.
        for (int i = 0; i < cells.Length; i += 3)
        {
            GameObject cell = Make("slot", counter.transform, cells[i], cells[i + 1]);
            // cube's trigger only reacts to cells tagged slot, and counter counts them; cube.Count
            // switches the tag to fill and back.
            cell.tag = "slot";
            cell.transform.localEulerAngles = new Vector3(0, 0, cells[i + 2]);
            cell.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
            cell.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        }
        return holder;
    }

    static GameObject Stage(string name, int type, params Vector2[] pos)
    {
        GameObject g = Make(name, assets.transform);
        stagehint hint = g.AddComponent<stagehint>();
        hint.type = type;
        hint.pos = pos;
        return g;
    }

    /// <summary>
    /// Piece index + 1 of a stage, at half size, with its cubes made from their prefabs.
    /// </summary>
    static void Piece(GameObject stage, int index, Vector2 collider, params (GameObject prefab, float x)[] cubes)
    {
        GameObject piece = Make("puzzle" + (index + 1), stage.transform, -1.5f + 3 * index, 0);
        // Half scale halves the cube offsets in world units: a cube at local x 0.5 lies 0.25 from
        // the piece's centre.
        piece.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        piece.AddComponent<puzzle_holder>();
        piece.AddComponent<BoxCollider2D>().size = collider;
        foreach (var (prefab, x) in cubes)
        {
            // The clone starts as a root named like the prefab plus (Clone) and keeps its turn;
            // reparenting without keeping world position lets the next line set its offset inside
            // the piece.
            GameObject c = Object.Instantiate(prefab);
            c.transform.SetParent(piece.transform, false);
            c.transform.localPosition = new Vector3(x, 0, 0);
        }
    }
}
