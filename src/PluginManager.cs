/*
 * Bridges to the native SDK. Awake gives the ads and internal scripts this object's name so the
 * native side can call back the private methods in the Native Call Back region. Each callback
 * raises a C# event or UnityEvent. Purchase and restore requests go out through internalSDk, and
 * their results come back later through those callbacks.
 */
using System;
using UnityEngine;

/// <summary>
/// Bridge to the native SDK: holds the analytics, ads and internal scripts, and turns the native
/// side's callbacks, sent by SendMessage to this object, into events.
/// </summary>
public class PluginManager : MonoSingleton<PluginManager>
{
    /// <summary>
    /// Static and set only by AddNetworkCheckCallBack.
    /// </summary>
    public static bool netAvailable = false;
    /// <summary>While true, a failed purchase pops an alert from here.</summary>
    public bool iapAutoAlert = true;
    public AnalyticsSDKScript analyticsPlugin = new AnalyticsSDKScript();
    public AdsManagerScript adsPlugin = new AdsManagerScript();
    public InternalSDKScript internalSDk = new InternalSDKScript();

    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string> OnPurchaseFailEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action<string> OnNoRestoreEvent;
    public event Action<string> OnRestoreFailEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action<bool> OnSubscriptionSuccessAction;

    void Awake()
    {
        // The native side calls back this object by name.
        adsPlugin.SetGameObjectName(name);
        internalSDk.SetGameObjectName(name);
    }

    public void AddNetworkCheckCallBack(Action<string> callBack)
    {
        // netAvailable is set before the callback runs, so the callback can read it. The callback
        // gets the enum's name, for example "ReachableViaLocalAreaNetwork".
        netAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        callBack(Application.internetReachability.ToString());
    }

    public void Subscribe(string iapId, SkuType type)
    {
        internalSDk.Subscribe(iapId, type);
    }

    public void RestoreAllPurchases()
    {
        internalSDk.RestoreAllPurchases();
    }

    public void UpdateSubscriptionInfo(string iapIdPrefix)
    {
        internalSDk.UpdateSubscriptionInfo(iapIdPrefix);
    }

    public void RemoveAllAds()
    {
        adsPlugin.RemoveAd(2720);
    }

#region Native Call Back
    void OnPurchaseSuccess(string iapId)
    {
        OnPurchaseSuccessEvent?.Invoke(iapId);
    }

    void OnPurchaseFail(string iapId)
    {
        // The alert pops before the event is raised, and only while iapAutoAlert is true.
        if (iapAutoAlert)
        {
            internalSDk.popAlertDialog("Purchase failed.");
        }
        OnPurchaseFailEvent?.Invoke(iapId);
    }

    /// <summary>The ids come comma-separated.</summary>
    void OnRestoreQuerySuccess(string iapIds)
    {
        // "a,b" gives ["a", "b"], and an empty string gives one empty id.
        OnRestoreQuerySuccessEvent?.Invoke(iapIds.Split(','));
    }

    void OnNoRestore(string message)
    {
        OnNoRestoreEvent?.Invoke(message);
    }

    void OnRestoreFail(string message)
    {
        OnRestoreFailEvent?.Invoke(message);
    }

    void OnStartIap()
    {
        OnStartIapEvent?.Invoke();
    }

    void OnEndIap()
    {
        OnEndIapEvent?.Invoke();
    }

    void OnSubscriptionSuccess(string flag)
    {
        // Only the exact text "true" gives true; "True" or "1" give false.
        OnSubscriptionSuccessAction?.Invoke(flag == "true");
    }

    void OnInterstitialWillShow()
    {
        // GlobalManager.Instance makes the manager on first use, so this never finds it missing.
        GlobalManager.Instance.onInterstitialWillShow.Invoke();
    }
#endregion
}
