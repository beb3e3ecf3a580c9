// The player: starts the game at its first scene and takes typed commands for what a finger would do.
//   click <path>          tap the object (NGUI's camera sends it press and click), then half a second passes;
//                         <path>#n is the n-th object of that path
//   type <path> <text>    type text into the UIInput at path
//   screen                print the active widgets as the screen shows them
//   wait <seconds>        let the game run
//   drag <x1> <y1> <x2> <y2>  a finger pressed at a screen point, moved to another and lifted
//   tap                   a finger touches the screen (its middle) and lifts, then half a second passes
//   back                  press the device's back key
//   pause / resume        send the app to the background and bring it back
//   quit
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            // the game's log goes to a file (GAME_LOG, default player.log in the temp folder), errors also to stderr
            var log = new System.IO.StreamWriter(Environment.GetEnvironmentVariable("GAME_LOG")
                ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "player.log")) { AutoFlush = true };
            Debug.WriteToConsole = false;
            Debug.Hook = (type, text) =>
            {
                lock (log) log.WriteLine(type + ": " + text);
                if (type == LogType.Error || type == LogType.Exception) Console.Error.WriteLine("! " + text.Split('\n')[0]);
            };
            Game.Boot(Game.ServerUrlFromSettings());
            Engine.LoadScene("SplashScene");
            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (true)
            {
                if (commands.TryTake(out var line))
                {
                    Console.Out.Flush();
                    if (!Command(line.Trim())) return 0;
                }
                else if (commands.IsCompleted) return 0;
                else Game.Run(Game.FRAME, true);
            }
        }

        public static bool Command(string line)
        {
            if (line.Length == 0) return true;
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (parts[0])
                {
                    case "quit": return false;
                    case "wait": Game.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), true); break;
                    case "screen": Console.Write(Screen()); break;
                    case "click": Click(parts[1]); Game.Run(0.5f, true); break;
                    case "type": TypeLine(parts[1]); break;
                    case "drag": Drag(parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                    case "tap": Drag(new[] { "480", "320", "480", "320" }); break;
                    case "back":
                        Input.HostKey(KeyCode.Escape, true); Game.Run(Game.FRAME);
                        Input.HostKey(KeyCode.Escape, false); Game.Run(Game.FRAME);
                        break;
                    case "pause": Engine.SendToAll("OnApplicationPause", true); break;
                    case "resume": Engine.SendToAll("OnApplicationPause", false); Game.Run(Game.FRAME); break;
                    default: Console.WriteLine("? commands: click <path> | type <path> <text> | screen | wait <seconds> | drag <x1> <y1> <x2> <y2> | tap | back | pause | resume | quit"); break;
                }
            }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
            return true;
        }

        public static void Drag(string[] xy)
        {
            float F(int i) => float.Parse(xy[i], System.Globalization.CultureInfo.InvariantCulture);
            Input.mousePosition = new Vector3(F(0), F(1), 0);
            Input.HostMouseButton(0, true);
            Game.Run(0.1f, true);
            Input.mousePosition = new Vector3(F(2), F(3), 0);
            Game.Run(0.1f, true);
            Input.HostMouseButton(0, false);
            Game.Run(0.5f, true);
        }

        public static void Click(string path)
        {
            var go = Find(path) ?? throw new Exception("no active object " + path);
            UICamera.Click(go);
            Game.Run(Game.FRAME);
        }

        /// `path text`: the path is the longest start of the line that names an active object (paths may hold spaces).
        static void TypeLine(string line)
        {
            GameObject go = null;
            string text = "";
            for (int cut = line.Length; cut > 0 && go == null; cut = line.LastIndexOf(' ', cut - 1))
            {
                go = Find(line.Substring(0, cut));
                text = cut < line.Length ? line.Substring(cut + 1) : "";
            }
            if (go == null) throw new Exception("no active object in " + line);
            TypeText(go, text);
        }

        public static void TypeText(string path, string text) => TypeText(Find(path) ?? throw new Exception("no active object " + path), text);

        public static void TypeText(GameObject go, string text)
        {
            var path = go.name;
            var input = go.GetComponent<UIInput>() ?? throw new Exception(path + " is no input");
            input.text = text;
        }

        /// An active object by its full path from a root, or by its name alone when that name is unique on screen;
        /// `path#n` is the n-th of the objects with that path (copies of one prefab share their names).
        public static GameObject Find(string path)
        {
            var nth = System.Text.RegularExpressions.Regex.Match(path, @"^(.+)#(\d+)$");
            int n = nth.Success ? int.Parse(nth.Groups[2].Value) : 1;
            if (nth.Success) path = nth.Groups[1].Value;
            var found = new List<(GameObject go, string path)>();
            foreach (var root in Engine.RootObjects())
                Walk(root.transform, root.name, (go, p) => { if (p == path || go.name == path) found.Add((go, p)); });
            var exact = found.FindAll(f => f.path == path);
            if (exact.Count > 0) found = exact;
            else if (found.Count != 1 && !nth.Success) return null;
            return n <= found.Count ? found[n - 1].go : null;
        }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var root in Engine.RootObjects())
                Walk(root.transform, root.name, (go, p) =>
                {
                    var input = go.GetComponent<UIInput>();
                    var button = go.GetComponent<UIButton>();
                    var label = go.GetComponent<UILabel>();
                    bool inputLabel = go.transform.parent != null && go.transform.parent.GetComponent<UIInput>() != null;
                    if (input != null) sb.AppendLine(p + " [input] \"" + Plain(input.text) + "\"");
                    else if (label != null && label.enabled && !inputLabel && !string.IsNullOrEmpty(label.text)) sb.AppendLine(p + " \"" + Plain(label.text) + "\"");
                    if (button != null) sb.AppendLine(p + (button.isEnabled ? " [button]" : " [button, off]"));
                });
            return sb.ToString();
        }

        /// The text without NGUI's colour tags ([ff0000] ... [-]).
        static string Plain(string text) => System.Text.RegularExpressions.Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "").Replace("\n", " / ");

        static void Walk(Transform t, string path, Action<GameObject, string> visit)
        {
            if (!t.gameObject.activeInHierarchy) return;
            visit(t.gameObject, path);
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i);
                Walk(c, path + "/" + c.name, visit);
            }
        }
    }
}
