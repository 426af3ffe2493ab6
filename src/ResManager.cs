using UnityEngine;

/// <summary>
/// Resource paths, and release of the resources nothing uses any more.
/// </summary>
public class ResManager
{
    private static ResManager m_instance = null;

    public static ResManager Instance
    {
        get { return m_instance ?? (m_instance = new ResManager()); }
    }

    public static bool IsInited()
    {
        return m_instance != null;
    }

    /// <summary>StreamingAssets as a URL that WWW reads, ending in "/".</summary>
    public static string streamingAssetPath
    {
        get { return "file://" + Application.streamingAssetsPath + "/"; }
    }

    public void DisposeAll(bool unloadAllLoadedObjects)
    {
        Resources.UnloadUnusedAssets();
    }
}
