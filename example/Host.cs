// The host: does the Unity player's part for the game. It lays out the levels that the scripts
// name, with the inspector values a designer would set, runs frames on the UnityEngine stand-in
// and takes typed input, printing what the game shows and plays. Art and sound are blank
// placeholders that only carry a name.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
    const string Usage = "commands: look, click X Y, hold X Y N, key NAME, wait N";
    /// <summary>
    /// Count of Engine.Log entries that Do has already returned, so each call hands back only the
    /// lines added since; Start sets it back to 0 because Engine.Start clears the log.
    /// </summary>
    static int s_iLogSeen;

    /// <summary>
    /// Runs until input ends or a script calls Application.Quit, which sets Engine.Quitting; each
    /// command's output is written as soon as Do returns it.
    /// </summary>
    public static void Main()
    {
        Start();
        Console.WriteLine(Usage);
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
            Console.Write(Do(line));
    }

    /// <summary>
    /// Registers the menu as level 0 and level3 as level 1, then runs one frame so the menu's Start
    /// and first OnGUI have run before any command.
    /// </summary>
    public static void Start()
    {
        s_iLogSeen = 0;
        Engine.Start(("menu", Menu), ("level3", Level3));
        Frames(1);
    }

    // Runs one command and returns the log lines it brought, after look's view where asked.
    public static string Do(string command)
    {
        var word = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word after the first becomes an integer, 0 where it does not parse, and three zeros
        // are appended so n[0] to n[2] always exist: "hold 5" gives {5, 0, 0, 0}, a hold at (5, 0)
        // for zero frames that only runs the release frame.
        var n = word.Skip(1).Select(w => int.TryParse(w, out var v) ? v : 0).Concat(new[] { 0, 0, 0 }).ToArray();
        var text = new StringBuilder();
        // An empty or blank line gives null here and falls through to the usage text.
        switch (word.FirstOrDefault())
        {
            case "look": Look(text); break;
            case "click": Mouse(n[0], n[1], 1); break;
            case "hold": Mouse(n[0], n[1], n[2]); break;
            // Without a name the when clause fails and the usage is printed. The name is in
            // KeysHeld for exactly one frame; in the next frame it is in the previous frame's set
            // but not in KeysHeld, which is when Input.GetKeyUp reads true.
            case "key" when word.Length > 1:
                Engine.KeysHeld.Add(word[1]);
                Frames(1);
                Engine.KeysHeld.Remove(word[1]);
                Frames(2); // the release, then the step that acts on it
                break;
            // A count of 0, a negative one or one that does not parse runs no frame, so this only
            // returns pending log lines.
            case "wait": Frames(n[0]); break;
            default: text.AppendLine(Usage); break;
        }
        // Look's text, if any, comes first, then the log lines produced since the previous call.
        foreach (var entry in Engine.Log.Skip(s_iLogSeen))
            text.AppendLine(entry);
        s_iLogSeen = Engine.Log.Count;
        return text.ToString();
    }

    // X and Y count from the top left, as the GUI lines print them. The game acts on a press at
    // the next physics step, so a frame with the button up follows.
    static void Mouse(int x, int y, int frames)
    {
        // Screen y is flipped to the engine's bottom-left origin: on the 720 px high screen, y 100
        // becomes 620.
        Engine.Mouse = new Vector3(x, Screen.height - y, 0);
        // Raising MouseHeld records the current frame as the press frame, so GetButtonDown is true
        // only in the first of the frames that follow.
        Engine.MouseHeld = true;
        Frames(frames);
        Engine.MouseHeld = false;
        Frames(1);
    }

    static void Frames(int count)
    {
        // Stops early once Application.Quit has been called, so no frame runs after the quit.
        for (int i = 0; i < count && !Engine.Quitting; i++)
            Engine.Frame();
    }

    // The pixel, top left origin, at which the camera looking straight down shows a point.
    public static (int x, int y) Pixel(Vector3 point)
    {
        // Assumes the Euler(90, 0, 0) view that both layouts set, where screen right is +x and
        // screen up is +z; the point's height y plays no part.
        var camera = Camera.main;
        // World units per pixel: level3's orthographicSize 15 gives 30 / 720, about 0.042, so a
        // point 3 units beyond the camera in both x and z lands at (712, 288).
        float unit = 2 * camera.orthographicSize / Screen.height;
        var offset = point - camera.transform.position;
        return ((int)MathF.Round(Screen.width / 2f + offset.x / unit), (int)MathF.Round(Screen.height / 2f - offset.z / unit));
    }

    static void Look(StringBuilder text, Transform parent = null, string indent = "")
    {
        // Starts at the root objects and recurses into each child with two more spaces of indent;
        // an inactive object is skipped with its whole subtree, and templates taken out by KeepOut
        // never show.
        foreach (var go in Engine.Scene.Where(g => g.active && g.transform.parent == parent).ToList())
        {
            // Without a main camera the pixel reads 0 0.
            var (x, y) = Camera.main ? Pixel(go.transform.position) : (0, 0);
            text.AppendLine($"{indent}{go.name} [{go.tag}] at {go.transform.position} px {x} {y}");
            Look(text, go.transform, indent + "  ");
        }
        // The GUI lines are printed once, after the tree, and hold what the last frame's OnGUI
        // drew, since Engine clears them before each OnGUI pass.
        if (parent == null)
            foreach (var line in Engine.Gui)
                text.AppendLine("gui " + line);
    }

    /// <summary>
    /// A null tag becomes "Untagged"; the position is set after the parent and Transform stores it
    /// relative to that parent, so the given value is the world position.
    /// </summary>
    static GameObject Make(string name, string tag, Vector3 position, GameObject parent = null)
    {
        var go = new GameObject(name) { tag = tag ?? "Untagged" };
        go.transform.parent = parent?.transform;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// The box is centred on the object's position, so a size of (1, 1, 1) spans half a unit each
    /// way; a trigger box gets OnTrigger messages instead of OnCollisionEnter.
    /// </summary>
    static void Box(GameObject go, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = trigger;
    }

    static AudioClip Clip(string name, float length = 1) => new AudioClip { name = name, length = length };
    static Texture2D Texture(string name) => new Texture2D { name = name };

    /// <summary>
    /// The child starts at its parent's position and moves with it, because Transform keeps its
    /// position relative to the parent.
    /// </summary>
    static GameObject Art(string name, GameObject parent)
    {
        var art = Make(name, null, parent.transform.position, parent);
        art.AddComponent<Renderer>();
        return art;
    }

    /// <summary>
    /// Builds a template object with a ParticleEffect and a "Gfx" child, taken out of the scene
    /// with KeepOut so that it appears only where a copy is made with Object.Instantiate.
    /// </summary>
    static GameObject Effect(string name)
    {
        var effect = Make(name, null, Vector3.zero);
        effect.AddComponent<ParticleEffect>();
        Art(name + "Gfx", effect);
        Engine.KeepOut(effect);
        return effect;
    }

    static void Menu()
    {
        // Euler(90, 0, 0) turns the camera's view axis (0, 0, 1) to (0, -1, 0), straight down,
        // with screen up along +z, which is the layout Pixel assumes; the default orthographicSize
        // of 5 is kept.
        Make("Main Camera", "MainCamera", new Vector3(0, 10, 0)).AddComponent<Camera>().transform.rotation = Quaternion.Euler(90, 0, 0);
        Make("Menu", null, Vector3.zero).AddComponent<Menu>().TitleScreen = Texture("TitleScreen");
    }

    static void Level3()
    {
        var one = new Vector3(1, 1, 1);
        // This first sheep is a template rather than a scene object: it is configured fully, taken
        // out with KeepOut, then copied six times below.
        var sheep = Make("Sheep", "Sheep", Vector3.zero);
        sheep.AddComponent<Rigidbody>().drag = 10;
        Box(sheep, one);
        sheep.AddComponent<AudioSource>();
        var control = sheep.AddComponent<SheepControl>();
        // SheepGfx and WolfGfx are children of the sheep, so Instantiate points each copy's fields
        // at that copy's own children; the effects are separate objects, so every copy shares the
        // same effect templates.
        control.SheepGfx = Art("SheepGfx", sheep);
        control.WolfGfx = Art("WolfGfx", sheep);
        control.KissEffect = Effect("KissEffect");
        control.EatSheepEffect = Effect("EatSheepEffect");
        control.fleeSpeed = 5;
        control.SheepFlee = new[] { Clip("SheepFlee1"), Clip("SheepFlee2") };
        control.EatSheepSound = Clip("EatSheep");
        control.AttackingWolfSound = Clip("AttackingWolf");
        Engine.KeepOut(sheep);

        var player = Make("Player", "Player", new Vector3(0, 0, -6));
        player.AddComponent<Rigidbody>().drag = 4;
        Box(player, one);
        player.AddComponent<AudioSource>();
        var controls = player.AddComponent<PlayerControl>();
        controls.speed = 20;
        controls.WolfSpawnDelay = 5;
        controls.HitWolfEffect = Effect("HitWolfEffect");
        // The player gets the template sheep, which is outside the scene, and not one of the herd.
        controls.SheepObj = sheep;
        controls.HitSheep = Clip("HitSheep");
        controls.HitWolf = Clip("HitWolf");
        controls.HittingSound = Clip("Hitting");
        controls.SnedigMusik = Clip("SnedigMusik", 60);
        controls.HappyMusik = Clip("HappyMusik", 60);

        var camera = Make("Main Camera", "MainCamera", new Vector3(0, 30, -6));
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        // An orthographicSize of 15 shows 30 units from the top to the bottom of the screen and
        // about 53 across at 1280 x 720, so most of the 60 by 40 ground fits in view.
        camera.AddComponent<Camera>().orthographicSize = 15;
        var follow = camera.AddComponent<CamFollow>();
        follow.Target = player;
        follow.Distance = 30;
        follow.Speed = 2;

        Make("Music", null, Vector3.zero).AddComponent<AudioSource>();
        // The ground spans y from -1.5 to -0.5, so its top just meets the bottom of unit boxes
        // centred at y = 0; Engine's overlap test treats touching faces as apart, so those
        // contacts send nothing.
        Box(Make("Ground", null, new Vector3(0, -1, 0)), new Vector3(60, 1, 40));
        // Having no collider, this object takes part in no contact or raycast; its Renderer extent
        // around (-4, 0, 2) covers x -14 to 6 and z -5 to 9, which holds every herd start
        // position.
        Make("SheepArea", "SheepArea", new Vector3(-4, 0, 2)).AddComponent<Renderer>().size = new Vector3(20, 0, 14);

        var herd = Make("SheepHerd", null, Vector3.zero);
        for (int i = 0; i < 6; i++)
        {
            // Copies go to the root at x = -10, -7, -4, -1, 2 and 5, with z alternating 2 and 5;
            // the herd sits at the origin, and setting the parent keeps each world position.
            var member = (GameObject)UnityEngine.Object.Instantiate(sheep, new Vector3(-10 + 3 * i, 0, 2 + i % 2 * 3), Quaternion.identity);
            member.name = "Sheep" + (i + 1);
            member.transform.parent = herd.transform;
            // Only the sixth copy, Sheep6 at (5, 0, 5), is marked as the wolf.
            member.GetComponent<SheepControl>().wolf = i == 5;
        }

        var zone = Make("EndZone", null, new Vector3(16, -0.25f, 2));
        // The trigger spans x 13 to 19, y -0.5 to 0 and z -1 to 5, so it overlaps a unit box at y
        // = 0 whose centre is less than 3.5 units from (16, 2) in both x and z.
        Box(zone, new Vector3(6, 0.5f, 6), true);
        zone.AddComponent<AudioSource>();
        var end = zone.AddComponent<EndZone>();
        end.NumRequiredSheep = 3;
        end.SheepTex = Texture("SheepIcon");
        end.MissingSheepTex = Texture("MissingSheepIcon");
        end.SignWinTex = Texture("SignWin");
        end.SignGameOverTex = Texture("SignGameOver");
        end.CollectSheep = Clip("CollectSheep");
        end.WinLevel = Clip("WinLevel", 5);
        end.GameOver = Clip("GameOver", 5);

        // Four walls 2 units high run along the ground's edges at x = ±30 and z = ±20, each
        // spanning its full side.
        foreach (var (x, z, width, depth) in new[] { (-30, 0, 1, 40), (30, 0, 1, 40), (0, -20, 60, 1), (0, 20, 60, 1) })
        {
            var wall = Make("Wall", null, new Vector3(x, 0, z));
            Box(wall, new Vector3(width, 2, depth));
            wall.AddComponent<Boundary>();
        }
    }
}
