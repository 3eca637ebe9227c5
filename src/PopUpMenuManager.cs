/*
 * Wires every button of the main menu popup when it starts. The buttons fall into three kinds.
 * Some load scenes: Relation, Friend and Reboot also destroy the menu, while Item List and Option
 * leave it open. Some activate or deactivate child popups inside this hierarchy. The rest open
 * pages in the web view. Close Scene destroys the menu itself.
 */
using DG.Tweening;
using HERO;
using HERO.Net;

using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

using UnityEngine.Purchasing;

using UnityEngine.SceneManagement;


public class PopUpMenuManager : UIBase
{
    public static PopUpMenuManager sInstance { get; private set; }
    // Use this for initialization
    void Start() {

        // フレンドが選択できない時は処理をパス
        SceneLoader friend = SceneLoader.GetLoader<SceneLoader_Friend>();
        // When a friend scene loader already exists, the friend button is made non-interactable so
        // that scene is not loaded a second time.
        if (friend != null)
        {
            GetComponentFromName<Button>("@FriendButton", true).interactable = false;
        }

        // 相性ボタン
        var relationbtn = GetComponentFromName<Button>("@RelationButton", true);
        relationbtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            SceneLoader_Relation.Load();
            // The menu is removed together with the move to the relation scene; the friend and
            // reboot buttons do the same.
            Destroy(gameObject);
        });

        // フレンドボタン
        var friendBtn = GetComponentFromName<Button>("@FriendButton", true);
        friendBtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            SceneLoader_Friend.Load();
            Destroy(gameObject);
        });

        // 所持アイテムボタン
        var itemListBtn = GetComponentFromName<Button>("@ItemListButton", true);
        itemListBtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            // The menu is not destroyed here; the item list's close button unloads only its own
            // scene loader.
            SceneLoader_ItemList.Load();
        });
        // オプション
        var otherBtn = GetComponentFromName<Button>("@OptionButton", true);
        otherBtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            SceneLoader_Option.Load();
        });
        // ユーザー情報
        var userinfobtn = GetComponentFromName<Button>("@UserInfoButton", true);
        userinfobtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            // Init is called before the popup is activated, and the transfer popup follows the
            // same order.
            GetComponentFromName<UserInfoPopupManager>("@UserInfoPopup", true).Init();
            GetComponentFromName<RectTransform>("@UserInfoPopup", true).gameObject.SetActive(true);
        });

        // 購入情報
        var PurchaseInfobtn = GetComponentFromName<Button>("@PurchaseInfoButton", true);
        PurchaseInfobtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            // Shows the paid, free and total amounts with thousands grouping and the 個 suffix, so
            // 1500 shows as 1,500個. The @OT_PurchaseInfoButton handler repeats this code, so any
            // change here needs the same change there.
            GetComponentFromName<Text>("@CompensationNum", true).text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyPaid);
            GetComponentFromName<Text>("@FreeNum", true).text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyFree);
            GetComponentFromName<Text>("@AmountNum", true).text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoney);
            GetComponentFromName<RectTransform>("@PurchaseInfoPopup", true).gameObject.SetActive(true);
        });

        // その他
        var otherInfoBtn = GetComponentFromName<Button>("@OtherButton", true);
        otherInfoBtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            // Opens the other-terms popup, which @CloseTermsButton at the end of Start closes
            // again.
            GetComponentFromName<RectTransform>("@OtherTermsPopup", true).gameObject.SetActive(true);
        });
        // ヘルプ
        var helpBtn = GetComponentFromName<Button>("@HelpButton", true);
        helpBtn.onClick.AddListener(() => {
            SEManager.Play("se101");
            // Only activated here, with no Init call, unlike the user info and transfer popups.
            GetComponentFromName<RectTransform>("@HelpListPopup", true).gameObject.SetActive(true);
        });

        // お問合せ
        var inquiryBtn = GetComponentFromName<Button>("@InquiryButton", true);
        inquiryBtn.onClick.AddListener(() => {
            SEManager.Play("se101");
            WebViewManager.Open(WebViewURLType.Contact);
        });


        // プレイ画面に戻る
        var gotitleBtn = GetComponentFromName<Button>("@GoTitleButton", true);
        gotitleBtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            SceneLoader_Reboot.Load();

            Destroy(gameObject);

        });
        // メニューを閉じる
        var sceneclosebtn = GetComponentFromName<Button>("@CloseSceneButton", true);
        sceneclosebtn.onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            // Closing destroys the menu rather than hiding it, unlike the child popups below,
            // which are only deactivated.
            Destroy(gameObject);
        });

        // 著作権情報を閉じる
        var copyrightclosebtn = GetComponentFromName<Button>("@CopyRightCloseButton", true);
        copyrightclosebtn.onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            // Deactivating keeps the popup in the hierarchy so its open button can show it again.
            GetComponentFromName<RectTransform>("@CopyRightPopup", true).gameObject.SetActive(false);
        });
        // 課金限度額を閉じる
        var purchaseLimitclosebtn = GetComponentFromName<Button>("@PurchaseLimitCloseButton", true);
        purchaseLimitclosebtn.onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            GetComponentFromName<RectTransform>("@PurchaseLimitPopup", true).gameObject.SetActive(false);
        });

        // 購入情報を閉じる
        var piclosebtn = GetComponentFromName<Button>("@PICloseButton", true);
        piclosebtn.onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            GetComponentFromName<RectTransform>("@PurchaseInfoPopup", true).gameObject.SetActive(false);
        });

        // 利用規約画面へ
        var tosbtn = GetComponentFromName<Button>("@TOSButton", true);
        tosbtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");

            WebViewManager.Open(WebViewURLType.TermsOfService);
        });
        // 引継ぎを開く
        var transferButton = GetComponentFromName<Button>("@TransferButton", true);
        transferButton.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            GetComponentFromName<TransferPopupManager>("@TransferPopup", true).Init();
            // Same order as the user info popup: Init first, then activation.
            GetComponentFromName<RectTransform>("@TransferPopup",true).gameObject.SetActive(true);
        });

        // プライバシーポリシーを開く
        var policyBtn = GetComponentFromName<Button>("@PolicyButton", true);
        policyBtn.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            WebViewManager.Open(WebViewURLType.PrivacyPolicy);
        });

        // 著作権表示を開く
        var copyrightBtn = GetComponentFromName<ButtonEx>("@CopyRightButton", true);
        copyrightBtn.AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            WebViewManager.Open(WebViewURLType.Copyright);
        }, 0);

        // 資金決裁法
        var settBtn = GetComponentFromName<ButtonEx>("@SettlementLawButton", true);
        settBtn.AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            WebViewManager.Open(WebViewURLType.PaymentServicesAct);
        }, 0);

        // 特商法
        var tranBtn = GetComponentFromName<ButtonEx>("@TransactionLawButton", true);
        tranBtn.AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            WebViewManager.Open(WebViewURLType.ActOnSpecifiedCommercialTransactions);
        }, 0);

        // 課金限度額を開く
        var purchaseLimit = GetComponentFromName<Button>("@PurchaseLimitButton", true);
        // Opens the purchase limit popup, which @PurchaseLimitCloseButton above closes.
        purchaseLimit.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            GetComponentFromName<RectTransform>("@PurchaseLimitPopup", true).gameObject.SetActive(true);
        });

        // オプションの購入情報を開く
        var otherPurchaseInfolimit = GetComponentFromName<Button>("@OT_PurchaseInfoButton", true);
        // Fills the same figures into the same @PurchaseInfoPopup as the purchase info button.
        otherPurchaseInfolimit.onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            GetComponentFromName<Text>("@CompensationNum", true).text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyPaid);
            GetComponentFromName<Text>("@FreeNum", true).text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoneyFree);
            GetComponentFromName<Text>("@AmountNum", true).text = string.Format("{0:#,0}個", HERONetwork.UserData.PayMoney);
            GetComponentFromName<RectTransform>("@PurchaseInfoPopup", true).gameObject.SetActive(true);
        });
        // その他を閉じる
        var closeTooptionInfolimit = GetComponentFromName<Button>("@CloseTermsButton", true);
        closeTooptionInfolimit.onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            GetComponentFromName<RectTransform>("@OtherTermsPopup", true).gameObject.SetActive(false);
        });
    }

}
