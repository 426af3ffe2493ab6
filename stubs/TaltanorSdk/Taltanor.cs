// Stand-in for the native SDK's C# adapters (analytics, ads, internal services and billing).
// Each call logs one line with its arguments; no ad is served and billing answers unpaid
// unless a test sets paidForTests. Native answers reach the named object by SendMessage on the
// next frame, as messages from native code do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum SkuType { Managed }

public abstract class TaltanorAdapter
{
    protected string gameObjName;

    protected void Log(string method, params object[] args) =>
        Debug.Log(GetType().Name + "." + method + "(" + string.Join(", ", args.Select(Format)) + ")");

    static string Format(object a) =>
        a is Dictionary<string, string> d ? "{" + string.Join(", ", d.Select(p => p.Key + "=" + p.Value)) + "}" : a?.ToString();

    protected void Send(string method, string value = null) =>
        PlayerLoop.Post(() => GameObject.Find(gameObjName)?.SendMessage(method, value));

    public void setGameObjName(string name) { Log("setGameObjName", name); gameObjName = name; }
}

public class TALTANORAnalyticsAdapter : TaltanorAdapter
{
    static readonly TALTANORAnalyticsAdapter instance = new TALTANORAnalyticsAdapter();
    bool debugMode;
    public static TALTANORAnalyticsAdapter getInstance() => instance;

    public void startSession(int types) => Log("startSession", types);
    public void startAllSession() => Log("startAllSession");
    public void endSession() => Log("endSession");
    public void sendEvent(string action, string label) => Log("sendEvent", action, label);
    public void sendEvent(string category, string action, string label, long value) => Log("sendEvent", category, action, label, value);
    public void sendScreen(string screenName) => Log("sendScreen", screenName);
    public void sendEventByMap(string eventName, Dictionary<string, string> data) => Log("sendEventByMap", eventName, data);
    public void sendSubAppName(string name) => Log("sendSubAppName", name);
    public void setDebugMode(bool isDebug) { Log("setDebugMode", isDebug); debugMode = isDebug; }
    public bool getDebugMode() { Log("getDebugMode"); return debugMode; }
    public void setUserProperty(string key, string value) => Log("setUserProperty", key, value);
}

public class TALTANORAdsUnityAdapter : TaltanorAdapter
{
    static readonly TALTANORAdsUnityAdapter instance = new TALTANORAdsUnityAdapter();
    public static TALTANORAdsUnityAdapter getInstance() => instance;

    public bool showAd(int adType) { Log("showAd", adType); return false; }
    public void removeAd(int adType) => Log("removeAd", adType);
    public void setPosition(int adType, int positionType) => Log("setPosition", adType, positionType);
    public Vector2 getBannerSize(int adType) { Log("getBannerSize", adType); return new Vector2(0, 0); }
    public void StartAdsRequests() => Log("StartAdsRequests");
    public void StopAdsRequests() => Log("StopAdsRequests");
    public void setCanShowInterstitialAd(bool canShow) => Log("setCanShowInterstitialAd", canShow);
}

public class TALTANORInternalAdapter : TaltanorAdapter
{
    static readonly TALTANORInternalAdapter instance = new TALTANORInternalAdapter();
    public static TALTANORInternalAdapter getInstance() => instance;

    /// <summary>Set by tests only.</summary>
    public bool remoteDisableSubscription, testMode, paidForTests;
    readonly List<string> purchased = new List<string>();

    public bool isRemoteDisableSubscription(int index) { Log("isRemoteDisableSubscription", index); return remoteDisableSubscription; }
    public bool isTestMode() { Log("isTestMode"); return testMode; }
    public void makeToast(string message) => Log("makeToast", message);
    public void recordCustomException(string type, string message, string stackTrace) => Log("recordCustomException", type, message, stackTrace);
    public void openUrlInApp(string url) => Log("openUrlInApp", url);
    public void popAlertDialog(string message) => Log("popAlertDialog", message);

    public void subscribe(string iapId, SkuType type)
    {
        Log("subscribe", iapId, type);
        Send("OnStartIap");
        if (paidForTests) purchased.Add(iapId);
        Send(paidForTests ? "OnPurchaseSuccess" : "OnPurchaseFail", iapId);
        Send("OnEndIap");
    }

    public void restoreAllPurchases()
    {
        Log("restoreAllPurchases");
        if (paidForTests) Send("OnRestoreQuerySuccess", string.Join(",", purchased));
        else Send("OnNoRestore");
    }

    public void updateSubscriptionInfo(string iapIdPrefix)
    {
        Log("updateSubscriptionInfo", iapIdPrefix);
        Send("OnSubscriptionSuccess", paidForTests ? "true" : "false");
    }
}
