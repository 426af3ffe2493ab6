/*
 * Runs the app headless as if on an Android phone. Setup resets the player loop, fixes the device
 * settings, and registers three prefab bundles, three music bundles and two scenes. Main then
 * loads the launch scene and pumps frames until LuaManager.IsInited turns true, which LuaManager
 * sets at the end of its Awake. It gives up with exit code 1 after a minute. Each prefab is built
 * from Child and Add, which make named child objects under a root, and the launch prefab carries
 * an inactive object holding LuaManager.
 */
using LuaFramework;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of the engine: the device, the placeholder prefabs in their bundles, the two
/// scenes, and the frames. Prefabs hold just the objects and fields that the scripts use.
/// </summary>
public static class Host
{
    /// <summary>
    /// StreamingAssets is looked up beside the executable; Main passes this path to Setup.
    /// </summary>
    public static readonly string StreamingAssets = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

    public static int Main()
    {
        // A GUID-named folder under the temp directory gives each run an empty persistentDataPath.
        // This way no files.txt from an earlier run makes AppUpdateAndDownloader skip copying an
        // app.
        string persistent = Path.Combine(Path.GetTempPath(), "mainapp-" + Guid.NewGuid().ToString("N"));
        Setup(StreamingAssets, persistent);
        SceneManager.LoadScene("MainApp_LaunchPage");
        var clock = Stopwatch.StartNew();
        // last is the clock time of the latest frame and shown the time the bar was last printed,
        // both in seconds.
        double last = 0, shown = 0;
        bool configShown = false;
        while (!LuaManager.IsInited)
        {
            // What the player would see: the config in use and, each second, the loading bar.
            if (!configShown && AppConst.WebUrl != "")
            {
                configShown = true;
                Console.WriteLine("Host: config.json read, update server " + AppConst.WebUrl);
            }
            var bar = GameObject.Find("Bar");
            // Since shown starts at 0, the first line comes once a second of frames has passed,
            // then no oftener than once a second. For example, frames ending at 1.01 and 1.5 print
            // one line, for 1.01.
            if (bar != null && last - shown >= 1)
            {
                shown = last;
                Console.WriteLine("Host: loading bar at " + ((RectTransform)bar.transform).anchoredPosition.x + " of 640");
            }
            // The timeout is checked before each frame, so a run that never inits ends here rather
            // than looping for ever.
            if (clock.Elapsed.TotalSeconds > 60)
            {
                Console.WriteLine("The Lua main app did not start within a minute.");
                return 1;
            }
            // About 16 ms of sleep per pass gives roughly 60 frames a second. Each frame gets the
            // real time since the previous one, so time spent in a frame is counted too, and the
            // first delta is the time since the clock started.
            Thread.Sleep(16);
            double now = clock.Elapsed.TotalSeconds;
            PlayerLoop.Frame((float)(now - last));
            last = now;
        }
        return 0;
    }

    /// <summary>Starts the engine afresh on this device and registers the prefabs and scenes.</summary>
    public static void Setup(string streamingAssets, string persistentDataPath)
    {
        // Resetting first lets Setup be called again in one process and start from an empty
        // engine.
        PlayerLoop.Reset();
        Directory.CreateDirectory(persistentDataPath);
        // Android makes InternalSDKScript and Util see a device and call their native adapters.
        Application.platform = RuntimePlatform.Android;
        Application.systemLanguage = SystemLanguage.English;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.streamingAssetsPath = streamingAssets;
        Application.persistentDataPath = persistentDataPath;
        Screen.width = 1080;
        Screen.height = 1920;

        // The second argument is the asset name each bundle yields, which the loading code must
        // ask for by that name.
        AssetBundle.Register("mainapp_launchpage_assets.unity3d", "Launch", Launch());
        AssetBundle.Register("mainapp_loadingpage_assets.unity3d", "LoadingCanvas", LoadingCanvas());
        AssetBundle.Register("mainapp_iapglobal.unity3d", "SubscriptPopupGlobal", SubscriptPopup());
        // Registers mainapp_bgm1 to mainapp_bgm3, each holding one clip named bgm1 to bgm3.
        for (int i = 1; i <= 3; i++) AssetBundle.Register("mainapp_bgm" + i + ".unity3d", "bgm" + i, new AudioClip("bgm" + i));

        SceneManager.Register("MainApp_LaunchPage", () =>
        {
            var page = new GameObject("MainAppLaunchPage");
            // logoAnim sits on its own object "Logo", not a child of the page.
            page.AddComponent<MainAppLaunchPageManager>().logoAnim = new GameObject("Logo").AddComponent<Animator>();
            page.AddComponent<Report>();
        });
        SceneManager.Register("MainApp_LoadingPage", () => new GameObject("MainAppLoadingPage").AddComponent<MainAppLoadingPage>());
    }

    /// <summary>
    /// Makes a named object under parent; active false makes it start inactive.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    static GameObject Launch()
    {
        var root = GameObject.CreatePrefab("Launch");
        root.AddComponent<Canvas>();
        root.AddComponent<CanvasScaler>();
        var controller = root.AddComponent<MainAppLaunchController>();
        controller.loadingBarGroup = Add<CanvasGroup>(root, "LoadingBar");
        controller.loadingPro = (RectTransform)Child(controller.loadingBarGroup.gameObject, "Bar").transform;
        // The LuaManager object starts inactive; Main keeps pumping frames until its Awake has run
        // and set IsInited.
        controller.luaCom = Child(root, "LuaManager", false);
        controller.luaCom.AddComponent<LuaManager>();
        return root;
    }

    static GameObject LoadingCanvas()
    {
        var root = GameObject.CreatePrefab("LoadingCanvas");
        Child(root, "Block", false).AddComponent<Image>();
        Child(root, "Script", false);
        return root;
    }

    static GameObject SubscriptPopup()
    {
        var root = GameObject.CreatePrefab("SubscriptPopupGlobal");
        var popup = root.AddComponent<SubscriptPopupGlobal>();
        popup._bg = Add<DynamicAsset>(root, "Bg");
        popup._block = Child(root, "Block", false);
        popup._btnClose = (RectTransform)Child(root, "BtnClose").transform;
        popup._loadingImg = Add<Image>(root, "Loading");
        var container = Child(root, "Container");
        popup._container = (RectTransform)container.transform;
        var content = Child(container, "Content");
        popup._content = content.transform;
        // Makes Item1 to Item3, each with a Text1 label and an inactive Selected marker.
        for (int i = 1; i <= 3; i++)
        {
            var item = Child(content, "Item" + i);
            Add<Text>(item, "Text1");
            Child(item, "Selected", false);
        }
        var one = Child(content, "OneItem");
        Add<Text>(one, "Text1");
        Add<Text>(one, "Text2");
        Add<Text>(Child(content, "BtnStart"), "Text");
        Add<Text>(content, "txtTitle");
        popup._txtDes = Add<Text>(container, "TxtDes");
        // The "{0}" is left in the text as written.
        popup._txtDes.text = "Payment will be charged to your {0} account.";
        popup._bottom = (RectTransform)Child(container, "Bottom").transform;
        // Privacy, Terms and Restore each become a Text under Bottom with a child named Image.
        foreach (var link in new[] { "Privacy", "Terms", "Restore" }) Child(Add<Text>(popup._bottom.gameObject, link).gameObject, "Image");
        popup._commonClick = new AudioClip("common_click");
        popup._closeClick = new AudioClip("close_click");
        popup._shop_buyClick = new AudioClip("shop_buy_click");
        // The config is read while Setup runs, so a missing IapConfig.json beside the executable
        // makes File.ReadAllText throw out of Setup.
        popup._textAsset = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "IapConfig.json")));
        popup._fFont = new Font("cn_font");
        return root;
    }
}
