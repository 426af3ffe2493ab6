/*
 * Checks the global subscription popup: how an App Store purchase opens it, and that it stays
 * single while open and survives scene loads. It also covers choosing a plan, buying and restoring
 * with and without payment, links, closing, and Chinese texts. Results are read from the log lines
 * that the adapters and scripts write, from the popup's own child objects, and from SQLite. A last
 * test checks that an exception thrown by a script is sent to analytics, or in test mode shown as
 * a toast instead.
 */
using SQLiteExtension;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SubscriptionTests
{
    /// <summary>
    /// An item counts as chosen when its second child is active.
    /// </summary>
    static bool Chosen(SubscriptPopupGlobal popup, int item) => popup._content.GetChild(item).GetChild(1).gameObject.activeSelf;

    /// <summary>
    /// Three frames are enough in the empty Test scene for the popup to appear after the request.
    /// </summary>
    static SubscriptPopupGlobal Open(string iapId)
    {
        GlobalMessageManager.Instance.OnPurchaseFromAppStore(iapId);
        Game.Frames(3);
        return SubscriptPopupGlobal._subscriptPopupGlobal.GetComponent<SubscriptPopupGlobal>();
    }

    [Fact]
    public void AppStorePurchaseOpensOnePopupWithThatPlan()
    {
        Game.Start("MainApp_LaunchPage");
        var global = GameObject.Find("[GlobalMessageManager]");
        // In the launch scene the popup is still absent after 14 frames and present after 18, so
        // it opens later there than in the Test scene; the plan sub.month selects item 1.
        global.SendMessage("OnPurchaseFromAppStore", "sub.month");
        Game.Frames(14);
        Assert.True(SubscriptPopupGlobal._subscriptPopupGlobal == null);
        Game.Frames(4);
        var popup = SubscriptPopupGlobal._subscriptPopupGlobal;
        Assert.True(Chosen(popup.GetComponent<SubscriptPopupGlobal>(), 1));

        // The popup survives the scene change, and a second request while it is open keeps the
        // same popup instead of making another.
        SceneManager.LoadScene("Test");
        global.SendMessage("OnPurchaseFromAppStore", "sub.week");
        Assert.Same(popup, SubscriptPopupGlobal._subscriptPopupGlobal);
        // _subscriptPopupGlobal is a GameObject, so the whole popup goes; after one frame a new
        // request opens a fresh popup with sub.week, which selects item 0.
        UnityEngine.Object.Destroy(popup);
        Game.Frames(1);
        global.SendMessage("OnPurchaseFromAppStore", "sub.week");
        Game.Frames(3);
        Assert.True(Chosen(SubscriptPopupGlobal._subscriptPopupGlobal.GetComponent<SubscriptPopupGlobal>(), 0));
    }

    [Fact]
    public void UnpaidPopupChoosesBuysRestoresLinksAndCloses()
    {
        Game.Start();
        // On iPhone the description names the iTunes account.
        Application.platform = RuntimePlatform.IPhonePlayer;
        var popup = Open("sub.week");
        Assert.Equal("Payment will be charged to your iTunes account.", popup._txtDes.text);
        Assert.Equal(1, Game.Count("sendEventByMap(subscription_impression, {imp_reason=AppStore})"));
        // The argument 3 selects child 2, so onItemClick counts from one higher than the child
        // index; item 0 is no longer selected.
        popup.onItemClick(3);
        Assert.True(Chosen(popup, 2));
        Assert.False(Chosen(popup, 0));

        // With the plan chosen above, the buy goes out as sub.halfyear; without payment, the
        // failure alert appears within five frames and the blocking layer is hidden again.
        popup.OnClickBuy();
        Assert.Equal(1, Game.Count("subscribe(sub.halfyear, Managed)"));
        Assert.Equal(1, Game.Count("sendEventByMap(subscription_get_started, {period=halfyear})"));
        Game.Frames(5);
        Assert.Equal(1, Game.Count("popAlertDialog(Purchase failed.)"));
        Assert.False(popup._block.activeSelf);

        popup.OnClickRestore();
        Game.Frames(1);
        // Count matches substrings, so the alert text is checked only up to this point.
        Assert.Equal(1, Game.Count("popAlertDialog(We could not find any previous purchases."));
        popup.OnClickPrivacy();
        popup.OnClickTerms();
        Assert.Equal(1, Game.Count("openUrlInApp(https://example.com/privacy)"));
        Assert.Equal(1, Game.Count("openUrlInApp(https://example.com/terms)"));
        Assert.Equal(1, Game.Count("sendEventByMap(subscription_info_click, {click=terms})"));

        popup.OnClickClose();
        // After eight frames the destroyed popup compares equal to null.
        Game.Frames(8);
        Assert.True(popup == null);
        Assert.Equal(1, Game.Count("sendEventByMap(subscription_close, {close=close})"));
    }

    [Fact]
    public void PaidPurchaseStoresTheSubscriptionClosesAndReturnsToTheApp()
    {
        Game.Start();
        Game.StartLua("function Main() end function gBackToMainApp() print('back to main app') end");
        Application.platform = RuntimePlatform.IPhonePlayer;
        // With this flag set, buy and restore both succeed.
        TALTANORInternalAdapter.getInstance().paidForTests = true;
        // With nextApp set to subapp, a successful purchase or restore calls Lua's gBackToMainApp,
        // whose print the log counts.
        SQLite.Instance.SetValue("mainapp", "nextApp", "subapp");
        var popup = Open("sub.week");
        popup.OnClickBuy();
        Game.Frames(10);
        Assert.True(popup == null);
        Assert.True(SQLite.Instance.GetValue("mainapp", "Subscriptioned", false));
        Assert.Equal(1, Game.Count("StopAdsRequests()"));
        Assert.Equal(1, Game.Count("removeAd(2720)"));
        Assert.Equal(1, Game.Count("back to main app"));

        popup = Open("sub.week");
        popup.OnClickRestore();
        Game.Frames(10);
        Assert.True(popup == null);
        Assert.Equal(1, Game.Count("popAlertDialog(Restore successfully!)"));
        Assert.Equal(2, Game.Count("back to main app"));

        // With nextApp set to mainapp, the broadcast still closes the popup, but the back-to-app
        // count stays at 2, so gBackToMainApp is not called; over the whole test the log holds two
        // subscription_success lines.
        SQLite.Instance.SetValue("mainapp", "nextApp", "mainapp");
        popup = Open("sub.week");
        Messenger.Broadcast("GlobalSubscriptPurchase");
        Messenger.Broadcast("GlobalSubscriptPurchase");
        Game.Frames(10);
        Assert.True(popup == null);
        Assert.Equal(2, Game.Count("subscription_success"));
        Assert.Equal(2, Game.Count("back to main app"));
    }

    [Fact]
    public void ChinesePopupShowsTheChineseTextsWithTheStoreName()
    {
        Game.Start();
        // For simplified Chinese the description names Google Play and not iTunes, since the
        // platform is left at its default here.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        var popup = Open("sub.week");
        Assert.Equal("订阅将通过Google Play账户扣费", popup._txtDes.text);
        Assert.Equal("开启会员", popup._content.Find("txtTitle").GetComponent<Text>().text);
        Assert.Equal("恢复", popup._bottom.Find("Restore").GetComponent<Text>().text);
    }

    /// <summary>
    /// Throws from Start, so the exception is raised during the next frame's update with a stack
    /// trace that begins with "   at ".
    /// </summary>
    class Thrower : MonoBehaviour
    {
        void Start() => Fail();
        static void Fail() => throw new InvalidOperationException("bad: worse");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ReportSendsScriptExceptionsToAnalyticsOrInTestModeToAToast(bool testMode)
    {
        // Runs in the launch scene, and one frame passes before the throwing object is added.
        Game.Start("MainApp_LaunchPage");
        TALTANORInternalAdapter.getInstance().testMode = testMode;
        Game.Frames(1);
        new GameObject("Thrower").AddComponent<Thrower>();
        Game.Frames(1);
        // In test mode the exception goes to a toast only; otherwise it goes to
        // recordCustomException, with the type, message and trace as separate arguments.
        Assert.Equal(testMode ? 1 : 0, Game.Count("makeToast(InvalidOperationException: bad: worse\n   at "));
        Assert.Equal(testMode ? 0 : 1, Game.Count("recordCustomException(InvalidOperationException, bad: worse,    at "));
        var sent = Game.Log.Find(l => l.StartsWith("TALTANORAnalyticsAdapter.sendEventByMap(exception, {stackTrace="));
        // The stackTrace value in the analytics event is 99 characters long, the length once the
        // prefix and the closing "})" are taken away.
        if (!testMode) Assert.Equal(99, sent.Length - "TALTANORAnalyticsAdapter.sendEventByMap(exception, {stackTrace=".Length - "})".Length);
        else Assert.Null(sent);
    }
}
