using UnityEngine.Events;

/// <summary>
/// App-wide events that the running app listens to.
/// </summary>
public class GlobalManager : MonoSingleton<GlobalManager>
{
    public UnityEvent onAppResume = new UnityEvent();
    /// <summary>Invoked by PluginManager's native callback OnInterstitialWillShow.</summary>
    public UnityEvent onInterstitialWillShow = new UnityEvent();

    void OnApplicationPause(bool pause)
    {
        if (!pause) onAppResume.Invoke();
    }
}
