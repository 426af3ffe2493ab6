/*
 * Test helpers that give every test a fresh copy of the example host's streaming assets and
 * persistent folder in new temporary directories, a config pointing at a chosen or unused URL,
 * reset SDK flags, and a fresh log list fed by logMessageReceived. Tests then step the player loop
 * with Frames or Until, read the log with Count, and reach objects, prefabs and message methods
 * through Find, Prefab and Send. Start must run before any other helper, because Persistent and
 * Log are set only there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test from a fresh engine and device, through the example host's prefabs and scenes.</summary>
static class Game
{
    /// <summary>
    /// Replaced by each Start; it holds the condition text of every log message from then on.
    /// </summary>
    public static List<string> Log;
    public static string Persistent;

    /// <summary>A URL on this machine where nothing listens.</summary>
    public static string FreeUrl()
    {
        // Port 0 lets the system pick a free port, and stopping the listener right away leaves no
        // one answering on it, so requests there fail quickly.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    static void Copy(string from, string to)
    {
        // Copies recursively and keeps relative paths; File.Copy throws on an existing file, which
        // cannot happen in the fresh directories Start uses.
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var dest = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(f, dest);
        }
    }

    /// <summary>
    /// Every call makes a new, uniquely named directory, so no test sees another test's files.
    /// </summary>
    static string Temp() => Directory.CreateTempSubdirectory("mainapp-test").FullName;

    /// <summary>config.json points at webUrl; copyMainApp puts mainapp into persistentDataPath as a launch does.</summary>
    public static void Start(string scene = "Test", string webUrl = null, bool copyMainApp = true)
    {
        var streaming = Temp();
        Persistent = Temp();
        Copy(Host.StreamingAssets, streaming);
        // Overwrites the copied config: WebUrl is the given server or an unused URL, and LocalApps
        // is empty.
        File.WriteAllText(streaming + "/config.json", "{\"WebUrl\": \"" + (webUrl ?? FreeUrl()) + "\", \"LocalApps\": []}");
        Host.Setup(streaming, Persistent);
        // With false, the persistent folder starts empty, so the launch itself has to copy mainapp
        // over, which LaunchTests checks.
        if (copyMainApp) Copy(streaming + "/mainapp", Persistent + "/mainapp");
        var sdk = TALTANORInternalAdapter.getInstance();
        // The adapter instance outlives a single test, so its three test flags are cleared here.
        sdk.paidForTests = sdk.testMode = sdk.remoteDisableSubscription = false;
        Log = new List<string>();
        Application.logMessageReceived += (condition, stackTrace, type) => Log.Add(condition);
        // The Test scene's builder does nothing, so loading it only clears the previous scene's
        // root objects.
        SceneManager.Register("Test", () => { });
        SceneManager.LoadScene(scene);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Frame(0.1f);
    }

    public static void Until(Func<bool> done)
    {
        // Runs at most 2000 frames of 0.1 s, sleeping 1 ms after each so downloads and file reads
        // on other threads can finish; the final assert fails the test if the condition never came
        // true.
        for (int i = 0; i < 2000 && !done(); i++)
        {
            PlayerLoop.Frame(0.1f);
            Thread.Sleep(1);
        }
        Assert.True(done());
    }

    public static int Count(string text) => Log.Count(l => l.Contains(text));

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Needs the bundle file to exist under Persistent/mainapp, because LoadFromFile gives null
    /// otherwise and LoadAsset would then throw.
    /// </summary>
    public static GameObject Prefab(string bundle, string name) =>
        AssetBundle.LoadFromFile(Persistent + "/mainapp/" + bundle + ".unity3d").LoadAsset<GameObject>(name);

    /// <summary>Starts Lua as the launch does: the Launch prefab's LuaManager object is activated.</summary>
    public static void StartLua(string mainLua)
    {
        File.WriteAllText(Persistent + "/mainapp/lua/Main.lua", mainLua);
        // Writes Main.lua before the Launch prefab is made, so the LuaManager object it activates
        // starts that script.
        UnityEngine.Object.Instantiate(Prefab("mainapp_launchpage_assets", "Launch")).GetComponent<MainAppLaunchController>().luaCom.SetActive(true);
    }

    /// <summary>Calls a message method by name, as the engine does.</summary>
    public static void Send(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
}
