/*
 * Sends Adjust attribution events: one persistent instance starts the Adjust SDK in Start with
 * ClientDefine's app token and environment, and other code calls SendEventClearTutorial or
 * SendEventPurchase through SharedInstance. Each event carries the user id from
 * HERONetwork.UserData as a callback parameter. The purchase event also carries revenue, currency
 * and, when there is one, the store transaction id. Both send methods rely on Start having already
 * called Adjust.start.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using com.adjust.sdk;

/// <summary>
/// Adjustサービスの管理
/// </summary>
public class AdjustManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later copies destroy themselves, so callers always
    /// reach the surviving object through this field.
    /// </summary>
    public static AdjustManager SharedInstance;

    // Admin UI 画面上の「Event Token」 を参照
    private const string EVENT_ID_END_TUTORIAL = "ADJUST_EVENT_TOKEN_TUTORIAL";      // チュートリアル完了イベント
    private const string EVENT_ID_PURCHASE = "ADJUST_EVENT_TOKEN_PURCHASE";          // 課金購入完了イベント

    // Admin UI 画面上の「Partner Parameters」 を参照
    private const string EVENT_PARAM_KEY_USER_ID = "app_user_id";

    void Awake()
    {
        if (SharedInstance != null)
        {
            // 既にインスタンスが存在する場合、削除。
            Destroy(gameObject);
            return;
        }

        // このインスタンスを唯一のSingletonにする。
        SharedInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    // アプリ起動時に Awake() の後一度だけ呼び出される
    void Start()
    {
        Debug.Log($"AdjustManager start AppToken:{ClientDefine.AdjustAppToken}, Env:{ClientDefine.AdjustEnvironment.ToString()}");

        // アプリ起動時に「Adjustでは独自のサーバーにユーザをトラッキング（計測）させる」設定をする
        // その際、Production 環境(本番)なのか Sandbox 環境（検証）なのかを指定する
        AdjustConfig adjustConfig = new AdjustConfig(ClientDefine.AdjustAppToken, ClientDefine.AdjustEnvironment, true);
        adjustConfig.setLogLevel(AdjustLogLevel.Suppress); //【重要】本番の場合は、ログは一切出力しないように設定
        if (adjustConfig.logLevel != AdjustLogLevel.Suppress || adjustConfig.logLevel == null)
        {
            adjustConfig.setLogDelegate(msg => Debug.Log(msg));
        }

        // Adjustの初期化(起動時に一度だけ実行)
        Adjust.start(adjustConfig);

        // 環境設定
        Adjust adjustInstance = GetComponentInChildren<Adjust>();
        // The Adjust component is looked up on this object or its children; without one,
        // GetComponentInChildren returns null and these assignments throw.
        adjustInstance.appToken = adjustConfig.appToken;
        // AdjustConfig.logLevel is nullable; when it is null, the component gets the enum's
        // default value instead.
        adjustInstance.logLevel = adjustConfig.logLevel ?? default(AdjustLogLevel);
        adjustInstance.environment = adjustConfig.environment;
    }

    /// <summary>
    /// チュートリアル完了時にイベントを送信する
    /// </summary>
    public void SendEventClearTutorial()
    {
        Debug.Log("AdjustManager track event : Clear tutorial");
        AdjustEvent adjustEvent = new AdjustEvent(EVENT_ID_END_TUTORIAL);  //引数に上で取得したイベントトークンを入れる）
        adjustEvent.addCallbackParameter(EVENT_PARAM_KEY_USER_ID, HERO.Net.HERONetwork.UserData.UserId);   // 計測データ（カスタムパラメーター）userIdをストアする
        Adjust.trackEvent(adjustEvent);
    }

    /// <summary>
    /// PurciaseManager.ProcessPurchaseにて呼ばれる
    /// 課金完了時にイベントを送信する
    /// </summary>
    /// <param name="product">商品情報</param>
    public void SendEventPurchase(Product product)
    {
        // A null product sends no event at all.
        if(product == null)
        {
            return;
        }

        Debug.Log("AdjustManager track event : Purchase");

        // 課金アイテムのイベントを生成
        AdjustEvent newPurchaseEvent = new AdjustEvent(EVENT_ID_PURCHASE);

        // 計測データ（カスタムパラメーター）userIdをストアする
        newPurchaseEvent.addCallbackParameter(EVENT_PARAM_KEY_USER_ID, HERO.Net.HERONetwork.UserData.UserId);
        // localizedPrice is a decimal and is converted because setRevenue takes a double; it is
        // paired with the store's ISO currency code, for example 120 with "JPY".
        double price = decimal.ToDouble(product.metadata.localizedPrice);
        string currency = product.metadata.isoCurrencyCode;
        newPurchaseEvent.setRevenue(price, currency);
        // A null or empty transaction id is left unset rather than sent blank.
        if (!string.IsNullOrEmpty(product.transactionID))
        {
            newPurchaseEvent.setTransactionId(product.transactionID);
        }

        // Adjustにイベント送信
        Adjust.trackEvent(newPurchaseEvent);
    }
}
