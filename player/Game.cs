// Does Unity's part for the game: registers the scenes and prefabs (Layouts/), points the client at the server from a setting, runs the frames.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Game
    {
        public const float FRAME = 1f / 30f;

        /// The server the client talks to: env GAME_SERVER_URL, else 127.0.0.1 at GAME_SERVER_PORT (default 18080).
        public static string ServerUrlFromSettings()
        {
            var url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (!string.IsNullOrEmpty(url)) return url;
            var port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            return "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? "18080" : port) + "/";
        }

        public static void Boot(string serverUrl)
        {
            KPlatformConfig.SERVER_ADDRESS = serverUrl;
            KPlatformConfig.SERVER_DOWNLOAD_FILE = serverUrl;
            foreach (var file in Directory.GetFiles(Path.Combine(Layout.Folder, "Scenes"), "*.txt"))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                Engine.RegisterScene(name, () => Layout.BuildScene(Path.Combine("Scenes", name + ".txt")));
            }
            LoadClips();
            var prefabs = Path.Combine(Layout.Folder, "Prefabs");
            foreach (var file in Directory.GetFiles(prefabs, "*.txt", SearchOption.AllDirectories))
            {
                var rel = Path.GetRelativePath(prefabs, file).Replace('\\', '/');
                var path = rel.Substring(0, rel.Length - 4);
                Action<GameObject> build = go => Layout.BuildPrefab(Path.Combine("Prefabs", rel), go);
                // a first line `# prefabs: A B ...` makes the file the layout of those prefabs of its folder
                var first = File.ReadLines(file).FirstOrDefault() ?? "";
                if (first.StartsWith("# prefabs:"))
                {
                    var folder = path.Contains('/') ? path.Substring(0, path.LastIndexOf('/') + 1) : "";
                    foreach (var name in first.Substring(10).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        Engine.RegisterPrefab(folder + name, build);
                    continue;
                }
                var range = Regex.Match(path, @"\{(\d+)\.\.(\d+)\}");
                if (!range.Success) { Engine.RegisterPrefab(path, build); continue; }
                for (int i = int.Parse(range.Groups[1].Value); i <= int.Parse(range.Groups[2].Value); i++)
                    Engine.RegisterPrefab(path.Replace(range.Value, i.ToString()), build);
            }
        }

        /// The bone animations' clips, as the animation assets hold them (Layouts/Clips.txt): `names length [loop] [time=tag ...]`,
        /// where the names may hold `{a,b}` alternatives and `{0..n}` ranges.
        static void LoadClips()
        {
            foreach (var raw in File.ReadAllLines(Path.Combine(Layout.Folder, "Clips.txt")))
            {
                var parts = raw.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || parts[0].StartsWith("#")) continue;
                foreach (var clip in Expand(parts[0]))
                {
                    SmoothMoves.BoneAnimation.SetClipLength(clip, float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), parts.Contains("loop"));
                    foreach (var trigger in parts.Skip(2).Where(p => p.Contains('=')))
                        SmoothMoves.BoneAnimation.AddUserTrigger(clip, float.Parse(trigger.Split('=')[0], System.Globalization.CultureInfo.InvariantCulture), trigger.Split('=')[1]);
                }
            }
        }

        static System.Collections.Generic.IEnumerable<string> Expand(string name)
        {
            var m = Regex.Match(name, @"\{([^}]*)\}");
            if (!m.Success) { yield return name; yield break; }
            var range = Regex.Match(m.Groups[1].Value, @"^(\d+)\.\.(\d+)$");
            var items = range.Success
                ? Enumerable.Range(int.Parse(range.Groups[1].Value), int.Parse(range.Groups[2].Value) - int.Parse(range.Groups[1].Value) + 1).Select(i => i.ToString())
                : m.Groups[1].Value.Split(',');
            foreach (var item in items)
                foreach (var rest in Expand(name.Substring(0, m.Index) + item + name.Substring(m.Index + m.Length)))
                    yield return rest;
        }

        /// Runs frames for the given game time; paced to real time when `paced`, else as fast as the network allows.
        public static void Run(float seconds, bool paced = false)
        {
            for (float t = 0; t < seconds; t += FRAME)
            {
                Engine.WaitForRequests(10000);
                Engine.Step(FRAME);
                if (paced) Thread.Sleep((int)(FRAME * 1000));
            }
        }

        /// Runs frames until the test holds, at most `seconds` of game time.
        public static bool RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds; t += FRAME)
            {
                if (done()) return true;
                Engine.WaitForRequests(10000);
                Engine.Step(FRAME);
            }
            return done();
        }
    }
}
