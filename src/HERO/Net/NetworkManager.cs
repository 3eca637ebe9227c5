/*
 * Queues API requests and sends them one at a time: ConnectBy appends to requestList, and Update
 * starts requestList[0] through a NetworkRequest component whenever none is running. When a
 * request needs a session and none exists, a login request is put at the front of the queue. On a
 * server timeout, popups registered for timing 0 decide whether the request is retried, dropped,
 * or finished with an error. The class also keeps the current session, a server-time offset, a
 * reference count for the connecting indicator, and popup lists keyed by timing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HERO.Net;

namespace HERO.Net
{
    /// <summary>
    /// 通信管理スクリプト
    /// 複数の通信がリクエストされても一つのみ処理
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        // ポップアップ待機フラグ
        public static bool PopupWaitFlag;
        /// <summary>
        /// Response Cacheは非同期にデータが入ってくるのでSwapBufferで使用する必要あり
        /// </summary>
        public static ResponseData ResponseCache;

        /// <summary>
        /// Replaced with a fresh ResponseData before each request, reusing ResponseCache's
        /// IgnoreList.
        /// </summary>
        public static ResponseData RecentResponseCache;

        public static string CurrentServerURL;
        public static string CurrentTakeoverURL;
        public static string CurrentAssetURL;
        public static string CurrentPhotonAppID;
        public static string CurrentPhotonVer;
        /// <summary>
        /// MasterDataManager appends file names directly to this URL, so it needs a trailing
        /// separator.
        /// </summary>
        public static string CurrentMasterURL;

        public bool UseDummyResponse = false;
        [SerializeField]
        protected bool EnableDebugMode;

        // 通信処理中 リクエストリスト.
        List<ReqBase> requestList;
        /// <summary>
        /// Non-null while a request is running; Update starts the next one only when this is null,
        /// which keeps requests strictly one at a time.
        /// </summary>
        NetworkRequest networkRequest;

        System.Collections.Generic.List<ResPopup.Info> popupList;
        System.Collections.Generic.List<ResPopup.Info> waitingPopupList;
        ResDSession currentSession = null;

        // 通信中インジケータ表示制御
        int connectingIconDispCnt = 0;

        // 通信エラー発生時
        int m_percentCount = 0;
        int m_percentLimit = 0;

        UIBase m_connectingIconTips = null;
        bool m_bTips = false;
        bool wait;

        /// <summary>
        /// Sets the static singleton and resets ResponseCache; the URLs come from ClientDefine.
        /// </summary>
        protected virtual void Awake()
        {
            SharedInstance = this;

            requestList = new List<ReqBase>();

            popupList = new List<ResPopup.Info>(8);
            waitingPopupList = new List<ResPopup.Info>(8);

            ResponseCache = new ResponseData(null);

            CurrentServerURL = ClientDefine.CurrentServerURL;
            CurrentAssetURL = ClientDefine.AssetBundleURL;
        }

        public static bool IsExec
        {
            // Reads SharedInstance without a null check, so the manager must exist; the running
            // request counts too, since it stays in requestList until it is closed.
            get
            {
                // リクエストが残っていたら待つ.
                return (SharedInstance.requestList.Count > 0);
            }
        }

        /// <summary>
        /// 接続中インジケータを表示する。
        /// </summary>
        public static bool DisplayConnectingIcon
        {
            get
            {
                if (SharedInstance == null)
                    return false;

                return SharedInstance.connectingIconDispCnt > 0;
            }
            set
            {
                if (SharedInstance == null)
                    return;

                // Each true adds one and each false removes one, clamped at zero, so nested users
                // keep the icon shown until all release it: two trues and one false still leave it
                // shown.
                if (value)
                    SharedInstance.connectingIconDispCnt++;
                else
                {
                    if (--SharedInstance.connectingIconDispCnt < 0)
                        SharedInstance.connectingIconDispCnt = 0;
                }
            }
        }

        /// <summary>
        /// 接続中インジケータを強制的に消す。
        /// </summary>
        public static void HideConnectingIcon()
        {
            // Zeroes the counter however many callers turned it on.
            SharedInstance.connectingIconDispCnt = 0;
        }

        static System.TimeSpan m_servetTimeSpan;
        public static System.DateTime ServerTime
        {
            // Local clock plus the offset recorded by UpdateTime.
            get { return (System.DateTime.Now + m_servetTimeSpan); }
        }

        public static NetworkManager SharedInstance
        {
            get;
            private set;
        }

        public bool ExistsReservedPopup
        {
            get
            {
                return popupList.Count > 0;
            }
        }

        public bool IsDebugMode
        {
            get
            {
                return EnableDebugMode;
            }
        }

        protected virtual void Update()
        {
            // リクエストが残っていたと実行.
            if (requestList != null && requestList.Count > 0 && networkRequest == null)
            {
                // The request stays at index 0 while running; on RETRY, ConnectionClosingProcess
                // leaves it there and clears networkRequest, so the next Update sends it again.
                DisplayConnectingIcon = true;
                // 通信開始.
                StartRequestAPI(requestList[0]);
            }

            // 接続中インジケータ
            SystemManager.IsConnecting = DisplayConnectingIcon && !SuppressDisplayIcon;
        }

        /// <summary>
        /// The NetworkRequest component added here is destroyed in ConnectionClosingProcess; the
        /// callback given to Send or DummySend receives the request that timed out.
        /// </summary>
        void StartRequestAPI(ReqBase requestAPI)
        {
            // 通信コンポーネント起動.
            networkRequest = gameObject.AddComponent<NetworkRequest>();

            //NOTE:無しのままだとコールバックになるため明示する
            RecentResponseCache = new ResponseData(ResponseCache.IgnoreList);

            // ダミーレスポンスか
            if (SharedInstance.IsDebugMode && SharedInstance.UseDummyResponse)
            {
                StartCoroutine(networkRequest.DummySend(requestAPI, (api) =>
                {
                    // サーバータイムアウト.
                    // Retry session is closed.
                    OpenRegisteredPopup(0, (closingAction) =>
                    {
                        // With no popup registered for timing 0, OpenRegisteredPopup reports NONE,
                        // and the request is then dropped without OnFinish.
                        ConnectionClosingProcess(api, closingAction);
                    });
                }));
            }
            else
            {
                StartCoroutine(networkRequest.Send(requestAPI, (api) =>
                {
                    // サーバータイムアウト.
                    // Retry session is closed.
                    OpenRegisteredPopup(0, (closingAction) =>
                    {
                        ConnectionClosingProcess(api, closingAction);
                    });
                }));
            }
        }

        private void ConnectionClosingProcess(ReqBase api, NetworkDefine.ClosingAction closingAction)
        {
            // Clearing networkRequest and lowering the icon count undo what Update set up, and let
            // the next request start.
            Destroy(networkRequest);
            networkRequest = null;
            DisplayConnectingIcon = false;

            if (closingAction == NetworkDefine.ClosingAction.RETRY)
            {
                // リトライ確定なら再度接続を行う
            }
            else
            {
                // エラー確定ならリクエストをクリア .
                requestList.Remove(api);

                // Only HOME calls OnFinish, passing true; CANCEL, NONE and the other actions
                // remove the request silently.
                if (closingAction == NetworkDefine.ClosingAction.HOME)
                {
                    api.OnFinish(true);
                }
            }

            // NowLoading表示
            NowLoadingManager.IsContecting = false;
        }

        /// <summary>
        /// 通信コンポーネントAPI.
        /// </summary>
        /// <param name="api">API.</param>
        public static void ConnectBy(ReqBase api)
        {
            // 特殊通信フラグチェック
            if (!api.IsIgnoreSession() &&
                SharedInstance.currentSession == null &&
                !SharedInstance.ExistsRequstApiInList(ReqUserLogin.LoginApiName()))
            {
                // The login request goes to the front so it is sent before api;
                // ExistsRequstApiInList stops a second login from being queued while one is
                // waiting.
                SharedInstance.requestList.Insert(0, NetworkUtil.CreateLoginRequestAPI());
                // 通信中タップブロック開始
                TapBlockManager.IsEnabled = true;
            }

            // リクエスト積む.
            SharedInstance.requestList.Add(api);

            // NowLoading表示
            NowLoadingManager.IsContecting = true;
            // 通信中タップブロック開始
            TapBlockManager.IsEnabled = true;
        }

        public static void ConnectBy(ReqBase[] apis)
        {
            // At most one login request is inserted, because after the first insert
            // ExistsRequstApiInList finds it: three session-needing apis with no session give
            // login followed by the three in order.
            for (int i = 0; i < apis.Length; i++)
            {
                ReqBase api = apis[i];
                // 特殊通信フラグチェック
                if (!api.IsIgnoreSession() &&
                    SharedInstance.currentSession == null &&
                    !SharedInstance.ExistsRequstApiInList(ReqUserLogin.LoginApiName()))
                {
                    SharedInstance.requestList.Insert(0, NetworkUtil.CreateLoginRequestAPI());
                    // 通信中タップブロック開始
                    TapBlockManager.IsEnabled = true;
                }

                // 通信中タップブロック開始
                TapBlockManager.IsEnabled = true;
            }

            // リクエスト積む.
            SharedInstance.requestList.AddRange(apis);

            // NowLoading表示
            NowLoadingManager.IsContecting = true;
        }

        public static void Reset()
        {
            // networkRequest is cleared before CancelReservedAPI, so that call takes its Clear
            // branch and empties the whole queue, including the request that was running.
            Destroy(SharedInstance.networkRequest);
            SharedInstance.networkRequest = null;

            SharedInstance.CancelReservedAPI();

            // Collects generation 0 only.
            GC.Collect(0);

            SharedInstance.connectingIconDispCnt = 0;
        }

        /// <summary>
        /// Starts true, which keeps SystemManager.IsConnecting false in Update until it is set to
        /// false.
        /// </summary>
        public static bool SuppressDisplayIcon = true;

        public virtual void OnPreParseResponseData(Dictionary<string, char[]> data) { }

        /// <summary>
        /// サーバー側のセッションID取得
        /// </summary>
        public string GetSessionID()
        {
            if (currentSession == null)
                return string.Empty;

            return currentSession.session_id;
        }

        public void ClearSession()
        {
            // Needs an existing session; the id is emptied but the object stays, so ConnectBy
            // still sees a session and queues no login.
            currentSession.session_id = string.Empty;
        }

        public void ApplySessionFromServer(ResDSession s)
        {
            // The first session, or a null one, replaces currentSession; later ones only copy
            // session_id into the existing object, and passing null makes the next ConnectBy queue
            // a login.
            if (currentSession == null || s == null)
            {
                currentSession = s;
            }
            else
            {
                currentSession.session_id = s.session_id;
            }
        }

        public void UpdateTime(string time)
        {
            // Stores server time minus local time: a server 5 seconds ahead makes ServerTime Now +
            // 5 s; DateTime.Parse uses the current culture, so time must be in a format it
            // accepts.
            m_servetTimeSpan = DateTime.Parse(time) - System.DateTime.Now;
        }

        public static void EnqueuePopup(ResPopup.Info popup)
        {
            if (SharedInstance != null)
            {
                // While PopupWaitFlag is set, popups go to the waiting list, which GetOpenPopup
                // does not read; with no SharedInstance the popup is dropped.
                if (PopupWaitFlag)
                {
                    SharedInstance.waitingPopupList.Add(popup);
                }
                else
                {
                    SharedInstance.popupList.Add(popup);
                }
            }
        }

        public static void EnqueuePopup(string message, NetworkDefine.ClosingAction btnTapClosingAct)
        {
        }

        public static void EnqueuePopup(string message, NetworkDefine.ClosingAction[] btnTapClosingAct)
        {
        }

        public static void OpenRegisteredPopup(int timing, System.Action<NetworkDefine.ClosingAction> onCloseDelegate)
        {
            // GetOpenPopup removes the popup it returns, so each registered popup is opened once.
            ResPopup.Info openPopup = SharedInstance.GetOpenPopup(timing);

            if (openPopup == null)
            {
                if (onCloseDelegate != null)
                    onCloseDelegate(NetworkDefine.ClosingAction.NONE);
            }
            else
            {
                SharedInstance.OpenPopup(openPopup, (button) =>
                {
                    // CANCEL, RETRY and HOME discard the other popups of this timing and report
                    // the action; OPENURL, PURCHASE and TITLE discard them without calling
                    // onCloseDelegate; NONE, DISP and PROGRESS move on to the next popup of the
                    // same timing, ending with NONE when none remain.
                    switch ((NetworkDefine.ClosingAction)button.ACTION)
                    {
                        case NetworkDefine.ClosingAction.CANCEL:
                        case NetworkDefine.ClosingAction.RETRY:
                        case NetworkDefine.ClosingAction.HOME:
                            SharedInstance.RemoveAllPopup(timing);
                            if (onCloseDelegate != null) onCloseDelegate((NetworkDefine.ClosingAction)button.ACTION);
                            break;

                        case NetworkDefine.ClosingAction.OPENURL:
                            SharedInstance.RemoveAllPopup(timing);
                            Application.OpenURL(button.URL);
                            break;

                        case NetworkDefine.ClosingAction.PURCHASE:
                            SharedInstance.RemoveAllPopup(timing);
                            break;
                        case NetworkDefine.ClosingAction.TITLE:
                            SharedInstance.RemoveAllPopup(timing);
                            break;

                        case NetworkDefine.ClosingAction.NONE:
                        case NetworkDefine.ClosingAction.DISP:
                        case NetworkDefine.ClosingAction.PROGRESS:
                            OpenRegisteredPopup(timing, onCloseDelegate);
                            break;

                    }
                });
            }
        }

        protected void CancelReservedAPI()
        {
            // A running request sits at index 0, so the loop removes from the end down to index 1
            // and keeps it: with four entries, indices 3, 2 and 1 are removed.
            if (networkRequest != null)
            {
                // 起動中のRequestは中止させない
                for (int i = requestList.Count - 1; 0 < i; i--)
                {
                    requestList.RemoveAt(i);
                }
            }
            else
            {
                requestList.Clear();
            }
        }

        ResPopup.Info GetOpenPopup(int openTiming)
        {
            // Returns and removes the first popup whose TIMING matches, leaving popups of other
            // timings in place.
            for (int i = 0; i < popupList.Count; i++)
            {
                if (popupList[i].TIMING == openTiming)
                {
                    ResPopup.Info openPopup = popupList[i];
                    popupList.Remove(openPopup);
                    return openPopup;
                }
            }

            return null;
        }

        ResPopup.Info GetOpenWaitingPopup(int openTiming)
        {
            for (int i = 0; i < waitingPopupList.Count; i++)
            {
                if (waitingPopupList[i].TIMING == openTiming)
                {
                    ResPopup.Info waitingPopup = waitingPopupList[i];
                    waitingPopupList.Remove(waitingPopup);
                    return waitingPopup;
                }
            }

            return null;
        }

        public void OpenWaitingPopup(int openTiming, System.Action<ResPopup.Button> onCloseDelegate)
        {
            if (onCloseDelegate == null)
            {
                onCloseDelegate = (button) =>
                {
                };
            }

            ResPopup.Info waitingPopup = GetOpenWaitingPopup(openTiming);

            if (waitingPopup != null)
            {
            }

        }

        void OpenPopup(ResPopup.Info setting, System.Action<ResPopup.Button> onCloseDelegate)
        {
            if (onCloseDelegate == null)
            {
                onCloseDelegate = (button) =>
                {
                };
            }
        }

        void RemoveAllPopup(int timing)
        {
            // Each GetOpenPopup call removes one matching popup, so the loop stops once none of
            // this timing remain.
            while (GetOpenPopup(timing) != null)
            {
                //nop
            }
        }

        bool ExistsRequstApiInList(string apiName)
        {
            foreach (ReqBase api in requestList)
            {
                // Matched by ApiName, which is how ConnectBy detects a queued login request.
                if (api.ApiName() == apiName)
                {
                    return true;
                }
            }

            return false;
        }

        // Use this for initialization
        void Start()
        {
            // Sets the offset to roughly zero, so ServerTime follows the local clock until
            // UpdateTime gets a server time; ToString drops fractions of a second, so the offset
            // starts up to one second below zero.
            UpdateTime(DateTime.Now.ToString());
        }
    }
}
