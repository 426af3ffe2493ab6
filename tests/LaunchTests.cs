/*
 * Runs the launch scene against a local HTTP update server, or with no server or network at all,
 * and checks that the launch copies the app into the persistent folder, downloads only the files
 * whose entries in files.txt changed, finishes the progress bar and starts Lua. A third test moves
 * on to the loading page and checks what it frees and what it leaves in place. Server answers on a
 * background thread and records every requested path in order.
 */
using LuaFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LaunchTests
{
    /// <summary>An update server on this machine serving the given files; it records the paths asked for.</summary>
    class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// The port was free when FreeUrl checked it; the listener below claims it.
        /// </summary>
        public readonly string Url = Game.FreeUrl();

        public Server(Dictionary<string, string> files)
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            // Serves until Dispose closes the listener; GetContext then throws, and the empty
            // catch ends the thread.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = listener.GetContext();
                        // The leading slash is dropped, so paths match keys such as
                        // "mainapp/files.txt".
                        var path = c.Request.Url.AbsolutePath.TrimStart('/');
                        lock (Requests) Requests.Add(path);
                        // Any path not in the dictionary gets a 404 with no body.
                        c.Response.StatusCode = files.ContainsKey(path) ? 200 : 404;
                        if (files.ContainsKey(path)) c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(files[path]));
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>
    /// The progress bar's x position, which is 512 once a launch has finished.
    /// </summary>
    static float Bar() => ((RectTransform)GameObject.Find("Bar").transform).anchoredPosition.x;

    [Fact]
    public void FirstLaunchCopiesTheAppDownloadsTheChangedFileAndStartsLua()
    {
        var list = File.ReadAllText(Host.StreamingAssets + "/mainapp/files.txt");
        var changed = "function Main() print('updated main app') end";
        using var server = new Server(new Dictionary<string, string>
        {
            ["mainapp/files.txt"] = list.Replace("lua/Main.lua|", "lua/Main.lua|changed"),
            ["mainapp/lua/Main.lua"] = changed,
        });
        // copyMainApp is false, so the launch must copy mainapp from streaming assets itself,
        // which the first assert below checks.
        Game.Start("MainApp_LaunchPage", server.Url, copyMainApp: false);
        Game.Until(() => GameObject.Find("Launch(Clone)") != null);

        Assert.True(File.Exists(Game.Persistent + "/mainapp/mainapp_comm.unity3d"));
        Assert.Equal(server.Url, AppConst.WebUrl);
        Assert.Equal(1, Game.Count("======Enter Game========"));
        // The launch is expected to log exactly one NullReferenceException.
        Assert.Equal(1, Game.Count("NullReferenceException"));
        Assert.True(Game.Find<Animator>("Logo").enabled);

        Game.Until(() => LuaManager.IsInited);
        Assert.Equal(changed, File.ReadAllText(Game.Persistent + "/mainapp/lua/Main.lua"));
        // The order is checked: files.txt, then the changed Main.lua, then files.txt a second
        // time.
        Assert.Equal(new[] { "mainapp/files.txt", "mainapp/lua/Main.lua", "mainapp/files.txt" }, server.Requests);
        Assert.Equal(1, Game.Count("MainAppLauch 更新完成"));
        Assert.Equal(512f, Bar());
        Assert.Equal(1, Game.Count("updated main app"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LaunchGoesOnWithoutNetworkOrUpdateServer(bool network)
    {
        Game.Start("MainApp_LaunchPage", copyMainApp: false);
        // Reachability is switched off after Start; with the network up but nothing listening at
        // the unused URL, the failed update is logged once, and without a network no update is
        // tried, so nothing is logged.
        if (!network) Application.internetReachability = NetworkReachability.NotReachable;
        Game.Until(() => LuaManager.IsInited);
        Assert.Equal(network ? 1 : 0, Game.Count("MainAppLauch 更新失败"));
        Assert.Equal(512f, Bar());
        Assert.Equal(1, Game.Count("Lua main app started"));
    }

    [Fact]
    public void LoadingPageFreesTheAppAndShowsThePersistentLoadingCanvas()
    {
        Game.Start("MainApp_LaunchPage");
        Application.internetReachability = NetworkReachability.NotReachable;
        Game.Until(() => LuaManager.IsInited);
        AssetBundle comm = null, launch = null;
        // Requested before the loading page, so the test can see afterwards which bundle callback
        // still ran: comm arrives and launch does not.
        AssetBundleManager.Instance.LoadAsset("mainapp/mainapp_comm.unity3d", b => comm = b);
        AssetBundleManager.Instance.LoadAsset("mainapp/mainapp_launchpage_assets.unity3d", b => launch = b);
        bool heard = false;
        // Shows whether the loading page removes Messenger listeners: after the scene change the
        // broadcast no longer reaches this one.
        Messenger.AddListener("GlobalSubscriptPurchase", () => heard = true);

        SceneManager.LoadScene("MainApp_LoadingPage");
        Game.Frames(6);

        Assert.False(LuaManager.IsInited);
        Assert.True(comm != null);
        Assert.True(launch == null);
        Messenger.Broadcast("GlobalSubscriptPurchase");
        Assert.False(heard);
        Assert.Equal(1, Game.Count("TALTANORAdsUnityAdapter.removeAd(2720)"));
        Assert.Equal(1, Game.Count("setCanShowInterstitialAd(False)"));
        // The loading canvas survives this switch to the Test scene, left with a see-through block
        // that does not catch clicks and an active Script child.
        SceneManager.LoadScene("Test");
        var loading = GameObject.Find("[MainAppLoading]").transform;
        var block = loading.Find("Block").GetComponent<Image>();
        Assert.Equal(0f, block.color.a);
        Assert.False(block.raycastTarget);
        Assert.True(loading.Find("Script").gameObject.activeSelf);
    }
}
