// Stand-in for Unity's Application: level loading through the host's scene table, paths, reachability, OpenURL and Quit.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get { return Engine.LoadedLevelName; } }

        public static string dataPath { get { return Engine.DataPath; } }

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
            // Only logs the address; Unity opens it in the system browser.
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
        /// <summary>
        /// Unity's ReachableViaCarrierDataNetwork (1) is missing here.
        /// </summary>
        ReachableViaLocalAreaNetwork = 2
    }
}
