/*
 * Checks that the analytics and ads wrapper scripts pass their calls to the native adapters only
 * when the platform is Android, each passed call showing up as one log line, and that in the
 * editor they answer with their own defaults. A third test drives PoolManager through handing out,
 * taking back and reusing instances, and through growing for a prefab it has not seen. Each test
 * starts from Game.Start, so the log holds only what the test itself causes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BridgeTests
{
    [Fact]
    public void AnalyticsCallsReachTheAdapterOnlyOnDevice()
    {
        // The Test scene builds nothing, so the later Assert.Empty proves that the editor round
        // wrote no log line at all.
        Game.Start();
        var analytics = new AnalyticsSDKScript();
        // The same calls run once per platform, so the two rounds differ only in
        // Application.platform.
        void CallEach()
        {
            analytics.StartSession(3);
            analytics.StartAllSessions();
            analytics.EndSession();
            analytics.SendEvent("act", "lab");
            analytics.SendEvent("cat", "act", "lab", 7);
            analytics.SendScreenEvent("menu");
            analytics.SendEvent("buy", new Dictionary<string, string> { ["k"] = "v" });
            analytics.SendSubAppName("sub");
            analytics.SetUserProperty("key", "value");
        }
        Application.platform = RuntimePlatform.LinuxEditor;
        CallEach();
        // In the editor the false setting is not passed on and GetDebugMode still reports true, so
        // the editor answer does not come from the adapter.
        analytics.SetDebugMode(false);
        Assert.True(analytics.GetDebugMode());
        Assert.Empty(Game.Log);

        Application.platform = RuntimePlatform.Android;
        CallEach();
        analytics.SetDebugMode(false);
        Assert.False(analytics.GetDebugMode());
        analytics.SetDebugMode(true);
        Assert.True(analytics.GetDebugMode());
        // The class prefix is stripped so the list reads as call names; the order is CallEach's
        // order followed by the debug-mode calls, and the map event is written as {k=v}.
        Assert.Equal(new[]
        {
            "startSession(3)", "startAllSession()", "endSession()", "sendEvent(act, lab)", "sendEvent(cat, act, lab, 7)",
            "sendScreen(menu)", "sendEventByMap(buy, {k=v})", "sendSubAppName(sub)", "setUserProperty(key, value)",
            "setDebugMode(False)", "getDebugMode()", "setDebugMode(True)", "getDebugMode()",
        }, Game.Log.ConvertAll(l => l.Replace("TALTANORAnalyticsAdapter.", "")));
    }

    [Fact]
    public void AdsCallsReachTheAdapterOnlyOnDevice()
    {
        Game.Start();
        var ads = new AdsManagerScript();
        // The flag is set before the editor round: CanShowSubscripionPage(1) still gives true
        // there, so the editor answer ignores the adapter's flag.
        TALTANORInternalAdapter.getInstance().remoteDisableSubscription = true;
        void CallEach()
        {
            ads.SetGameObjectName("Ads");
            ads.RemoveAd(5);
            ads.SetPosition(5, 1);
            ads.StartAdsRequests();
            ads.StopAdsRequests();
            // Both platforms give false for ShowAd and a zero banner size here.
            Assert.False(ads.ShowAd(5));
            Assert.Equal(new Vector2(0, 0), ads.GetBannerSize());
        }
        Application.platform = RuntimePlatform.LinuxEditor;
        CallEach();
        Assert.True(ads.CanShowSubscripionPage(1));
        Assert.Empty(Game.Log);

        Application.platform = RuntimePlatform.Android;
        CallEach();
        // On Android the adapter's flag decides the result: with the flag set to true the page is
        // refused, and after it is cleared page 2 is allowed.
        Assert.False(ads.CanShowSubscripionPage(1));
        TALTANORInternalAdapter.getInstance().remoteDisableSubscription = false;
        Assert.True(ads.CanShowSubscripionPage(2));
        // getBannerSize logs the ad id 2720 although GetBannerSize takes no argument, and each
        // CanShowSubscripionPage call logs its argument to isRemoteDisableSubscription.
        Assert.Equal(new[]
        {
            "TALTANORAdsUnityAdapter.setGameObjName(Ads)", "TALTANORAdsUnityAdapter.removeAd(5)", "TALTANORAdsUnityAdapter.setPosition(5, 1)",
            "TALTANORAdsUnityAdapter.StartAdsRequests()", "TALTANORAdsUnityAdapter.StopAdsRequests()", "TALTANORAdsUnityAdapter.showAd(5)",
            "TALTANORAdsUnityAdapter.getBannerSize(2720)", "TALTANORInternalAdapter.isRemoteDisableSubscription(1)",
            "TALTANORInternalAdapter.isRemoteDisableSubscription(2)",
        }, Game.Log);
    }

    /// <summary>
    /// An empty component that serves as the pooled prefab type.
    /// </summary>
    class Pooled : MonoBehaviour { }

    [Fact]
    public void PoolHandsOutTakesBackAndGrows()
    {
        Game.Start();
        var pool = new GameObject("Pool").AddComponent<PoolManager>();
        var prefab = new GameObject("Bullet").AddComponent<Pooled>();
        // Init with a count of 2 leaves two inactive children under the pool, as the next two
        // asserts check.
        pool.Init(prefab, 2);
        Assert.Equal(2, pool.transform.childCount);
        Assert.False(pool.transform.GetChild(0).gameObject.activeSelf || pool.transform.GetChild(1).gameObject.activeSelf);

        var first = pool.Get(prefab);
        var second = pool.Get(prefab);
        Assert.True(first.gameObject.activeSelf && second.gameObject.activeSelf);
        Assert.NotSame(first, second);
        // A returned instance goes inactive, and the next Get hands that same instance out again
        // instead of making a new one.
        pool.BackToPool<Pooled>(first);
        Assert.False(first.gameObject.activeSelf);
        Assert.Same(first, pool.Get(prefab));

        // A Transform the pool has not seen: afterwards seven children sit under the pool against
        // the two from Init, and the copy handed out keeps the plain name "Shell" and is active.
        var other = new GameObject("Shell").transform;
        var shell = pool.Get(other);
        Assert.Equal(7, pool.transform.childCount);
        Assert.Equal("Shell", shell.name);
        Assert.True(shell.gameObject.activeSelf);
    }
}
