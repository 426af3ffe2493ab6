using LuaFramework;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Copies apps packaged in StreamingAssets into persistentDataPath and updates them from the
/// update server. An app's files are listed in app/files.txt, one "path|md5" line each. Each
/// handler is read when its event fires.
/// </summary>
public class AppUpdateAndDownloader : MonoSingleton<AppUpdateAndDownloader>
{
    public Action<float> OnProgress;
    public Action<string> OnComplete;
    public Action OnNoUpdate;
    public Action<string> OnFail;
    private bool failed = false;

    /// <summary>Copies "mainapp" unless it was copied before, then completes with "mainapp".</summary>
    public void InitGame()
    {
        StartCoroutine(CopyApps(new string[] { "mainapp" }));
    }

    /// <summary>Copies each of AppConst.LocalApps not copied before, then completes with "mainapp".</summary>
    public void InitLocalSubApp()
    {
        StartCoroutine(CopyApps(AppConst.LocalApps));
    }

    /// <summary>version -1 asks for the newest.</summary>
    public void UpdateGame(string app, int version)
    {
        StartCoroutine(UpdateApp(app));
    }

    public void CancelDownload()
    {
        StopAllCoroutines();
    }

    private static string LocalPath(string app)
    {
        return Application.persistentDataPath + "/" + app + "/";
    }

    private static string[] Lines(string list)
    {
        return list.Split('\n').Select(l => l.Trim()).Where(l => l != "").ToArray();
    }

    private WWW Request(string url)
    {
        if (AppConst.DebugMode) Debug.Log("AppUpdateAndDownloader request: " + url);
        return new WWW(url);
    }

    private IEnumerator CopyApps(string[] apps)
    {
        foreach (string app in apps)
        {
            if (File.Exists(LocalPath(app) + "files.txt")) continue;
            string from = ResManager.streamingAssetPath + app + "/";
            WWW list = Request(from + "files.txt");
            yield return list;
            if (!string.IsNullOrEmpty(list.error)) continue;
            yield return StartCoroutine(Download(from, app, Lines(list.text)));
            // files.txt is written last, so an interrupted copy is made again next time.
            if (!failed) File.WriteAllText(LocalPath(app) + "files.txt", list.text);
        }
        OnComplete?.Invoke("mainapp");
    }

    private IEnumerator UpdateApp(string app)
    {
        if (!AppConst.UpdateMode)
        {
            OnNoUpdate?.Invoke();
            yield break;
        }
        string from = AppConst.WebUrl + app + "/";
        WWW list = Request(from + "files.txt");
        yield return list;
        if (!string.IsNullOrEmpty(list.error))
        {
            OnFail?.Invoke(app);
            yield break;
        }
        string localList = LocalPath(app) + "files.txt";
        string[] local = File.Exists(localList) ? Lines(File.ReadAllText(localList)) : new string[0];
        string[] changed = Lines(list.text).Where(l => !local.Contains(l) || !File.Exists(LocalPath(app) + l.Split('|')[0])).ToArray();
        if (changed.Length == 0)
        {
            OnNoUpdate?.Invoke();
            yield break;
        }
        yield return StartCoroutine(Download(from, app, changed));
        if (failed)
        {
            OnFail?.Invoke(app);
            yield break;
        }
        File.WriteAllText(localList, list.text);
        OnComplete?.Invoke(app);
    }

    /// <summary>Fetches each listed file into the app's folder; an error stops it and sets failed.</summary>
    private IEnumerator Download(string from, string app, string[] files)
    {
        failed = false;
        for (int i = 0; i < files.Length; i++)
        {
            string path = files[i].Split('|')[0];
            WWW www = Request(from + path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                failed = true;
                yield break;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(LocalPath(app) + path));
            File.WriteAllBytes(LocalPath(app) + path, www.bytes);
            OnProgress?.Invoke((i + 1f) / files.Length);
        }
    }
}
