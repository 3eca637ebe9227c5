/*
 * Sends one API request as a Unity coroutine and carries it through to local state. Send builds a
 * form from the request and posts it with a 60-second timeout and one resend on timeout. It hands
 * the reply bytes to a background NetworkResponseParser, then turns the warning or info entry into
 * a NetworkResult that picks between the app-update, maintenance, popup, reboot, error and success
 * paths. On success the request's pre-apply hook runs before the response is applied to local
 * caches; IEReboot never finishes, so any path that waits on it does not return.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;

namespace HERO.Net
{
    public class NetworkRequest : MonoBehaviour
    {
        /// <summary>
        /// Callers start this with StartCoroutine on this component. When it leaves the loop it
        /// clears the loading and tap-block flags, disposes the response, calls api.OnFinish with
        /// the error flag and then onClosingDelegate. The update-app path and the
        /// destroyed-component paths end without those calls.
        /// </summary>
        public IEnumerator Send(ReqBase api, System.Action<ReqBase> onClosingDelegate)
        {
            NetworkResponse response = null;

            // Stays true unless a NetworkResult is reached that reports no error, so any other way
            // out of the loop reports failure.
            bool isError = true;
            int retry_count = 0;

            // The form, body bytes and headers are built once, outside the loop, so every resend
            // carries the identical body and hash.
            WWWForm form = CreateWWWForm(api);

            byte[] rawData = form.data;

            Dictionary<string, string> headers = form.headers;
            // Basic authorization is the Base64 of the ASCII user:password text, added to the
            // headers WWWForm produced.
            string auth = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("BASIC_AUTH_USER:BASIC_AUTH_PASSWORD"));
            headers["Authorization"] = "Basic " + auth;

            NowLoadingManager.IsContecting = true;

            while (true)
            {
                // The URL is rebuilt on each pass; a request whose IsTakeoverUrl returns true goes
                // to the takeover server with the same API path.
                string send_url = NetworkManager.CurrentServerURL +
                                  "/" +
                                  api.ApiName();

                if (api.IsTakeoverUrl())
                {
                    send_url = NetworkManager.CurrentTakeoverURL + "/" + api.ApiName();
                }

                using (WWW w = new WWW(send_url, rawData, headers))
                {
                    float time     = Time.realtimeSinceStartup;
                    // realtimeSinceStartup is not scaled by Time.timeScale, so the 60-second limit
                    // holds even while the game is paused.
                    float end_time = time + 60f;

                    while (!w.isDone)
                    {
                        if (Time.realtimeSinceStartup > end_time)
                        {
                            break;
                        }

                        yield return null;
                    }

                    // Unity's overloaded bool is false once this component was destroyed while the
                    // coroutine was suspended; the coroutine then releases the tap block and stops
                    // without calling OnFinish.
                    if (!this)
                    {
                        w.Dispose();
                        TapBlockManager.IsEnabled = false;
                        yield break;
                    }

                    if (!w.isDone)
                    {
                        // Allows one resend after a timeout: the first timeout makes retry_count
                        // 1, which is not above 1, so it loops; a second makes it 2, which shows
                        // the error popup and reboots.
                        int retryMax = 1;
                        if (++retry_count <= retryMax)
                        {
                            w.Dispose();
                            continue;
                        }
                        else
                        {
                            yield return StartCoroutine(PopupSystemError("通信エラーが発生しました。\n再起動を行います。"));
                            Net.Master.MasterDataManager.SharedInstance.DebugDeleteAllMasterData();

                            // IEReboot yields forever, so nothing after this line runs.
                            yield return StartCoroutine("IEReboot");
                        }
                    }

                    // A transport error with an empty body shows a popup and, after the tap, sends
                    // again; this path does not touch retry_count, so it repeats for as long as
                    // the error persists.
                    if (!string.IsNullOrEmpty(w.error) && w.bytes.Length == 0)
                    {
                        bool bWait = true;

                        PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init(Localization.Get("SYSTEM_ERROR_NETWORK"), () =>
                        {
                            bWait = false;
                        });
                        while (bWait)
                        {
                            yield return null;
                        }

                        w.Dispose();

                        continue;
                    }

                    byte[] buf = w.bytes;

                    w.Dispose();

                    NetworkResponseParser parser = NetworkResponseParser.Create();
                    // Raised from the parser's Update on the main thread; the value is null when
                    // the whole body failed to parse.
                    parser.OnFinishEvent += (d =>
                    {
                        response = d;
                    });

                    parser.Parse(buf);

                    // IsExec stays true until that Update has delivered, so response holds the
                    // parse result once this loop ends.
                    while (parser.IsExec)
                    {
                        yield return null;
                    }

                    parser.Dispose();
                    if (!this)
                    {
                        if (response != null) response.Dispose();
                        TapBlockManager.IsEnabled = false;
                        yield break;
                    }

                    // A null response means the body could not be parsed at all; the user is told,
                    // master data is deleted and the app reboots.
                    if (response == null)
                    {
                        yield return StartCoroutine(PopupSystemError("通信エラーが発生しました。\n再起動を行います。"));
                        Net.Master.MasterDataManager.SharedInstance.DebugDeleteAllMasterData();

                        yield return StartCoroutine("IEReboot");
                    }

                    // An error entry from the server also forces a reboot, but master data is
                    // kept.
                    if (response.ContainsData("error"))
                    {
                        yield return StartCoroutine(PopupSystemError("通信エラーが発生しました。\n再起動を行います。"));

                        yield return StartCoroutine("IEReboot");
                    }

                    NetworkResult result_data;
                    // A warning entry takes priority over an info entry. With neither, the default
                    // result has an empty code and every flag is false, so the request counts as a
                    // success.
                    if (response.ContainsData("warning"))
                    {
                        ResWarning warning_res = response.GetData("warning") as ResWarning;
                        result_data = new NetworkResult(warning_res);
                    }
                    else if (response.ContainsData("info"))
                    {
                        ResInfo info_res = response.GetData("info") as ResInfo;
                        result_data = new NetworkResult(info_res);
                    }
                    else
                    {
                        result_data = new NetworkResult();
                    }

                    if (result_data == null)
                    {
                        TapBlockManager.IsEnabled = false;
                        yield break;
                    }

                    // For an update-required code the popup opens the Android store page for this
                    // app id and loads the reboot scene; the coroutine ends here without OnFinish
                    // or onClosingDelegate.
                    if (result_data.IsUpdateApp)
                    {
                        NowLoadingManager.IsEnabled = false;
                        TapBlockManager.IsEnabled = false;

                        PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init
                        (
                            "新しいバージョンがあります。\nアプリをアップデートしてください。",
                            delegate ()
                            {
                                Application.OpenURL("market://details?id=" + Application.identifier);
                                SceneLoader_Reboot.Load();
                            }
                        );
                        yield break;
                    }
                    else if (result_data.IsMaintenance)
                    {
                        // Waits until the maintenance web view is closed, whose callback turns the
                        // loading and tap-block overlays back on; control then falls to the reboot
                        // check below.
                        bool isClose = false;
                        NowLoadingManager.IsEnabled = false;
                        TapBlockManager.IsEnabled = false;

                        PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init("メンテナンス中です。",
                            delegate()
                            {
                                WebViewManager.Open(WebViewURLType.Maintenance, () =>
                                {
                                    NowLoadingManager.IsEnabled = true;
                                    TapBlockManager.IsEnabled   = true;

                                    isClose = true;
                                });
                            }
                        );

                        while (!isClose)
                        {
                            yield return null;
                        }
                    }
                    else if (result_data.IsPopup)
                    {
                        yield return StartCoroutine(PopupSystemError(result_data.ErrorMessage));
                    }

                    if (result_data.IsReboot)
                    {
                        yield return StartCoroutine("IEReboot");
                    }

                    isError = result_data.IsError;

                    // Stored before OnFinish runs so finish handlers can read it through
                    // GetResultData.
                    api.SetResultData(result_data);

                    // An error result skips the pre-apply hook and ApplyToLocal, so none of the
                    // response data reaches the local caches.
                    if (isError)
                    {
                        break;
                    }

                    // The request's hook runs before the data is applied, so a subclass can adjust
                    // local state first.
                    yield return StartCoroutine(api.OnPreApplyResponseDataToLocal(response));
                    if (!this)
                    {
                        if (response != null) response.Dispose();
                        TapBlockManager.IsEnabled = false;
                        yield break;
                    }

                    // Writes each entry to master data or the response caches and then disposes
                    // the response, so the Dispose after the loop finds it already cleared.
                    response.ApplyToLocal(true);
                }

                // Every pass that reaches here ends the loop; only the continue statements above
                // send again.
                break;
            }

            NowLoadingManager.IsContecting = false;
            TapBlockManager.IsEnabled = false;

            if (response != null) response.Dispose();

            api.OnFinish(isError);

            if (onClosingDelegate != null)
            {
                onClosingDelegate(api);
            }
        }

        public IEnumerator DummySend(ReqBase api, System.Action<ReqBase> onClosingDelegate)
        {
            yield break;
        }

        /// <summary>
        /// params holds the request JSON with the session id spliced in, json_opt is fixed with gz
        /// 0, and json_chk is a hash of the final params text.
        /// </summary>
        private WWWForm CreateWWWForm(ReqBase api)
        {
            WWWForm form = new WWWForm();

            string json_opt = "{\"common\":{\"gz\":" + 0 + "}}";

            string session_id = NetworkManager.SharedInstance.GetSessionID();
            string session_append = string.Empty;

            string params_json = api.GetRequestJson();

            // Example with session id abc: {"a":1} becomes {"session_id": "abc", "a":1}, and {}
            // becomes {"session_id": "abc"} with no trailing comma; with no session id an empty
            // string is inserted.
            if (session_id == null || (session_id == string.Empty))
            {
                session_append = string.Empty;
            }
            else if (params_json == "{}")
            {
                //空のとき
                session_append = string.Format("\"session_id\": \"{0}\"", session_id);
            }
            else
            {
                session_append = string.Format("\"session_id\": \"{0}\", ", session_id);
            }

            // Inserted right after the first opening brace, so the session id becomes the first
            // member of the top-level object.
            params_json = params_json.Insert(params_json.IndexOf('{') + 1, session_append);

            // Computed after the insert so the hash covers exactly the params text that is sent.
            string json_chk = NetworkUtil.CreateHashForRequest(params_json);

            form.AddField("params", params_json);
            form.AddField("json_opt", json_opt);
            form.AddField("json_chk", json_chk);
            return form;
        }

        // システムエラー
        private IEnumerator PopupSystemError(string message)
        {
            // Shows a system-error popup with the given text and yields each frame until the user
            // taps OK.
            bool bWait = true;

            PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init
            (
                message,
                () =>
                {
                    Debug.Log("***DidTapSystemError");
                    bWait = false;
                }
            );

            while (bWait)
            {
                yield return null;
            }
        }

        // リブート
        private IEnumerator IEReboot()
        {
            // Loads the reboot scene and then yields every frame forever, so a coroutine waiting
            // on this never resumes.
            SceneLoader_Reboot.Load();
            while (true)
            {
                yield return null;
            }
        }
    }
}
