// Stand-in for unity-webview: no page is shown; a loaded URL answers as an error, then a closed page.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public delegate void Callback(string msg);

    private Callback onJS;
    private Callback onError;

    public void Init(Callback cb = null, bool transparent = false, string ua = "", Callback err = null, Callback ld = null, bool enableWKWebView = false)
    {
        onJS = cb;
        onError = err;
    }

    public void LoadURL(string url)
    {
        if (onError != null)
        {
            onError(url);
        }
        if (onJS != null)
        {
            onJS("WebViewClose");
        }
    }

    public void EvaluateJS(string js)
    {
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
    }
}
