/*
 * Drives a persistent subscription popup. Awake loads the product ids and localized texts from a
 * JSON text asset. Start positions and localizes the UI and logs an impression, and the item, buy,
 * restore, privacy, terms and close handlers update the selection, call PluginManager and send
 * analytics. While enabled, the popup listens to PluginManager purchase and restore events and to
 * the GlobalSubscriptPurchase message. A successful purchase or restore stores the Subscriptioned
 * flag in SQLite, stops ads and plays a closing animation that destroys the popup.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

using System.Collections.Generic;
using UnityEngine.UI;
using SQLiteExtension;

public class SubscriptPopupGlobal : MonoBehaviour
{
    /// <summary>
    /// Analytics period name, set by SetShowChoose and sent with the get-started event.
    /// </summary>
    private string _chosenPeriod = string.Empty;
    /// <summary>
    /// One dictionary is reused for every analytics payload. Each sender clears it first, because
    /// Add throws on a duplicate key.
    /// </summary>
    private Dictionary<string, string> _map = new Dictionary<string, string>();

#region Unity Member Method
    /// <summary>
    /// Filled in Awake with the three configured product ids and indexed by plan number minus one.
    /// </summary>
    protected List<string> subscriptIds_IOS = new List<string>();

    /// <summary>
    /// Shape of the JSON in _textAsset, read with JsonUtility. The cn fields replace the visible
    /// texts when the system language is Chinese.
    /// </summary>
    public class IapTexConfig
    {
        public string IosIapWeek = string.Empty;
        public string IosIapMonth = string.Empty;
        public string IosIapYear = string.Empty;
        public string IapIdPre = string.Empty;
        public string PrivacyUrl = string.Empty;
        public string TermsUrl = string.Empty;
        public string cnTitleDes = string.Empty;
        public string cnPriceW = string.Empty;
        public string cnPriceM = string.Empty;
        public string cnPriceY = string.Empty;
        public string cnDesText1 = string.Empty;
        public string cnDesText2 = string.Empty;
        public string cnStartBtn = string.Empty;
        public string cnTextDes = string.Empty;
        public string cnPrivacy = string.Empty;
        public string cnTerms = string.Empty;
        public string cnRetore = string.Empty;

        public void Print()
        {
            Debug.Log("cnTitleDes:" + IosIapWeek);
        }
    }

    public GameObject _block;
    [SerializeField]
    public RectTransform _btnClose;
    public RectTransform _container;
    public Transform _content;
    public Image _loadingImg;
    [SerializeField]
    public Text _txtDes;
    public AudioClip _commonClick;
    public AudioClip _closeClick;
    public AudioClip _shop_buyClick;
    /// <summary>
    /// Selected plan: 1 is week, 2 is month, 3 is half-year. It is static, so it carries over to
    /// the next popup instance.
    /// </summary>
    static private int _ItemIndex = 1;

    public UnityEngine.TextAsset _textAsset;
    protected IapTexConfig _iapTex = null;

    public Font _fFont;

    public RectTransform _bottom;
    public DynamicAsset _bg;

    /// <summary>
    /// Guards _OnPurchaseSuccess so the success path runs only once, even if both the plugin event
    /// and the GlobalSubscriptPurchase message arrive.
    /// </summary>
    private bool isCallingPurchaseSuccess = false;

    /// <summary>
    /// Registers the instance in the static field and keeps it across scene loads. It hides the
    /// loading image and moves the container down to -1480 so Start can slide it in. _textAsset
    /// must be assigned, or reading its text throws.
    /// </summary>
    void Awake()
    {
        _subscriptPopupGlobal = gameObject;
        isCallingPurchaseSuccess = false;
        gameObject.name = "[SubscriptPopupGlobal]";
        DontDestroyOnLoad(gameObject);
        Debug.Log("==========================");
        Debug.Log(_textAsset.text);
        // Product ids must be in week, month, half-year order, since index 0..2 maps to plan 1..3
        // in OnClickBuy and WaitSetShowChoose.
        this._iapTex = JsonUtility.FromJson<IapTexConfig>(_textAsset.text);
        Debug.Log(this._iapTex.IosIapWeek);
        subscriptIds_IOS.Add(this._iapTex.IosIapWeek);
        subscriptIds_IOS.Add(this._iapTex.IosIapMonth);
        subscriptIds_IOS.Add(this._iapTex.IosIapYear);
        this._loadingImg.color = new Color(1f, 1f, 1f, 0f);
        this._container.SetAnchoredPosY(-1480);
        // Runs 0.2 seconds later, so a product id passed to SetShowChooseEX just after the popup
        // is created can still preselect its plan.
        StartCoroutine(WaitSetShowChoose());
    }

    // Use this for initialization
    void Start()
    {
        // Tall screens: for example, 2436 by 1125 gives about 2.17, so the close button moves 40
        // units down.
        if (((float)Screen.height / Screen.width) > 2.09f)
        {
            Vector2 pos = this._btnClose.anchoredPosition;
            pos.y -= 40f;
            this._btnClose.anchoredPosition = pos;
        }
        // Applies the stored plan before the slide-in; WaitSetShowChoose may replace it 0.2
        // seconds later.
        SetShowChoose(_ItemIndex);
        // Slides the container from -1480 up to 0 over 0.5 seconds, after a 0.2 second delay.
        this._container.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutCubic).SetDelay(0.2f);
        // A ratio below 1.4, for example 2048 by 1536 at about 1.33, lifts the content's parent to
        // y 120 with an almost instant tween.
        if (((float)Screen.height / Screen.width) < 1.4f)//ipad
        {
            this._content.parent.GetComponent<RectTransform>().DOAnchorPosY(120, 0.01f);
        }
        // Fills the store name into the {0} placeholder of the description text.
        if (Application.platform == RuntimePlatform.Android)
        {
            _txtDes.text = _txtDes.text.Replace("{0}", "Google Play");
        }
        else
        {
            _txtDes.text = _txtDes.text.Replace("{0}", "iTunes");
        }
        
        this._map.Clear();
        this._map.Add("imp_reason", "AppStore");
        PluginManager.Instance.analyticsPlugin.SendEvent("subscription_impression", this._map);
        string lanStr = Application.systemLanguage.ToString();

        // Chinese system languages swap the English texts for the cn fields of the config. They
        // use _fFont at fixed sizes instead of best-fit, and the three bottom links get equal
        // underline widths spaced 180 units apart.
        if (lanStr == "ChineseSimplified" || lanStr == "ChineseTraditional" || lanStr == "Chinese")
        {
            this._isChinese = true;
            Transform one = this._content.transform.Find("OneItem");
            Text txt1 = one.Find("Text1").GetComponent<Text>();
            Text txt2 = one.Find("Text2").GetComponent<Text>();
            txt1.font = this._fFont;
            txt1.lineSpacing = 1.5f;
            txt1.resizeTextForBestFit = false;
            txt2.font = this._fFont;
            txt2.lineSpacing = 1.5f;
            txt2.resizeTextForBestFit = false;
            txt1.fontSize = 32;
            txt2.fontSize = 32;
            txt1.text = this._iapTex.cnDesText1;
            txt2.text = this._iapTex.cnDesText2;

            Text btnTxt = this._content.Find("BtnStart/Text").GetComponent<Text>();
            btnTxt.font = this._fFont;
            btnTxt.text = this._iapTex.cnStartBtn;

            Text titleTxt = this._content.Find("txtTitle").GetComponent<Text>();
            titleTxt.font = this._fFont;
            titleTxt.text = this._iapTex.cnTitleDes;

            this._txtDes.font = this._fFont;
            this._txtDes.lineSpacing = 2f;
            this._txtDes.resizeTextForBestFit = false;
            this._txtDes.text = this._iapTex.cnTextDes;

            Text otherTxt = this._bottom.Find("Privacy").GetComponent<Text>();
            otherTxt.font = this._fFont;
            otherTxt.text = this._iapTex.cnPrivacy;
            otherTxt.transform.Find("Image").GetComponent<RectTransform>().SetWidth(86f);
            otherTxt.transform.GetComponent<RectTransform>().SetAnchoredPosX(-180);

            otherTxt = this._bottom.Find("Terms").GetComponent<Text>();
            otherTxt.font = this._fFont;
            otherTxt.text = this._iapTex.cnTerms;
            otherTxt.transform.Find("Image").GetComponent<RectTransform>().SetWidth(86f);
            otherTxt.transform.GetComponent<RectTransform>().SetAnchoredPosX(0);

            otherTxt = this._bottom.Find("Restore").GetComponent<Text>();
            otherTxt.font = this._fFont;
            otherTxt.text = this._iapTex.cnRetore;
            otherTxt.transform.Find("Image").GetComponent<RectTransform>().SetWidth(86f);
            otherTxt.transform.GetComponent<RectTransform>().SetAnchoredPosX(180);
        }
        // Repeated because the Chinese branch replaced _txtDes.text with cnTextDes, which can
        // carry its own {0}. For other languages there is nothing left to replace.
        if (Application.platform == RuntimePlatform.Android)
        {
            _txtDes.text = _txtDes.text.Replace("{0}", "Google Play");
        }
        else
        {
            _txtDes.text = _txtDes.text.Replace("{0}", "iTunes");
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Fades in a spinner and activates _block to stop input. DOKill first cancels any fade still
    /// running from RemoveLoading. The spin loops without end until RemoveLoading kills the
    /// transform's tweens.
    /// </summary>
    private void showLoading()
    {
        this._loadingImg.gameObject.SetActive(true);
        this._loadingImg.color = new Color(1f, 1f, 1f, 0f);
        this._loadingImg.DOKill();
        this._loadingImg.DOFade(1, 0.2f);
        this._block.SetActive(true);
        this._loadingImg.transform.DOLocalRotate(new Vector3(0, 0, -360), 2, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
    }
#endregion

#region private method
    /// <summary>
    /// Highlights child i of _content when i + 1 equals index, by showing its second child and
    /// tinting its Text1; all other items are dimmed. Any index other than 1 or 2 maps to the
    /// half-year period. For example, 0 highlights nothing but still sets halfyear.
    /// </summary>
    public void SetShowChoose(int index)
    {
        _ItemIndex = index;
        for (int i = 0; i < 3; i++)
        {
            if ((i + 1) == _ItemIndex)
            {
                _content.transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
                _content.GetChild(i).Find("Text1").GetComponent<Text>().color = new Color(0.38f, 0.18f, 1f);
            }
            else
            {
                _content.transform.GetChild(i).GetChild(1).gameObject.SetActive(false);
                _content.GetChild(i).Find("Text1").GetComponent<Text>().color = new Color(0.44f, 0.48f, 0.56f);
            }
        }
        
        // des is built but never assigned to any Text; only _chosenPeriod is used, as the
        // analytics "period".
        string des =  string.Empty;
        if (index == 1)
        {
            des = "3 days free trial then <color=#ff5712>$1.99</color> every week";
            _chosenPeriod = "weekly";
        }
        else if (index == 2)
        {
            des = "3 days free trial then <color=#ff5712>$6.99</color> every month";
            _chosenPeriod = "monthly";
        }
        else
        {
            des = "3 days free trial then <color=#ff5712>$23.99</color> every half year";
            _chosenPeriod = "halfyear";
        }
    }
    
    /// <summary>
    /// Store product id used for preselection. It is static, so it can be set before the popup
    /// exists.
    /// </summary>
    static string _StoreIapId;
    public void SetShowChooseEX(string appid)
    {
        _StoreIapId = appid;
    }
    /// <summary>
    /// Compares _StoreIapId with the three ids in order and falls back to plan 1 when none matches.
    /// For example, an id equal to the month entry gives index 2.
    /// </summary>
    IEnumerator WaitSetShowChoose()
    {
        yield return new WaitForSeconds(0.2f);
        int itemIndex = 1;
        for (int i = 0; i < 3; i++)
        {
            if (subscriptIds_IOS[i] == _StoreIapId)
            {
                itemIndex = i + 1;
                break;
            }
        }
            SetShowChoose(itemIndex);
        yield return new WaitForSeconds(0.4f);
    }

    /// <summary>
    /// Hooked to the item buttons; index is expected to be 1 to 3, matching the child order under
    /// _content.
    /// </summary>
    public void onItemClick(int index)
    {
        AudioManager.Instance.PlaySoundEffect(_commonClick);
        SetShowChoose(index);
    }
#endregion

    /// <summary>
    /// Buys the product for the selected plan. On non-Android platforms, _ItemIndex 3 picks
    /// subscriptIds_IOS[2]. The loading overlay stays up until RemoveLoading runs on the plugin's
    /// end-of-IAP event.
    /// </summary>
    public void OnClickBuy()
    {
        AudioManager.Instance.PlaySoundEffect(_commonClick);
        string iapId = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            iapId = string.Empty;
        }
        else
        {
            iapId = subscriptIds_IOS[_ItemIndex - 1];
        }

        Debug.Log(iapId);
        PluginManager.Instance.Subscribe(iapId, SkuType.Managed);
        this._map.Clear();
        this._map.Add("period", _chosenPeriod);

        PluginManager.Instance.analyticsPlugin.SendEvent("subscription_get_started", this._map);
        showLoading();
    }

    /// <summary>
    /// Closes without buying; Co_CloseAnim destroys the popup when its slide-out ends.
    /// </summary>
    public void OnClickClose()
    {
        AudioManager.Instance.PlaySoundEffect(_closeClick);
        StartCoroutine(Co_CloseAnim());

        this._map.Clear();
        this._map.Add("close", "close");
        PluginManager.Instance.analyticsPlugin.SendEvent("subscription_close", this._map);
    }

    /// <summary>
    /// Privacy and terms open their URLs from the JSON config inside the app and log a
    /// subscription_info_click event with the link name.
    /// </summary>
    public void OnClickPrivacy()
    {
        AudioManager.Instance.PlaySoundEffect(_commonClick);
        PluginManager.Instance.internalSDk.openUrlInApp(this._iapTex.PrivacyUrl);
        this._map.Clear();
        this._map.Add("click", "policy");
        PluginManager.Instance.analyticsPlugin.SendEvent("subscription_info_click", this._map);
    }

    public void OnClickTerms()
    {
        AudioManager.Instance.PlaySoundEffect(_commonClick);
        PluginManager.Instance.internalSDk.openUrlInApp(this._iapTex.TermsUrl);
        this._map.Clear();
        this._map.Add("click", "terms");
        PluginManager.Instance.analyticsPlugin.SendEvent("subscription_info_click", this._map);
    }

    /// <summary>
    /// Restore results arrive through the restore events subscribed in OnEnable.
    /// </summary>
    public void OnClickRestore()
    {
        AudioManager.Instance.PlaySoundEffect(_commonClick);
        PluginManager.Instance.RestoreAllPurchases();
        this._map.Clear();
        this._map.Add("click", "restore");
        PluginManager.Instance.analyticsPlugin.SendEvent("subscription_info_click", this._map);
    }

    /// <summary>
    /// These subscriptions must mirror OnDisable exactly. Otherwise PluginManager would keep
    /// calling handlers on a destroyed popup.
    /// </summary>
    void OnEnable()
    {
        if (this.gameObject != null)
        {
            PluginManager.Instance.iapAutoAlert = false;
            PluginManager.Instance.OnPurchaseSuccessEvent += _OnPurchaseSuccess;
            PluginManager.Instance.OnPurchaseFailEvent += _OnPurchaseFail;
            PluginManager.Instance.OnRestoreQuerySuccessEvent += _OnRestoreQuerySuccess;
            PluginManager.Instance.OnNoRestoreEvent += _OnNoRestore;
            PluginManager.Instance.OnRestoreFailEvent += _OnRestoreFail;
            PluginManager.Instance.OnStartIapEvent += _OnProductRequestBegin;
            PluginManager.Instance.OnEndIapEvent += _OnProductRequestEnd;
            PluginManager.Instance.OnSubscriptionSuccessAction += _OnSubscriptionSuccessAction;
            Messenger.AddListener("GlobalSubscriptPurchase", globalPurchSuccessCall);
        }
    }

    void OnDisable()
    {
        if (this.gameObject != null)
        {
            PluginManager.Instance.iapAutoAlert = false;
            PluginManager.Instance.OnPurchaseSuccessEvent -= _OnPurchaseSuccess;
            PluginManager.Instance.OnPurchaseFailEvent -= _OnPurchaseFail;
            PluginManager.Instance.OnRestoreQuerySuccessEvent -= _OnRestoreQuerySuccess;
            PluginManager.Instance.OnNoRestoreEvent -= _OnNoRestore;
            PluginManager.Instance.OnRestoreFailEvent -= _OnRestoreFail;
            PluginManager.Instance.OnStartIapEvent -= _OnProductRequestBegin;
            PluginManager.Instance.OnEndIapEvent -= _OnProductRequestEnd;
            PluginManager.Instance.OnSubscriptionSuccessAction -= _OnSubscriptionSuccessAction;
            Messenger.RemoveListener("GlobalSubscriptPurchase", globalPurchSuccessCall);
        }
    }
#region Call Back

    /// <summary>
    /// Handler for the GlobalSubscriptPurchase message. It runs the same success path with an empty
    /// product id.
    /// </summary>
    public void globalPurchSuccessCall()
    {
        _OnPurchaseSuccess(string.Empty);
    }

    /// <summary>
    /// Marks the user as subscribed in SQLite, stops ad requests, removes the 2720 ad and closes
    /// back toward the main app. The guard flag is never reset on this instance, so later success
    /// events are ignored.
    /// </summary>
    private void _OnPurchaseSuccess(string iapId)
    {
        if (isCallingPurchaseSuccess)
        {
            return;
        }
        isCallingPurchaseSuccess = true;

        AudioManager.Instance.PlaySoundEffect(_shop_buyClick);
        SQLite.Instance.SetValue("mainapp", "Subscriptioned", true);
        PluginManager.Instance.adsPlugin.StopAdsRequests();
        PluginManager.Instance.adsPlugin.RemoveAd(2720);
        StartCoroutine(Co_CloseAnimBackMainApp());

        this._map.Clear();
        this._map.Add("imp_reason", "AppStore");
        PluginManager.Instance.analyticsPlugin.SendEvent("subscription_success", this._map);
    }

    /// <summary>
    /// Only an alert is shown; the popup stays open so the user can retry.
    /// </summary>
    private void _OnPurchaseFail(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase failed.");
    }

    private void _OnNoRestore(string message)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("We could not find any previous purchases. No purchases were restored.");
    }

    private void _OnRestoreFail(string message)
    {
        PluginManager.Instance.internalSDk.popAlertDialog(
            "We have detected a problem restoring your purchases. " +
            "No purchases were restored. " +
            "Please check your device settings and storage and try again later.");
    }

    /// <summary>
    /// The plugin's start and end events bracket the store request, so the spinner shows while the
    /// request runs.
    /// </summary>
    private void _OnProductRequestBegin()
    {
        showLoading();
    }

    private void _OnProductRequestEnd()
    {
        RemoveLoading();
    }

    /// <summary>
    /// Passes the configured id prefix to PluginManager to refresh the subscription state after a
    /// restore query.
    /// </summary>
    private void _OnRestoreQuerySuccess(string[] iapId)
    {
        PluginManager.Instance.UpdateSubscriptionInfo(_iapTex.IapIdPre);
    }

    /// <summary>
    /// Stores the flag in both cases, so false clears a previously stored subscription. Only true
    /// stops ads, shows the alert and closes the popup.
    /// </summary>
    private void _OnSubscriptionSuccessAction(bool flag)
    {
        SQLite.Instance.SetValue("mainapp", "Subscriptioned", flag);
        if (flag)
        {
            AudioManager.Instance.PlaySoundEffect(_shop_buyClick);
            PluginManager.Instance.adsPlugin.StopAdsRequests();
            PluginManager.Instance.adsPlugin.RemoveAd(2720);
            PluginManager.Instance.internalSDk.popAlertDialog("Restore successfully!");
            StartCoroutine(Co_CloseAnimBackMainApp());
        }
    }
#endregion

    /// <summary>
    /// Fades the spinner out over 0.2 seconds, then stops its rotation and releases the input
    /// blocker.
    /// </summary>
    private void RemoveLoading()
    {
        this._loadingImg.DOKill();
        this._loadingImg.DOFade(0, 0.2f).OnComplete(() =>
        {
            this._loadingImg.transform.DOKill();
            this._block.SetActive(false);
        });
    }

    /// <summary>
    /// Blocks input, shrinks the close button and slides the container down to -1280 before
    /// destroying the popup. Destroy takes effect at the end of the frame, so the lines after it
    /// still run. If SQLite's nextApp is not mainapp, Lua's gBackToMainApp is called with two null
    /// arguments.
    /// </summary>
    private IEnumerator Co_CloseAnimBackMainApp()
    {
        this._block.SetActive(true);
        this._btnClose.transform.DOKill();
        this._btnClose.DOScale(0f, 0.25f);

        yield return new WaitForSeconds(0.1f);

        yield return
        this._container.DOAnchorPosY(-1280, 0.5f).SetEase(Ease.InCubic)
        .WaitForCompletion();

        Destroy(this.gameObject);

        string nextApp = SQLite.Instance.GetValue("mainapp", "nextApp", "mainapp");
        if(nextApp != "mainapp")
        {
            LuaFramework.LuaManager.Instance.CallFunction("gBackToMainApp", new object[2]);
        }
    }

    /// <summary>
    /// Same closing animation, without the return to the main app.
    /// </summary>
    private IEnumerator Co_CloseAnim()
    {
        this._block.SetActive(true);
        this._btnClose.transform.DOKill();
        this._btnClose.DOScale(0f, 0.25f);

        yield return new WaitForSeconds(0.1f);

        yield return
        this._container.DOAnchorPosY(-1280, 0.5f).SetEase(Ease.InCubic)
        .WaitForCompletion();

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Stops the spinner tween and resets the static state. With _ItemIndex at 0, the next popup's
    /// Start highlights no item until WaitSetShowChoose picks one.
    /// </summary>
    void OnDestroy()
    {
        this._loadingImg.transform.DOKill();
        _ItemIndex = 0;
        _subscriptPopupGlobal = null;
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so a non-null value means a popup is alive.
    /// </summary>
    public static GameObject _subscriptPopupGlobal;
    protected bool _isChinese = false;
}
