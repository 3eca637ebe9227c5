/*
 * Opens web pages either in the system browser or in an in-app WebViewPopup. The enum overload
 * maps each type to one of a few fixed external links, which open at once in the browser, or to a
 * page under the current asset URL's Webview folder, which is shown in the popup. Every popup
 * request passes through the single instance registered in Awake, and nothing opens when no
 * instance exists.
 */
using System;
using System.Text.RegularExpressions;
using HERO;
using HERO.Net;
using BradeRel.Unity;
using UnityEngine;

/// <summary>
/// WebView管理クラス
/// </summary>
public class WebViewManager : UIBase
{
    private static WebViewManager m_instance;
    
    /// <summary>
    /// WebView表示
    /// </summary>
    public static void Open(WebViewURLType type, System.Action didEnd = null)
    {
        string nUrl = string.Empty;
        // This is the base for every page that opens in the popup.
        string folderURL = NetworkManager.CurrentAssetURL + "Webview";

        switch (type)
        {
            // These cases return right after Application.OpenURL, so didEnd is never called for
            // them.
            case WebViewURLType.TermsOfService:
                nUrl = "https://legal.example/terms";
                Application.OpenURL(nUrl);
                return;
            case WebViewURLType.PrivacyPolicy:
                nUrl = "https://legal.example/privacy";
                Application.OpenURL(nUrl);
                return;
            case WebViewURLType.Contact:
                nUrl = "https://support.example/contact/faq_list/1856";
                Application.OpenURL(nUrl);
                return;
            case WebViewURLType.OfficialLink:
                nUrl = "http://official.example/";
                break;
            case WebViewURLType.Infomation: //追加
                nUrl = folderURL + "/info/index.html";
                break;
            case WebViewURLType.PaymentServicesAct:	//追加
                nUrl = folderURL + "/law/fund_android.html";
                break;
            case WebViewURLType.ActOnSpecifiedCommercialTransactions:	//追加
                nUrl = folderURL + "/law/transaction_android.html";
                break;
            case WebViewURLType.Maintenance:    //追加
                nUrl = folderURL + "/maintenance/message.html";
                break;
            case WebViewURLType.SportsFestival: //追加
                nUrl = folderURL + "/sports_festival/rule.html";
                break;

            case WebViewURLType.Copyright: //追加
                nUrl = folderURL + "/law/copyright.html";
                break;
        }

        // A type not handled by the switch leaves nUrl empty, so nothing opens.
        if (string.IsNullOrEmpty(nUrl))
        {
            return;
        }

        Open(nUrl, didEnd);
    }

    public static void OpenGasha(int cn, System.Action didEnd = null)
    {
        string nUrl = NetworkManager.CurrentAssetURL + "Webview/gasha/";
        // For example, cn 12 gives ".../Webview/gasha/12.html".
        Open(nUrl + cn + ".html",didEnd);
    }

    /// <summary>
    /// WebView表示：URL直叩き版
    /// </summary>
    public static void Open(string url, System.Action didEnd = null)
    {
        // When no instance has run Awake, the request is dropped without notice and didEnd is not
        // called.
        if (m_instance == null)
        {
            return;
        }
        m_instance._Open(url, didEnd);
    }

    private void _Open(string url, System.Action didEnd = null)
    {
        // Appends the current Unix time as parameter a, so each request URL differs. For example,
        // page.html becomes page.html?a=<now>, and page.html?x=1 becomes page.html?x=1&a=<now>.
        if (url.IndexOf("?") == -1)
        {
            url = url + "?a=" + CSSystem.GetUnixTimeNow().ToString();
        }
        else
        {
            url = url + "&a=" + CSSystem.GetUnixTimeNow().ToString();
        }

        // A URL containing "brow:" has every occurrence removed and opens in the system browser,
        // keeping the appended a parameter. new Uri throws if the rest is not an absolute URI.
        if (Regex.Match(url, @"brow:").Success)
        {
            string nUrl = Regex.Replace(url, @"brow:", "");
            Application.OpenURL(new System.Uri(nUrl).AbsoluteUri);
        }
        else
        {
            // Otherwise a WebViewPopup prefab is created, and didEnd is handed to it to call when
            // the popup closes.
            var d = InstantiatePrefab(gameObject, "WebViewPopup");
            d.GetComponent<WebViewPopup>().Init(url, didEnd);
        }
    }

    void Awake()
    {

        if (m_instance != null)
        {
            // A duplicate destroys its whole GameObject, leaving the first instance registered.
            Destroy(gameObject);
            return;
        }
        m_instance = this;
    }
}
