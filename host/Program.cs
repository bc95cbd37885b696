// The stand-in host: opens one screen (Scenes), runs the frame loop on simulated time and reads
// typed lines (button presses, input fields, mouse, touch, wait), printing what changed after each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed whenever the arguments or the screen name are wrong. The first part lists the
    /// command-line options; the second lists the line forms that Do and Press accept.
    /// </summary>
    const string Usage = "usage: host <home|gallery|pictures-music|song|staff|paint|touch|fade> [--data DIR] [--edition CODE] [--level N] [--json FILE] [--store DIR] [--account EMAIL:PASSWORD]\n" +
        "lines: <method> [arg] | <object>[#n].<method> [arg] | type <field> <text> | set <object> <member> <value> | show <object> <member> | mouse down|move|up X Y | touch began|moved|stationary|ended X Y | wait <seconds> | load <scene>";

    /// <summary>
    /// Filled by the log callback and drained by Print. Every access locks the list itself, so
    /// lines logged while Print copies and clears it are neither lost nor printed twice.
    /// </summary>
    static readonly List<string> logs = new List<string>();
    /// <summary>
    /// The last snapshot printed, keyed by object path. Print compares the next snapshot with it
    /// and then replaces it.
    /// </summary>
    static Dictionary<string, string> shown = new Dictionary<string, string>();
    /// <summary>
    /// The touch given to every frame, or null when no finger is down. Frames clears an Ended or
    /// Canceled touch after one frame and turns any other phase into Stationary.
    /// </summary>
    static Touch? touch;
    // The engine's own console writes are silenced: its log lines are printed here, once.
    static TextWriter Out;

    /// <summary>
    /// Returns 2 on a usage error. Returns 0 when standard input ends or the engine asks to quit.
    /// </summary>
    public static int Main(string[] args)
    {
        // Out keeps the real standard output; every Console write after the next line goes
        // nowhere.
        Out = Console.Out;
        Console.SetOut(TextWriter.Null);
        Dictionary<string, string> opt = new Dictionary<string, string>();
        // Options are pairs after the screen name. For example, "home --level 3 --data d" gives
        // level=3 and data=d. With an even argument count the last option has no value, and the
        // next line rejects it.
        for (int i = 1; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-')] = args[i + 1];
        if (args.Length == 0 || args.Length % 2 == 0) { Out.WriteLine(Usage); return 2; }
        string screen = args[0];

        if (opt.TryGetValue("data", out string data))
        {
            // The folder is created first, and its absolute path goes into the environment
            // variable, so a relative --data works from any working directory.
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.GetFullPath(data));
        }
        if (opt.ContainsKey("account") && !opt.ContainsKey("store")) { Out.WriteLine("--account needs --store"); return 2; }
        StoreServer server = null;
        if (opt.TryGetValue("store", out string store))
        {
            server = StartStore(store);
            if (opt.TryGetValue("account", out string account))
                server.AddAccount(account.Substring(0, account.IndexOf(':')), account.Substring(account.IndexOf(':') + 1));
        }
        Application.logMessageReceived += (text, stack, type) =>
        {
            // Errors show where they were raised: the first frame of their stack.
            string at = type == LogType.Log || type == LogType.Warning ? "" : " (" + System.Text.RegularExpressions.Regex.Replace((stack ?? "").Split('\n')[0].Trim(), " in .*:line ", ":") + ")";
            // Plain logs get "log: "; other types get their lowercased name, such as "warning: "
            // or "exception: ".
            lock (logs) logs.Add((type == LogType.Log ? "log: " : type.ToString().ToLowerInvariant() + ": ") + text + at);
        };

        if (opt.TryGetValue("edition", out string edition))
        {
            GameState.Instance.ActiveUserLanguaje = edition;
            // Only the home screen stores the edition in the database; other screens just set the
            // language in GameState.
            if (screen == "home") StoreEdition(edition);
        }
        // int.Parse throws on a level that is not a whole number, before any screen is built.
        if (opt.TryGetValue("level", out string level)) GameState.Instance.ActiveUserAge = int.Parse(level);
        // The file's root must be a JSON object, because an array becomes a List and the cast to
        // IDictionary fails.
        if (opt.TryGetValue("json", out string json))
            GameState.Instance.GameData = (IDictionary)FromJson(JsonDocument.Parse(File.ReadAllText(json)).RootElement);

        // Stays null for the touch and fade screens, so presses there search only the scripts of
        // the live objects.
        MonoBehaviour main = null;
        switch (screen)
        {
            case "home": main = Scenes.Home(); break;
            case "gallery": main = Scenes.Gallery(); break;
            case "pictures-music": main = Scenes.PicturesMusic(); break;
            case "song": main = Scenes.Song(); break;
            case "staff": main = Scenes.Staff(); break;
            case "paint": main = Scenes.Paint(); break;
            case "touch": Scenes.Touch(); break;
            case "fade": Scenes.Fade(); break;
            default: Out.WriteLine(Usage); return 2;
        }
        // One simulated second is 30 frames, run before the song data is loaded.
        Frames(1);
        if (main is VideoPentagramaScript song)
            song.StartCoroutine(song.loadData(GameState.Instance.GameData));
        Frames(0.2f);
        // shown starts empty, so this first print lists every object.
        Print();

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line == "" || line.StartsWith("#")) continue;
            Out.WriteLine("> " + line);
            try { Do(line, main); }
            catch (Exception e) { Out.WriteLine("  ? " + e.Message); }
            // wait and touch run their own frames, and show only reads. Every other line gets 0.2
            // s (6 frames) before the changes are printed.
            if (!new[] { "wait", "touch", "show" }.Contains(line.Split(' ')[0])) Frames(0.2f);
            Print();
        }
        server?.Stop();
        return 0;
    }

    // The tables made for the edition, as the versions scene finds them.
    public static DBManager NewDatabase(string edition)
    {
        GameState.Instance.ActiveUserLanguaje = edition;
        DBManager db = new DBManager();
        IEnumerator create = db.CreateDatabase();
        while (create.MoveNext()) { }
        return db;
    }

    // Stands for the versions scene: the edition is stored before the home screen opens.
    public static DBManager StoreEdition(string edition)
    {
        DBManager db = NewDatabase(edition);
        db.updateLanguaje();
        return db;
    }

    // The store/bucket/catalog stand-in on a free port of 127.0.0.1, with the code's https addresses sent to it.
    public static StoreServer StartStore(string folder)
    {
        // Port 0 makes the system pick a free port. The listener is stopped at once so StoreServer
        // can bind that port itself.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        StoreServer server = new StoreServer(port, folder);
        server.Start();
        // UNITY_WWW_BASE holds the loopback address, with the port found above.
        Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://127.0.0.1:" + port);
        return server;
    }

    static void Do(string line, MonoBehaviour main)
    {
        // w[0] is the command and rest is everything after it; p holds the words of rest.
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = w.Length > 1 ? w[1].Trim() : null;
        string[] p = rest?.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "wait":
                Frames(float.Parse(rest, CultureInfo.InvariantCulture));
                return;
            case "load":
                UnityEngine.SceneManagement.SceneManager.LoadScene(rest);
                return;
            case "set":
                // The value is the words after the object and member, joined with single spaces.
                // For example, "set title text Hello  world" sets "Hello world".
                Set(p[0], p[1], string.Join(" ", p.Skip(2)), false);
                return;
            case "show":
                Set(p[0], p[1], null, true);
                return;
            case "type":
                // type splits only once, so the text keeps its inner spaces. The first script with
                // a public field of that name holding an InputField wins.
                string[] f = rest.Split(' ', 2);
                foreach (MonoBehaviour s in Scripts(main))
                    if (s.GetType().GetField(f[0])?.GetValue(s) is InputField input)
                    {
                        input.text = f.Length > 1 ? f[1] : "";
                        return;
                    }
                throw new Exception("no input field " + f[0]);
            case "mouse":
                // The button is held on down, and stays held on move only if it was already held;
                // up releases it.
                Input.SetMouse(new Vector2(Num(p[1]), Num(p[2])), p[0] == "down" || p[0] == "move" && Input.GetMouseButton(0));
                return;
            case "touch":
                // The phase is parsed case-insensitively, for example "touch Ended 10 20".
                TouchPhase phase = Enum.Parse<TouchPhase>(p[0], true);
                touch = new Touch { position = new Vector2(Num(p[1]), Num(p[2])), phase = phase };
                // 1/30 s rounds to exactly one frame.
                Frames(1 / 30f);
                return;
        }
        // Any other first word is taken as a button press.
        Press(w[0], rest, main);
    }

    // A button press: the first script of the screen (or of the named object) with a public method of
    // that name taking the given number of arguments.
    static void Press(string name, string arg, MonoBehaviour main)
    {
        // "PaintMenu.selectColor" calls selectColor on an object named PaintMenu. A name without a
        // dot searches the screen's scripts.
        string method = name.Substring(name.LastIndexOf('.') + 1);
        // With an object named, every MonoBehaviour on it is searched. Without one, Scripts limits
        // the search to the game's assembly.
        IEnumerable<MonoBehaviour> scripts = name.Contains('.') ? Named(name.Substring(0, name.LastIndexOf('.'))).GetComponents<MonoBehaviour>() : Scripts(main);
        foreach (MonoBehaviour s in scripts)
        {
            // Only public methods declared in the game's assembly count. The parameter count must
            // be 1 when an argument was typed, otherwise 0. Among overloads, the first one
            // reflection returns is used.
            MethodInfo m = s.GetType().GetMethods().FirstOrDefault(x => x.Name == method
                && x.DeclaringType.Assembly == typeof(GameState).Assembly && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            // The typed argument is converted to the parameter's type by Arg.
            object[] a = arg == null ? new object[0] : new[] { Arg(arg, m.GetParameters()[0].ParameterType) };
            try
            {
                // A method that returns an IEnumerator is run as a coroutine on the same script.
                if (m.Invoke(s, a) is IEnumerator routine) s.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside the method is logged through the engine, so it prints
                // as a log line and not as "  ? ".
                Debug.LogException(e.InnerException);
            }
            return;
        }
        throw new Exception("no button " + name);
    }

    // "name" is the first live object of that name, "name#2" the second.
    static GameObject Named(string name)
    {
        int hash = name.LastIndexOf('#');
        // hash > 0 means a leading # is part of the name and not an index. "Nivel1#2" is the
        // second object named Nivel1, in EngineHost.Objects order.
        int nth = hash > 0 ? int.Parse(name.Substring(hash + 1)) : 1;
        if (hash > 0) name = name.Substring(0, hash);
        // Only the object's own name is matched, not its path as Snapshot prints it.
        return EngineHost.Objects.Where(g => g.name == name).Skip(nth - 1).FirstOrDefault() ?? throw new Exception("no object " + name);
    }

    // A public field or property of the first component of the object that has it (an edit in the inspector).
    static void Set(string obj, string member, string value, bool show)
    {
        // Components are tried in order. On the first one with a public field or property of that
        // name, the field is used if both exist.
        foreach (Component c in Named(obj).GetComponents<Component>())
        {
            FieldInfo f = c.GetType().GetField(member);
            PropertyInfo p = c.GetType().GetProperty(member);
            if (f == null && p == null) continue;
            Type type = f?.FieldType ?? p.PropertyType;
            if (show)
            {
                object v = f != null ? f.GetValue(c) : p.GetValue(c);
                // Textures print through Tex; any other value prints through its ToString.
                Out.WriteLine("  " + obj + " " + member + " = " + (v is Texture t ? Tex(t) : v));
            }
            else if (f != null) f.SetValue(c, Arg(value, type));
            else p.SetValue(c, Arg(value, type));
            return;
        }
        throw new Exception("no " + member + " on " + obj);
    }

    static object Arg(string arg, Type type)
    {
        // Enum names are matched case-insensitively.
        if (type.IsEnum) return Enum.Parse(type, arg, true);
        if (typeof(Texture).IsAssignableFrom(type))
        {
            // The 2x2 size is only a start: LoadImage takes the size from the file. The name comes
            // from the file name without its extension.
            Texture2D t = new Texture2D(2, 2);
            t.LoadImage(File.ReadAllBytes(arg));
            t.name = Path.GetFileNameWithoutExtension(arg);
            return t;
        }
        if (type == typeof(int)) return int.Parse(arg);
        if (type == typeof(float)) return Num(arg);
        if (type == typeof(bool)) return bool.Parse(arg);
        if (type == typeof(Color))
        {
            string hex = arg.TrimStart('#');
            // Six or eight hex digits are read as RGB or RGBA. For example, "#FF8000" gives bytes
            // FF, 80, 00 and alpha 255, because index 6 lies past the string.
            if ((hex.Length == 6 || hex.Length == 8) && int.TryParse(hex, NumberStyles.HexNumber, null, out _))
            {
                byte B(int i) => i < hex.Length ? byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) : (byte)255;
                return (Color)new Color32(B(0), B(2), B(4), B(6));
            }
            // Otherwise the text must name a static Color property, case-insensitively, such as
            // "red" for Color.red.
            PropertyInfo named = typeof(Color).GetProperty(arg, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named == null) throw new Exception("no colour " + arg);
            return named.GetValue(null);
        }
        // Any other type gets the raw string.
        return arg;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under every system locale.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // The screen's scripts: the main one first, then every script of the live objects in order.
    static List<MonoBehaviour> Scripts(MonoBehaviour main)
    {
        List<MonoBehaviour> all = new List<MonoBehaviour>();
        // The main script comes first, so a method it shares with other scripts is pressed on it.
        // Duplicates are skipped by the Contains check below.
        if (main != null) all.Add(main);
        // The objects are copied first, so objects created or destroyed during the scan do not
        // disturb the loop.
        foreach (GameObject g in EngineHost.Objects.ToArray())
            foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
                if (b.GetType().Assembly == typeof(GameState).Assembly && !all.Contains(b)) all.Add(b);
        return all;
    }

    // Runs frames for that much simulated time, giving the background downloads a moment of real time.
    static void Frames(float seconds)
    {
        // 30 frames per simulated second, and at least one: 0.2 gives 6, and 0.01 rounds to 0 and
        // becomes 1.
        int n = Math.Max(1, (int)Math.Round(seconds * 30));
        for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
        {
            if (touch.HasValue) Input.SetTouches(touch.Value);
            else Input.SetTouches();
            EngineHost.Step();
            if (touch.HasValue)
            {
                TouchPhase ph = touch.Value.phase;
                // An Ended or Canceled touch is seen for one frame only. Began or Moved becomes
                // Stationary after its first frame, until the next touch line.
                if (ph == TouchPhase.Ended || ph == TouchPhase.Canceled) touch = null;
                else touch = new Touch { position = touch.Value.position, phase = TouchPhase.Stationary };
            }
            // Each frame waits 2 ms of real time.
            Thread.Sleep(2);
        }
    }

    // Prints the new log lines (scenes loaded and addresses opened among them), then what changed on the screen.
    static void Print()
    {
        string[] lines;
        lock (logs) { lines = logs.ToArray(); logs.Clear(); }
        // Lines that differ only in their numbers are shown once, in order of first appearance, with the count and the last one.
        foreach (IGrouping<string, string> g in lines.GroupBy(l => System.Text.RegularExpressions.Regex.Replace(l, @"-?\d+(\.\d+)?", "#")))
        {
            string last = g.Last(), more = g.Count() == 1 ? "" : " (x" + g.Count() + (last == g.First() ? "" : ", last: " + last.Substring(last.IndexOf(": ") + 2)) + ")";
            Out.WriteLine("  " + g.First() + more);
        }
        Dictionary<string, string> now = Snapshot();
        // An object turned off with its parent, with nothing else changed, is not listed again.
        bool Hidden(string k) => shown.TryGetValue(k, out string o) && o.StartsWith("on") && now.TryGetValue(k, out string v) && v.StartsWith("off");
        foreach (KeyValuePair<string, string> kv in now)
            if (!shown.TryGetValue(kv.Key, out string old) || old != kv.Value)
                if (!(Hidden(kv.Key) && old.Substring(2) == kv.Value.Substring(3) && kv.Key.Contains('/') && Hidden(kv.Key.Substring(0, kv.Key.LastIndexOf('/')))))
                    Out.WriteLine("  " + kv.Key + ": " + kv.Value);
        // Keys missing from the new snapshot are printed as gone.
        foreach (string gone in shown.Keys.Where(k => !now.ContainsKey(k))) Out.WriteLine("  " + gone + ": gone");
        shown = now;
    }

    // One line per object: its path, on/off, and what it shows (non-default values only).
    static Dictionary<string, string> Snapshot()
    {
        Dictionary<string, string> s = new Dictionary<string, string>();
        foreach (GameObject g in EngineHost.Objects.ToArray())
        {
            string path = g.name;
            // The path is the names from the root down, joined with "/".
            for (Transform t = g.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            string key = path;
            // Repeated paths get "#2", "#3" and so on, in object order. These numbers are separate
            // from the "#n" that Named counts by name.
            for (int n = 2; s.ContainsKey(key); n++) key = path + "#" + n;
            // activeInHierarchy makes a child count as off whenever any parent is off.
            List<string> p = new List<string> { g.activeInHierarchy ? "on" : "off" };
            if (g.transform.localPosition != Vector3.zero) p.Add("pos " + V(g.transform.localPosition));
            if (g.transform.localScale != Vector3.one) p.Add("scale " + V(g.transform.localScale));
            foreach (Component c in g.GetComponents<Component>())
            {
                switch (c)
                {
                    // Newlines in texts are shown as \n, keeping each object on one line.
                    case Text t: if (t.text != "") p.Add("text \"" + t.text.Replace("\n", "\\n") + "\""); break;
                    case InputField f: if (f.text != "") p.Add("input \"" + f.text + "\""); break;
                    case RawImage r:
                        if (r.texture != null) p.Add("texture " + Tex(r.texture));
                        Vector2 size = ((RectTransform)r.transform).sizeDelta;
                        // 100x100 is the size treated as default and left out.
                        if (size != new Vector2(100, 100)) p.Add("size " + V(size));
                        break;
                    case Image i:
                        if (i.sprite != null) p.Add("sprite " + i.sprite.name);
                        break;
                    case SpriteRenderer sr: if (sr.sprite != null) p.Add("sprite " + sr.sprite.name + " " + Tex(sr.sprite.texture)); break;
                    // This case comes after SpriteRenderer, so sprite renderers are described only
                    // by the case above.
                    case Renderer r:
                        if (r.sharedMaterial == null) break;
                        if (r.sharedMaterial.mainTexture != null) p.Add("texture " + Tex(r.sharedMaterial.mainTexture));
                        if (r.sharedMaterial.color != Color.white) p.Add("color " + Hex(r.sharedMaterial.color));
                        break;
                    // Sliders always print their value, with two decimals.
                    case Slider sl: p.Add("value " + sl.value.ToString("0.00", CultureInfo.InvariantCulture)); break;
                    case AudioSource a:
                        if (a.clip != null) p.Add((a.isPlaying ? "playing " : "stopped ") + a.time.ToString("0.0", CultureInfo.InvariantCulture) + "/" + a.clip.length.ToString("0.0", CultureInfo.InvariantCulture) + "s");
                        break;
                }
                // Checked outside the switch, so Text, Image and RawImage also get their tint when
                // it is not white.
                if (c is Graphic gr && gr.color != Color.white) p.Add("color " + Hex(gr.color));
                if (c is tk2dBaseSprite sp && sp.color != Color.white) p.Add("color " + Hex(sp.color));
            }
            s[key] = string.Join(", ", p);
        }
        return s;
    }

    static string V(Vector2 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", v.x, v.y);
    static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);

    static string Hex(Color c)
    {
        // The conversion to Color32 scales each channel from 0–1 to 0–255, so Color.red gives
        // FF0000FF.
        Color32 k = c;
        return k.r.ToString("X2") + k.g.ToString("X2") + k.b.ToString("X2") + k.a.ToString("X2");
    }

    // Name and size, and for a readable texture its three commonest colours with pixel counts.
    static string Tex(Texture t)
    {
        if (t == null) return "none";
        string text = (string.IsNullOrEmpty(t.name) ? "(unnamed)" : t.name) + " " + t.width + "x" + t.height;
        // Pixels are grouped by their packed RGBA value. The three largest groups print as
        // "RRGGBBAA:count".
        if (t is Texture2D t2)
            text += " " + string.Join(" ", t2.GetPixels32().GroupBy(p => (uint)(p.r << 24 | p.g << 16 | p.b << 8 | p.a)).OrderByDescending(x => x.Count()).Take(3).Select(x => x.Key.ToString("X8") + ":" + x.Count()));
        return text;
    }

    static object FromJson(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> d = new Dictionary<string, object>();
                // A repeated key keeps its last value.
                foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = FromJson(p.Value);
                return d;
            case JsonValueKind.Array: return e.EnumerateArray().Select(FromJson).ToList();
            case JsonValueKind.String: return e.GetString();
            // Whole numbers that fit in an int become int; others, such as 3.5 or 3000000000,
            // become double.
            case JsonValueKind.Number: return e.TryGetInt32(out int i) ? i : e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            // JSON null gives null.
            default: return null;
        }
    }
}
