using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// App-wide settings; WebUrl and LocalApps come from StreamingAssets/config.json.
    /// </summary>
    public class AppConst
    {
        public static bool UpdateMode = false;
        public static bool DebugMode = false;
        /// <summary>Base URL of the update server, ending in "/".</summary>
        public static string WebUrl = "";
        /// <summary>Sub-apps packaged in StreamingAssets.</summary>
        public static string[] LocalApps = new string[0];

        private class Config
        {
            public string WebUrl = "";
            public string[] LocalApps = new string[0];
        }

        public static void SetConfig(string json)
        {
            Config config = JsonUtility.FromJson<Config>(json);
            WebUrl = config.WebUrl;
            LocalApps = config.LocalApps;
        }
    }
}
