/*
 * Tears down the running app before showing the loading screen: clears resume and interstitial
 * listeners, removes ads, passes main-app bundles to DisposeAll, disposes resources, closes Lua
 * and stops audio. It then loads the loading-page bundle and creates a canvas that survives scene
 * loads.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainAppLoadingPage : MonoBehaviour {
  private Image _loading;
  private void Start() {
    if (GlobalManager.Instance.onAppResume != null)
      GlobalManager.Instance.onAppResume.RemoveAllListeners();
    if (GlobalManager.Instance.onInterstitialWillShow != null)
      GlobalManager.Instance.onInterstitialWillShow.RemoveAllListeners();
    PluginManager.Instance.RemoveAllAds();
	  LuaFramework.Util.SendCanShowInterstitialAd(false);
    if (LuaFramework.AssetBundleManager.IsInited()) {
      var src = new string[] { "mainapp/mainapp_comm.unity3d", "mainapp/mainapp_bgm1.unity3d", "mainapp/mainapp_bgm2.unity3d", "mainapp/mainapp_bgm3.unity3d" };
      LuaFramework.AssetBundleManager.Instance.DisposeAll(src);
    }
    if (ResManager.IsInited()) {
      ResManager.Instance.DisposeAll(false);
    }
    if (LuaFramework.LuaManager.IsInited) {
      LuaFramework.LuaManager.Instance.Close();
      GameObject.Destroy(LuaFramework.LuaManager.Instance.gameObject);
      AudioManager.Instance.StopAll(false);
    }
    Messenger.Cleanup();
    
    LuaFramework.AssetBundleManager.Instance.LoadAsset("mainapp/mainapp_loadingpage_assets.unity3d", (obj) => {
      var loading = Instantiate(obj.LoadAsset<GameObject>("LoadingCanvas"));
      DontDestroyOnLoad(loading);
      loading.name = "[MainAppLoading]";
      var block = loading.transform.Find("Block").GetComponent<Image>();
      block.gameObject.SetActive(true);
      // The block stays opaque for 0.1 s, fades over 0.3 s, then stops catching touches; unused
      // assets are unloaded and the Script child is enabled only if the canvas still exists.
      block.DOFade(0, 0.3f).SetDelay(0.1f).OnComplete(() => {
        block.raycastTarget = false;
        Resources.UnloadUnusedAssets();
        if (loading) {
          loading.transform.Find("Script").gameObject.SetActive(true);
        }
      });
    });
  }
}
