// The game's data files as the resource server offers them: the list with MD5s (net_version_ctrl.txt),
// the files themselves, and a few values the actions need from data_all (when it holds readable JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class ResourceStore
    {
        readonly ServerSettings mSettings;
        string mDir;
        readonly Dictionary<string, (long size, DateTime time, string md5)> mMd5Cache = new Dictionary<string, (long, DateTime, string)>();
        readonly object mLock = new object();
        JsonObject mDataAll;
        (long size, DateTime time) mDataAllStamp;

        public ResourceStore(ServerSettings settings)
        {
            mSettings = settings;
            mDir = settings.ResolveDataDir();
        }

        /// The folder served; looked for again while it does not exist yet.
        public string Dir
        {
            get
            {
                lock (mLock)
                {
                    if (mDir == null || !Directory.Exists(mDir)) mDir = mSettings.ResolveDataDir() ?? mDir;
                    return mDir;
                }
            }
        }

        /// Relative paths ("JsonData/data_all.ab") of every file served, sorted.
        public List<string> ListFiles()
        {
            var files = new List<string>();
            var dir = Dir;
            if (dir == null || !Directory.Exists(dir)) return files;
            foreach (var full in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                var rel = Path.GetRelativePath(dir, full).Replace('\\', '/');
                bool hidden = false;
                foreach (var part in rel.Split('/')) if (part.StartsWith(".")) hidden = true;
                if (!hidden) files.Add(rel);
            }
            files.Sort(StringComparer.Ordinal);
            return files;
        }

        /// MD5 as KDataUtil.sCreateMD5 gives it: 32 upper-case hex digits.
        public static string Md5(byte[] data)
        {
            var hash = MD5.HashData(data);
            var sb = new StringBuilder(32);
            foreach (var b in hash) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        public string FileMd5(string rel)
        {
            var full = FullPath(rel);
            var info = new FileInfo(full);
            lock (mLock)
            {
                if (mMd5Cache.TryGetValue(rel, out var c) && c.size == info.Length && c.time == info.LastWriteTimeUtc) return c.md5;
            }
            var md5 = Md5(File.ReadAllBytes(full));
            lock (mLock) mMd5Cache[rel] = (info.Length, info.LastWriteTimeUtc, md5);
            return md5;
        }

        /// "file,md5" lines joined by '\n' with no newline at the end (KResCheckManager splits on ',' and '\n' into pairs).
        public string VersionCtrlText()
        {
            var lines = new List<string>();
            foreach (var rel in ListFiles()) lines.Add(rel + "," + FileMd5(rel));
            return string.Join("\n", lines);
        }

        /// The res version: the setting, else computed from the file list and MD5s.
        public string ResVersion()
        {
            if (!string.IsNullOrEmpty(mSettings.ResVersion)) return mSettings.ResVersion;
            var md5 = Md5(Encoding.UTF8.GetBytes(VersionCtrlText()));
            return "1.0." + (Convert.ToUInt32(md5.Substring(0, 6), 16) % 100000);
        }

        public string FullPath(string rel)
        {
            var dir = Dir;
            if (dir == null || string.IsNullOrEmpty(rel)) return null;
            var full = Path.GetFullPath(Path.Combine(dir, rel));
            var root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.Ordinal)) return null;
            return full;
        }

        public byte[] ReadFile(string rel)
        {
            var full = FullPath(rel);
            if (full == null || !File.Exists(full)) return null;
            return File.ReadAllBytes(full);
        }

        /// data_all's JSON when the file holds it as readable text (first '{' to its end); else null.
        public JsonObject DataAll()
        {
            var full = FullPath("JsonData/data_all.ab");
            if (full == null || !File.Exists(full)) return null;
            var info = new FileInfo(full);
            lock (mLock)
            {
                if (mDataAll != null && mDataAllStamp == (info.Length, info.LastWriteTimeUtc)) return mDataAll;
            }
            JsonObject obj = null;
            try
            {
                var text = Encoding.UTF8.GetString(File.ReadAllBytes(full));
                int start = text.IndexOf('{');
                int end = text.LastIndexOf('}');
                if (start >= 0 && end > start) obj = JsonNode.Parse(text.Substring(start, end - start + 1)) as JsonObject;
            }
            catch (Exception) { obj = null; }
            lock (mLock)
            {
                mDataAll = obj;
                mDataAllStamp = (info.Length, info.LastWriteTimeUtc);
            }
            return obj;
        }

        /// static_values[key] from data_all, else the default.
        public int StaticValue(string key, int def)
        {
            var sv = DataAll()?["static_values"];
            return Json.Int(sv?[key], def);
        }

        /// vip_data[vip][field] from data_all (an array or an object keyed by level), else the default.
        public int VipValue(int vip, string field, int def)
        {
            var vd = DataAll()?["vip_data"];
            JsonNode row = null;
            if (vd is JsonArray arr && vip >= 0 && vip < arr.Count) row = arr[vip];
            else if (vd is JsonObject o && o.TryGetPropertyValue(vip.ToString(), out var r)) row = r;
            return Json.Int(row?[field], def);
        }

        /// Hero ids (and default weapons) offered at character creation.
        public List<int[]> StartHeroes()
        {
            if (mSettings.StartHeroes != null && mSettings.StartHeroes.Count > 0) return mSettings.StartHeroes;
            var list = new List<int[]>();
            var hd = DataAll()?["hero_data"];
            if (hd is JsonObject ho)
            {
                foreach (var kv in ho)
                {
                    if (!int.TryParse(kv.Key, out int id)) continue;
                    list.Add(new[] { id, HeroWeapon(kv.Value) });
                    if (list.Count == 3) break;
                }
            }
            else if (hd is JsonArray ha)
            {
                for (int i = 0; i < ha.Count && list.Count < 3; i++)
                    if (ha[i] != null) list.Add(new[] { Json.Int(ha[i]["hero_id"] ?? ha[i]["id"], i), HeroWeapon(ha[i]) });
            }
            if (list.Count == 0) { list.Add(new[] { 1, 0 }); list.Add(new[] { 2, 0 }); list.Add(new[] { 3, 0 }); }
            return list;
        }

        static int HeroWeapon(JsonNode hero)
        {
            if (hero is not JsonObject o) return 0;
            foreach (var k in new[] { "default_weapon", "weapon_id", "weapon" })
                if (o.TryGetPropertyValue(k, out var v)) return Json.Int(v, 0);
            return 0;
        }
    }
}
