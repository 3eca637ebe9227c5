/*
 * Wraps Unity IAP for consumable products. Init registers every shop master-data entry that has a
 * product id, and Unity then calls OnInitialized, which caches the price and description of each
 * product. Purchase stores one completion callback and starts the store purchase. ProcessPurchase
 * turns the receipt into a server request and keeps the store transaction pending until the server
 * answers. InquryList records each transaction's state, so a repeated ProcessPurchase for the same
 * transaction returns the stored result or confirms it. Static entry points go through
 * SharedInstance, which is set in Awake and must exist before Init or Purchase.
 */
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net.Master;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using System;
using HERO.Net;
using LitJson;

#region StoreManager

//
// ストアアップ用クラス
//
public class StoreManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// The first instance to run Awake sets this. The static methods dereference it without a null
    /// check.
    /// </summary>
    public static StoreManager SharedInstance;

    IStoreController controller;
    IExtensionProvider extensions;

    /// <summary>
    /// There is only one callback slot: each Purchase call replaces it. ProcessPurchase's success
    /// path and OnPurchaseFailed invoke it.
    /// </summary>
    private static System.Action<ePurchaseState> PurchaseEndEvent;
    /// <summary>
    /// Filled in OnInitialized with one entry per product id. It shares its keys with
    /// ProductDescription because both are added together.
    /// </summary>
    private static Dictionary<string, int> PriceData = new Dictionary<string, int>();
    private static Dictionary<string, string> ProductDescription = new Dictionary<string, string>();
    
    private static int AndroidRequestID = 0;

    /// <summary>
    /// Purchase reports UnInit immediately when it runs before the store controller exists.
    /// </summary>
    public enum ePurchaseState
    {
        UnInit
        , PurchaseFailed
        , PurchaseFailedReceiptCheck
        , Succes
    }

    /// <summary>
    /// The shape LitJson maps from the iOS receipt JSON in GetIosReq.
    /// </summary>
    private class IosReceipt{
        public string Store { get; set; }
        public string TransactionID { get; set; }
        public string Payload { get; set; }
    }

    private class AndroidReceipt
    {
        public string TransactionID { get; set; }
        public string json { get; set; }
        public string signature { get; set; }
    }

    public class AndroidJson
    {
        public string orderId { get; set; }
        public string packageName { get; set; }
        public string productId { get; set; }
        public long purchaseTime { get; set; }
        public int purchaseState { get; set; }
        public string purchaseToken { get; set; }
    }
    
    /// <summary>
    /// Stops Init from running twice. OnInitializeFailed resets it, so Init can be tried again.
    /// </summary>
    private bool bInit = false;

    /// <summary>
    /// Maps a transaction id to Pending while its server request is outstanding, and to Complete
    /// once the server has answered. ProcessPurchase creates it on first use.
    /// </summary>
    Dictionary<string, PurchaseProcessingResult> InquryList;

    void Awake()
    {
        if (SharedInstance != null)
        {
            // Only this component is destroyed, not its GameObject, so the first instance stays
            // the singleton.
            Destroy(this);
            return;
        }

        SharedInstance = this;
        PurchaseEndEvent = null;
    }
    
    //
    // 初期化
    //
    public static void Init()
    {
        // Needs Awake to have set SharedInstance; otherwise this line throws.
        if (SharedInstance.bInit)
            return;

        SharedInstance.bInit = true;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        Debug.Log("[StoreManager] Init");

        List<string> itemCodeLit = new List<string>();
        foreach (HERO.Net.Master.MstShop.Shop shop in MasterDataManager.Master.m_shop.data.shop)
        {
            if (shop.product_id == null)
                continue;
            // Shop entries with a null or empty product_id are skipped, so only entries with a
            // store id are registered.
            if ( shop.product_id.Length < 1)
                continue;

            itemCodeLit.Add(shop.product_id);
        }
        foreach (string item in itemCodeLit)
        {
            builder.AddProduct(item, ProductType.Consumable);
            Debug.Log("[StoreManager] AddProduct : " + item);
        }
        
        // googlepayのpubkeyを指定
        builder.Configure<IGooglePlayConfiguration>()
                .SetPublicKey(ClientDefine.GooglePlayPublicKey);
        

        // Asynchronous: the result arrives through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(SharedInstance, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("[StoreManager] OnInitialized");

        SharedInstance.controller = controller;
        SharedInstance.extensions = extensions;

        int i = 0;
        while (i < controller.products.all.Length)
        {
            // Ids that are already cached are skipped, so a second initialization does not throw
            // on the Add calls below.
            if (PriceData.ContainsKey(controller.products.all[i].definition.id) == true)
            {
                i++;
                continue;
            }
            // The cast to int truncates the decimal price. For example, 1.99 becomes 1.
            PriceData.Add(controller.products.all[i].definition.id, (int)(controller.products.all[i].metadata.localizedPrice));
            ProductDescription.Add(controller.products.all[i].definition.id, controller.products.all[i].metadata.localizedDescription);
            i++;
        }
    }

    static IEnumerator DebugLogPopup(string str)
    {
        yield break;
    }
    
    //
    // 購入開始
    //
    public static void Purchase(string productid, System.Action<ePurchaseState> endevent)
    {
        Debug.Log("[StoreManager] Purchase : " + productid);

        // The controller stays null until OnInitialized runs, so the callback gets UnInit and the
        // stored PurchaseEndEvent is left unchanged.
        if (SharedInstance.controller == null)
        {
            endevent.Invoke(ePurchaseState.UnInit);
            return;
        }

        PurchaseEndEvent = endevent;
        
        // productid is expected to be one registered in Init.
        Product product = SharedInstance.controller.products.WithID(productid);

        string str = "[StoreManager] product PRAM\r\n";
        str += "product.availableToPurchase : " + product.availableToPurchase + "\r\n";
        str += "product.metadata.localizedTitle : " + product.metadata.localizedTitle + "\r\n";
        str += "product.metadata.localizedPriceString : " + product.metadata.localizedPriceString + "\r\n";
        str += "product.metadata.localizedPrice : " + product.metadata.localizedPrice + "\r\n";
        str += "product.receipt : " + product.receipt + "\r\n";
        str += "product.transactionID : " + product.transactionID + "\r\n";
        str += "product.definition.enabled : " + product.definition.enabled + "\r\n";
        str += "product.definition.id : " + product.definition.id + "\r\n";
        str += "product.definition.storeSpecificId : " + product.definition.storeSpecificId + "\r\n";
        str += "product.definition.type : " + product.definition.type + "\r\n";
        Debug.Log("" + str);
        
        SharedInstance.StartCoroutine(DebugLogPopup(str));

        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        SharedInstance.controller.InitiatePurchase(product);
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        bInit = false;
        Debug.Log("[StoreManager] OnInitializeFailed : " + error);
    }

    //
    // 購入成功
    //
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        
        Debug.Log("[StoreManager] ProcessPurchase : " + e.purchasedProduct.receipt);
        
        string androidReceipt = e.purchasedProduct.receipt;

        // The receipt is parsed by GetAndroidReq, and its TransactionID keys the InquryList entry.
        ReqPurchaseAndroid req = GetAndroidReq(androidReceipt);


        if (InquryList == null)
            InquryList = new Dictionary<string, PurchaseProcessingResult>();

        // Trace: the first call for a transaction adds Pending, sends the request and returns
        // Pending. A repeat call before the reply returns Pending again. A repeat call after the
        // reply sees Complete, removes the entry, confirms and returns Complete.
        if (InquryList.ContainsKey(req.TransactionID) == true)
        {
            if (InquryList[req.TransactionID] == PurchaseProcessingResult.Complete)
            {
                InquryList.Remove(req.TransactionID);
                SharedInstance.controller.ConfirmPendingPurchase(e.purchasedProduct);
                return PurchaseProcessingResult.Complete;
            }

            return InquryList[req.TransactionID];
        }
        else
            InquryList.Add(req.TransactionID, PurchaseProcessingResult.Pending);

        // On error, the entry becomes Complete without confirming the purchase or invoking
        // PurchaseEndEvent. The next ProcessPurchase for that transaction then confirms it through
        // the branch above.
        req.OnFinishEvent += (iserror) =>
        {
            if (iserror)
                InquryList[req.TransactionID] = PurchaseProcessingResult.Complete;
            else
            {
                Debug.Log("[StoreManager] Succes ");
                
                if (PurchaseEndEvent != null)
                {
                    PurchaseEndEvent.Invoke(ePurchaseState.Succes);
                }

                AdjustManager.SharedInstance.SendEventPurchase(e.purchasedProduct);

                GrowthPushManager.SharedInstance.TrackEvent(GrowthPushManager.Event.Purchase,e.purchasedProduct.definition.storeSpecificId);

                //購入内容計上完了時点で消費
                //購入内容計上エラー、または、タイムアウト時には消費せず次回ログイン時に再送する
                InquryList[req.TransactionID] = PurchaseProcessingResult.Complete;
                // The store transaction is finished only after the server has answered without
                // error.
                SharedInstance.controller.ConfirmPendingPurchase(e.purchasedProduct);
            }
        };

        Debug.Log("[StoreManager] ProcessPurchase reqeust do");
        NetworkManager.ConnectBy(req);

        // Pending makes Unity IAP keep the transaction open until ConfirmPendingPurchase is
        // called.
        return PurchaseProcessingResult.Pending;
    }

    public void ReceiptCheck(Product product)
    {
        // 購入が成功した場合
        // 未消費のアイテムがあった場合
        // 上記２つの処理では、レシートの検証を行う
        // 検証が失敗したら、DBに登録しない
        ReqPurchaseAndroid req = GetAndroidReq(product.receipt);
        // The product is confirmed whatever the outcome. A failed check only adds a popup before
        // the confirmation.
        req.OnFinishEvent += (iserror) =>
        {
            ResWarning res = WarningData.GetWarning();
            // Any warning counts as a failure unless its code is wrn_shp_008. Any error fails as
            // well.
            bool check = (res != null);

            //レシートの使い回しの場合はOKにする
            if(res != null)
            {
                if(res.code == "wrn_shp_008")
                {
                    check = false;
                }
            }

            if (WarningData.GetError() != null ||check)
            {
                Debug.Log("[StoreManager] RestoreFailed ");
                PopupOK popup = PopupManager.Create<PopupOK>(PopupManager.PopupType.PopupOK, null);
                popup.Init("購入処理が途中の商品:" + product.metadata.localizedTitle + "の検証に失敗しました", null);
                
                SharedInstance.controller.ConfirmPendingPurchase(product);
            }
            else
            {
                Debug.Log("[StoreManager] RestoreSucces ");
                SharedInstance.controller.ConfirmPendingPurchase(product);
            }
        };
        NetworkManager.ConnectBy(req);
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {

        if (PurchaseEndEvent != null)
        {
            PurchaseEndEvent.Invoke(ePurchaseState.PurchaseFailed);
        }

        Debug.Log("[StoreManager] OnPurchaseFailed : " + p);
    }

    //
    // 価格取得
    //
    public static int GetPrice(string productid)
    {
        // Returns 0 for unknown ids, and for every id before OnInitialized has run.
        if (PriceData.ContainsKey(productid) == false)
            return 0;

        return PriceData[productid];
    }

    public static string GetDescription(string productid)
    {
        // Returns an empty string when descriptions are not loaded yet or the id is unknown.
        if (ProductDescription.Count <= 0 || ProductDescription.ContainsKey(productid) == false)
            return string.Empty;

        return ProductDescription[productid];
    }
    //
    // レシート情報をもとに、Andoroir向けの課金リクエストを作成する
    //
    public static ReqPurchaseAndroid GetAndroidReq(string receiptstr)
    {
        Debug.Log(receiptstr);

        ReqPurchaseAndroid req = new ReqPurchaseAndroid();

        var escapeString = receiptstr;

        string json = string.Empty;
        string signature = string.Empty;

        // The receipt must be a JSON object with a Payload string and a TransactionID. Payload is
        // itself JSON holding json and signature. If a key is missing, the Dictionary indexers
        // below throw.
        var dic = MiniJSON.Json.Deserialize(escapeString) as Dictionary<string, object>;
        foreach (var key in dic.Keys)
        {

            Debug.Log ("***Key:" + key);

        }

        Debug.Log ("*******Payload:" + (string)dic ["Payload"]);

        var dicjson = MiniJSON.Json.Deserialize((string)dic["Payload"]) as Dictionary<string, object>;
        foreach (var key in dicjson.Keys)
        {

            Debug.Log ("***Key:" + key);

        }

        Debug.Log("******signature:" + dicjson["signature"]);

        json = dicjson["json"].ToString();
        signature = dicjson["signature"].ToString();
        
        // The inner json is encrypted with AESEncryptUtil, while the signature is sent unchanged.
        req.receipt = AESEncryptUtil.EncryptRJ256(json);
        req.signature = signature;

            var tran = dic["TransactionID"].ToString();
        req.TransactionID = tran;
        AndroidRequestID++;
        return req;
    }

    //
    // レシート情報をもとに、iOS向けの課金リクエストを作成する
    //
    public static ReqPurchaseIOS GetIosReq(string receiptstr)
    {
        ReqPurchaseIOS req = new ReqPurchaseIOS();
        // The receipt JSON maps to Store, TransactionID and Payload. Only Payload is encrypted for
        // the request.
        IosReceipt receipt = LitJson.JsonMapper.ToObject<IosReceipt>(receiptstr);
        req.TransactionID = receipt.TransactionID;
        req.receipt = AESEncryptUtil.EncryptRJ256(receipt.Payload);

        return req;
    }
}

#endregion
