/*
 * Shows a web page in a WebViewObject placed inside the screen rectangle between two marker
 * Transforms. It closes when the close button is tapped or when the page sends the message
 * "WebViewClose". Closing calls the didEnd callback and then destroys the object. Init must be
 * called after the prefab is created, and it defers creation of the web view to a coroutine.
 */
using System;
using System.Collections;
using HERO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// WebViewポップアップクラス
/// </summary>
public class WebViewPopup : UIBase, IDisposable
{
    /// <summary>
    /// 左上位置
    /// </summary>
    public Transform LeftTopPoint;

    /// <summary>
    /// 右下位置
    /// </summary>
    public Transform RightBottomPoint;

    /// <summary>
    /// コールバックイベント
    /// </summary>
    public System.Action<string> CallbackEvent;

    private WebViewObject m_webViewObject;
    private string m_callbackMessage;
    private System.Action m_didEnd;

    void Awake()
    {
        // Every message from the page arrives here through the callback passed to
        // WebViewObject.Init.
        this.CallbackEvent += (string msg) =>
        {
            Debug.Log("***WebViewCallBack:" + msg);
            if (msg == "WebViewClose")
            {
                this.Dispose();
            }
        };
    }

    protected override void OnDestroy()
    {
        // Destroy is deferred, so RunDestroy has already called m_didEnd by this point. If the
        // object is destroyed any other way, didEnd is never called.
        m_didEnd = null;
        CallbackEvent = null;
        base.OnDestroy();
    }

    public void Dispose()
    {
        RunDestroy();
    }

    private void RunDestroy()
    {
        if (m_didEnd != null)
        {
            m_didEnd();
        }

        Destroy(gameObject);
    }

    // 初期化
    public void Init(string url, System.Action didEnd = null)
    {
        m_didEnd = didEnd;
        StartCoroutine(this.LoadURL(url));
        GetComponentFromName<Button>("@CloseButton", true).onClick.AddListener(() =>
        {
            this.DidTapClose();
        });
    }

    /// <summary>
    /// URL読込
    /// </summary>
    private IEnumerator LoadURL(string url)
    {
        // The web view is created one frame after Init.
        yield return null;

        m_webViewObject = gameObject.AddComponent<WebViewObject>();
        // The first lambda forwards page messages to CallbackEvent. The last one, after each page
        // load, asks the page to send back "ua=" plus its user agent.
        m_webViewObject.Init(
            (msg) =>
            {
                CallbackEvent(msg);
            },
            false,
            string.Empty,
            (msg) =>
            {
                Debug.Log(string.Format("CallOnError[{0}]", msg));
            },
            (msg) =>
            {
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                m_webViewObject.EvaluateJS("Unity.call('ua=' + navigator.userAgent)");
            },
            true);

        m_webViewObject.LoadURL(url);

        // A null camera gives screen coordinates for an overlay canvas.
        Vector2 ltScreen = RectTransformUtility.WorldToScreenPoint(null, LeftTopPoint.position);
        Vector2 rbScreen = RectTransformUtility.WorldToScreenPoint(null, RightBottomPoint.position);

        // Converts device pixels to AppUtil's screen size. For example, x 540 on a 1080-wide
        // screen with AppUtil.ScreenWidth 720 gives 360.
        Vector2 ltPoint = new Vector2(ltScreen.x * AppUtil.ScreenWidth / Screen.width, ltScreen.y * AppUtil.ScreenHeight / Screen.height);
        Vector2 rbPoint = new Vector2(rbScreen.x * AppUtil.ScreenWidth / Screen.width, rbScreen.y * AppUtil.ScreenHeight / Screen.height);

        // Margins are left, top, right, bottom. Screen y grows upward, so top = height - lt.y. For
        // example, height 1280 and lt.y 1200 give 80.
        m_webViewObject.SetMargins((int)ltPoint.x, (int)(AppUtil.ScreenHeight - ltPoint.y), (int)(AppUtil.ScreenWidth - rbPoint.x), (int)rbPoint.y);
        m_webViewObject.SetVisibility(true);

        // On macOS and iOS, this defines window.Unity.call on page load so the page can send
        // messages by briefly inserting an iframe with a unity: URL. Other platforms get no such
        // definition here.
        switch(Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.IPhonePlayer:
                m_webViewObject.EvaluateJS(@"window.addEventListener('load', function() {" +
                            @"    window.Unity = {" +
                            @"        call:function(msg) {" +
                            @"            var iframe = document.createElement('IFRAME');" +
                            @"            iframe.setAttribute('src', 'unity:' + msg);" +
                            @"            document.documentElement.appendChild(iframe);" +
                            @"            iframe.parentNode.removeChild(iframe);" +
                            @"            iframe = null;" +
                            @"        }" +
                            @"    }" +
                            @"}, false);");
                break;
        }
    }

    /// <summary>
    /// 閉じるボタン：タップ時
    /// </summary>
    private void DidTapClose()
    {
        // Plays the sound and then closes through the same path as a "WebViewClose" message.
        SEManager.Play("se102");
        this.Dispose();
    }
}
