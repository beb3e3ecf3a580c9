// Stand-in for Unity's Application: level loading through the host's scene table, paths, reachability, OpenURL and Quit.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
        public static int loadedLevel { get { return Engine.LoadedLevel; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static string dataPath { get { return Engine.DataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Engine.DataPath, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                string p = Engine.PersistentPath;
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }

        public static void LoadLevel(string name) { Engine.RequestLevel(name); }

        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLevelAsync(name); }

        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Quit();
        }
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }
}
