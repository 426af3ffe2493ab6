/*
 * Reads config.json from streaming assets and applies it when the request reports no error, then
 * hands control to AppUpdateAndDownloader.InitGame. On completion any running Lua manager is
 * closed and destroyed, the launch-page bundle is loaded, its "Launch" prefab is instantiated, and
 * the logo animation, disabled since Start, is enabled.
 */
using LuaFramework;
using System.Collections;
using UnityEngine;

public class MainAppLaunchPageManager : MonoBehaviour {
    public Animator logoAnim;
    void Awake() {
        GlobalMessageManager global = GlobalMessageManager.Instance;
    }
    IEnumerator Start() {
        logoAnim.enabled = false;
        PluginManager.Instance.iapAutoAlert = false;
        WWW www = new WWW(ResManager.streamingAssetPath + "config.json");
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            AppConst.SetConfig(www.text);
        }
        www.Dispose();
        var downloader = AppUpdateAndDownloader.Instance;
        downloader.OnComplete = (app) => {
            print("======Enter Game========");
            try {
                var luaManager = LuaManager.Instance;
                GlobalManager.Instance.onAppResume.RemoveAllListeners();
                luaManager.Close();
                GameObject.Destroy(luaManager.gameObject);
            } catch (System.Exception e) { print(e); }
            downloader.OnComplete = null;
            AssetBundleManager.Instance.LoadAsset("mainapp/mainapp_launchpage_assets.unity3d", (obj) => {
                if (obj != null) {
                    var prefab = obj.LoadAsset<GameObject>("Launch");
                    if (prefab != null) Instantiate(prefab);
                    logoAnim.enabled = true;
                }
            });
        };

        downloader.InitGame();
    }
}
