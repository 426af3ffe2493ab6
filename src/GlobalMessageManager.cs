/*
 * Keeps one GlobalMessageManager alive across scene loads and, on a purchase callback carrying an
 * iap id, loads a subscription popup prefab from an asset bundle and shows it. On the launch page
 * scene the load is delayed by a coroutine; in other scenes it runs at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LuaFramework;

/// <summary>
/// 全局的一些处理
/// </summary>
public class GlobalMessageManager : MonoBehaviour
{
    private static GlobalMessageManager m_instance = null;

    public static GlobalMessageManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject go = new GameObject("[GlobalMessageManager]");
                // AddComponent runs Awake, which registers this new component as m_instance.
                return go.AddComponent<GlobalMessageManager>();
            }
            return m_instance;
        }
    }

    void Awake()
    {
        if (m_instance)
        {
            // Any later copy destroys its own GameObject, so the first instance survives.
            Destroy(gameObject);
        }
        else
        {
            this.name = "[GlobalMessageManager]";
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    //内购成功回调（弹出订阅窗口）
    public void OnPurchaseFromAppStore(string iapId)
    {
        Debug.Log("OnPurchaseFromAppStore = ");
        Debug.Log(iapId);
        if (SceneManager.GetActiveScene().name == "MainApp_LaunchPage")
        {
            StartCoroutine(WaitAndShowSubscriptPopup(iapId));
        }
        else
        {
            LoadSubscriptPopup(iapId);
        }
    }

    private void LoadSubscriptPopup(string iapId)
    {
        // The load is skipped while the static popup reference is set.
        if(SubscriptPopupGlobal._subscriptPopupGlobal == null)
        {
            AssetBundleManager.Instance.LoadAsset("mainapp/mainapp_iapglobal.unity3d", (obj) => {
                if (obj != null)
                {
                    GameObject subsPrefab = obj.LoadAsset<GameObject>("SubscriptPopupGlobal");
                    if (subsPrefab != null)
                    {
                        Instantiate(subsPrefab);
                        SubscriptPopupGlobal subsPop = subsPrefab.GetComponent<SubscriptPopupGlobal>();
                        subsPop.SetShowChooseEX(iapId);
                    }
                }
            }, null);
        }
        
    }


    IEnumerator WaitAndShowSubscriptPopup(string iapId)
    {
        // Waits 1.5 seconds, then to the end of a frame, before loading.
        yield return new WaitForSeconds(1.5f);
        yield return new WaitForEndOfFrame();
        LoadSubscriptPopup(iapId);
    }
}
