// Stand-in for Unity's SystemInfo: a device id kept in the persistent folder (or GAME_DEVICE_ID), and plain device facts.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_Id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string env = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(env)) return s_Id = env;
                string file = Path.Combine(Engine.PersistentPath, "device_id");
                try
                {
                    if (File.Exists(file)) s_Id = File.ReadAllText(file).Trim();
                    if (string.IsNullOrEmpty(s_Id))
                    {
                        s_Id = Guid.NewGuid().ToString("N");
                        Directory.CreateDirectory(Engine.PersistentPath);
                        File.WriteAllText(file, s_Id);
                    }
                }
                catch (IOException) { s_Id = s_Id ?? Guid.NewGuid().ToString("N"); }
                return s_Id;
            }
        }

        /// <summary>
        /// A fixed model name, unlike Unity, which reports the real device's model.
        /// </summary>
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }
}
