/*
 * Drives the main app's launch screen. It sets up the canvas and plays one of three random
 * background tracks. A loading bar then advances while AppUpdateAndDownloader first copies local
 * sub-apps and then checks for a "mainapp" update. Each phase overwrites the downloader
 * singleton's OnProgress, OnComplete, OnNoUpdate and OnFail callbacks, so which handlers run
 * depends on the current step. Every ending (no update, failure, or no network) slides the bar to
 * 512 and then activates luaCom, padded so it comes about maxTime seconds after the network
 * callback.
 */
using DG.Tweening;
using LuaFramework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainAppLaunchController : MonoBehaviour {

    public GameObject luaCom;
    public CanvasGroup loadingBarGroup;
    public RectTransform loadingPro;

    /// <summary>
    /// Full travel width of the bar in anchored-position units; progress fractions are multiplied
    /// by it, e.g. 0.4 × 640 = 256.
    /// </summary>
    const float LOADING_SIZE = 640f;
    private float delayTime = 0f;
    /// <summary>
    /// Minimum seconds, counted from the network callback, before luaCom is shown; a quicker finish
    /// stretches the final slide by the remainder.
    /// </summary>
    private float maxTime = 10f;
    IEnumerator Start() {
        var canvas = this.GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
        loadingBarGroup.gameObject.SetActive(true);
        loadingBarGroup.alpha = 0;
        loadingPro.SetAnchoredPosX(0);
        // A 1080×2340 screen gives about 2.17, above 1.95, so taller screens switch the scaler's
        // reference to 720×1280.
        if ((float)Screen.height / Screen.width > 1.95f) {
            this.GetComponent<CanvasScaler>().referenceResolution = new Vector2(720, 1280);
        }
        yield return new WaitForSeconds(0.1f);

        // Random.Range with int arguments excludes the upper bound, so ran is 1, 2 or 3, selecting
        // bundle mainapp_bgm{ran} and clip bgm{ran}.
        int ran = UnityEngine.Random.Range(1, 4);
        string bgmUrl = "mainapp/mainapp_bgm" + ran + ".unity3d";
        AssetBundleManager.Instance.LoadAsset(bgmUrl, (obj) => {
            if (obj != null)
                AudioManager.Instance.PlayBgMusic(obj.LoadAsset<AudioClip>("bgm" + ran), true);
        });

        InitLocalSubApp();
    }
    private void InitLocalSubApp() {
        loadingBarGroup.DOFade(1, 0.2f);
        // Local copy progress maps to 0.2–0.4 of the width (128 to 256) over a slow 10-second
        // tween; DOKill drops the previous tween so each report restarts from the current
        // position.
        AppUpdateAndDownloader.Instance.OnProgress = (pro) => {
            print(pro);
            loadingPro.DOKill();
            loadingPro.DOAnchorPosX(LOADING_SIZE * (0.2f + pro * 0.2f), 10);
        };
        // Callbacks are assigned before InitLocalSubApp is called; completion moves on to
        // InitLoad, which overwrites these same callbacks.
        AppUpdateAndDownloader.Instance.OnComplete = (mainapp) => {
            Debug.Log("Copy Sub Finish");
            this.InitLoad();
        };
        AppUpdateAndDownloader.Instance.InitLocalSubApp();
    }
    void InitLoad() {
        AppConst.UpdateMode = true;
        AppConst.DebugMode = PluginManager.Instance.internalSDk.isTestMode();
        print("AddNetworkCheckCallBack");
        PluginManager.Instance.AddNetworkCheckCallBack((message) => {
            print("Network is OK");
            // startTime is captured by every ending branch below to measure how long the update
            // step took.
            System.DateTime startTime = System.DateTime.Now;
            Debug.LogError(">>>>>>>>>>startTime:" + startTime);

            if (PluginManager.netAvailable) {
                // Update progress covers 0.2–0.6 of the width, e.g. pro 0.5 gives (0.2 + 0.2) ×
                // 640 = 256.
                AppUpdateAndDownloader.Instance.OnProgress = (pro) => {
                    loadingPro.DOKill();
                    loadingPro.DOAnchorPosX((0.2f + pro * 0.4f) * LOADING_SIZE, 0.15f);
                };
                // A finished download starts another "mainapp" update check; this path reaches
                // luaCom only through OnNoUpdate or OnFail.
                AppUpdateAndDownloader.Instance.OnComplete = (mainapp) => {
                    AppUpdateAndDownloader.Instance.UpdateGame("mainapp", -1);
                };
                AppUpdateAndDownloader.Instance.OnNoUpdate = () => {
                    loadingPro.DOKill();
                    // Duration scales with the distance left: from x = 256 it is (640 − 256) / 640
                    // × 0.5 = 0.3 s.
                    loadingPro.DOAnchorPosX(384f, (LOADING_SIZE - loadingPro.anchoredPosition.x) / LOADING_SIZE * 0.5f);

                    // Clearing all four callbacks stops later downloader events from reaching this
                    // controller.
                    AppUpdateAndDownloader.Instance.OnComplete = null;
                    AppUpdateAndDownloader.Instance.OnProgress = null;
                    AppUpdateAndDownloader.Instance.OnNoUpdate = null;
                    AppUpdateAndDownloader.Instance.OnFail = null;
                    Debug.Log("MainAppLauch 更新完成");
                    System.DateTime endTime = System.DateTime.Now;
                    Debug.Log(">>>>>>>>>>endTime:" + endTime);
                    TimeSpan timeSpan = endTime - startTime;
                    // Finishing after 3 s gives delayTime 7, so the bar creeps to 512 over 7 s
                    // before luaCom is activated; past 10 s it moves in 0.1 s.
                    if (timeSpan.TotalSeconds < maxTime) {
                        delayTime = maxTime - (float)timeSpan.TotalSeconds;
                        Debug.Log("^^^DelayShow1:" + delayTime);
                        loadingPro.DOAnchorPosX(512f, delayTime).OnComplete(() => {
                            Debug.Log("^^^DelayShow1-1:");
                            luaCom.SetActive(true);
                        });
                    } else {
                        delayTime = 0.1f;
                        loadingPro.DOAnchorPosX(512f, delayTime).OnComplete(() => {
                            Debug.Log("^^^DelayShow1-2:");
                            luaCom.SetActive(true);
                        });
                    }
                };
                // Failure clears the callbacks, cancels the download and still opens luaCom by the
                // same timed path, so launch continues without the update.
                AppUpdateAndDownloader.Instance.OnFail = (mainapp) => {
                    AppUpdateAndDownloader.Instance.OnComplete = null;
                    AppUpdateAndDownloader.Instance.OnProgress = null;
                    AppUpdateAndDownloader.Instance.OnNoUpdate = null;
                    AppUpdateAndDownloader.Instance.OnFail = null;
                    AppUpdateAndDownloader.Instance.CancelDownload();
                    Debug.Log("MainAppLauch 更新失败");
                    loadingPro.DOKill();
                    loadingPro.DOAnchorPosX(384f, (LOADING_SIZE - loadingPro.anchoredPosition.x) / LOADING_SIZE * 0.5f);
                    System.DateTime endTime = System.DateTime.Now;
                    Debug.Log(">>>>>>>>>>endTime:" + endTime);
                    TimeSpan timeSpan = endTime - startTime;
                    if (timeSpan.TotalSeconds < maxTime) {
                        delayTime = maxTime - (float)timeSpan.TotalSeconds;
                        Debug.Log("^^^DelayShow2:" + delayTime);
                        loadingPro.DOAnchorPosX(512f, delayTime).OnComplete(() => {
                            Debug.Log("^^^DelayShow2-1:");
                            luaCom.SetActive(true);
                        });
                    } else {
                        delayTime = 0.1f;
                        loadingPro.DOAnchorPosX(512f, delayTime).OnComplete(() => {
                            Debug.Log("^^^DelayShow2-2:");
                            luaCom.SetActive(true);
                        });
                    }
                };
                AppUpdateAndDownloader.Instance.UpdateGame("mainapp", -1);
            } else {
                loadingPro.DOKill();
                loadingPro.DOAnchorPosX(384f, (LOADING_SIZE - loadingPro.anchoredPosition.x) / LOADING_SIZE * 0.5f);
                System.DateTime endTime = System.DateTime.Now;
                Debug.Log(">>>>>>>>>>endTime:" + endTime);
                TimeSpan timeSpan = endTime - startTime;
                if (timeSpan.TotalSeconds < maxTime) {
                    delayTime = maxTime - (float)timeSpan.TotalSeconds;
                    Debug.Log("^^^DelayShow3:" + delayTime);
                    loadingPro.DOAnchorPosX(512f, delayTime).OnComplete(() => {
                        Debug.Log("^^^DelayShow3-1:");
                        luaCom.SetActive(true);
                    });
                } else {
                    delayTime = 0.1f;
                    loadingPro.DOAnchorPosX(512f, delayTime).OnComplete(() => {
                        Debug.Log("^^^DelayShow3-3:");
                        luaCom.SetActive(true);
                    });
                }
            }
        });
    }
}
