/*
 * Drives a settings popup with three tabbed pages (reception, transmission and Xcrisis) whose
 * toggles and +/- buttons read from and write straight into LocalSaveDataManager.ConfigData.
 * InitQuestReady or InitXcrisisReady picks the visible tab and stores a close callback, then calls
 * Init. Init sets each control from the saved values and rebinds its listeners, and it clamps
 * rank-limit offsets against the user's rank and the master maximum rank. Button and toggle
 * handlers update ConfigData and redraw the matching label or button. The shared mute flag
 * silences sound effects while code, rather than the player, flips toggles. The reset path writes
 * default values and runs Init again.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// Keeps no copy of the settings: every handler reads and writes LocalSaveDataManager.ConfigData
/// directly, so a value changed here is seen at once by anything else that reads ConfigData.
/// </summary>
public class AssembleOptionPopup : UIBase
{
	/// <summary>
	/// Set by the two Init*Ready entry points and invoked by the close button before the popup
	/// deactivates itself; it stays null when the caller passes no callback.
	/// </summary>
	private System.Action CloseEvent = null;

    /// <summary>
    /// While true, the toggle handlers skip their se101 sound. Init, AttributeAllOn and
    /// AttributeAllOn_Xcrisis raise it around code that sets isOn, because setting isOn re-enters
    /// those handlers.
    /// </summary>
    private bool mute { get; set; }

    /// <summary>
    /// Applies the saved on/off state to the four sections before any Init call, so the
    /// OnText/OffText labels and Colliders are right the first time the popup is shown.
    /// </summary>
    void Awake()
    {
        GetComponentFromName<Toggle>("@Xcrisis").gameObject.SetActive(true);
        ChangeSetActive("@ReceptionPage", LocalSaveDataManager.ConfigData.IsReceiveAssemble);
        ChangeSetActive("BattleQuest", LocalSaveDataManager.ConfigData.IsSendAssemble);
        ChangeSetActive("DispatchQuest", LocalSaveDataManager.ConfigData.IsSendDispatch);
        ChangeSetActive("Xcrisis", LocalSaveDataManager.ConfigData.IsSendAssemble_Multi);
    }

	//-------------------------------------
	// 招集中📱ボタン：クエスト用表示
	//-------------------------------------
	public void InitQuestReady( System.Action callback = null)
	{
		// Tabs are set before Init. While Init has not yet run, any tab listeners left from an
		// earlier Init call (the close button clears them) may fire here.
		this.CloseEvent = callback;
		//受信管理タブ
		GetComponentFromName<Toggle>("@Reception").isOn = false;
		//発進管理タブ
		GetComponentFromName<Toggle>("@Transmission").isOn = true;
		// エクシード募集用
		GetComponentFromName<Toggle>("@Xcrisis").isOn = false;

		// Init rebinds every listener and reloads every value from ConfigData, so it has to run
		// after the tab toggles are set and before the pages are forced below.
		Init();
		// The three pages are set directly instead of through the tab listeners, so the right page
		// shows even if no listener was bound when the toggles changed.
		GetComponentFromName<RectTransform>("@ReceptionPage").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@TransmissionPage").gameObject.SetActive(true);
		GetComponentFromName<RectTransform>("@XcrisisPage").gameObject.SetActive(false);
	}

	/// <summary>
	/// Same order as InitQuestReady, but it opens on the Xcrisis tab and page instead of the
	/// transmission one.
	/// </summary>
	public void InitXcrisisReady( System.Action callback = null)
	{
		this.CloseEvent = callback;
		//受信管理タブ
		GetComponentFromName<Toggle>("@Reception").isOn = false;
		//発進管理タブ
		GetComponentFromName<Toggle>("@Transmission").isOn = false;
		// エクシード募集用
		GetComponentFromName<Toggle>("@Xcrisis").isOn = true;

		Init();
		GetComponentFromName<RectTransform>("@ReceptionPage").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@TransmissionPage").gameObject.SetActive(false);
		GetComponentFromName<RectTransform>("@XcrisisPage").gameObject.SetActive(true);
	}

	public float setTransmissionPageVerticalNormalizedPosition{
		set {
			var transmissionPage = GetComponentFromName<ScrollRect>("@TransmissionPage");
			transmissionPage.verticalNormalizedPosition = value;
		}
	}

    /// <summary>
    /// Rebuilds the whole popup from ConfigData. Each control follows the same order: assign isOn
    /// from the saved value, drop old runtime listeners, then add the new one. Because isOn is
    /// assigned first, a change in value reaches the previous call's listeners, and those still
    /// read this instance's mute field. Init itself only hides the rank-limit buttons and never
    /// shows them again.
    /// </summary>
    public void Init(bool mute_flg = false)
    {
        // Init(true) comes from AssembleOptionReset, so the handlers fired by the isOn assignments
        // below stay silent. The flag is cleared again at the end of Init.
        mute = mute_flg;

        // The three tab toggles only switch their own page on or off and play se105 when one turns
        // on. They do not write any setting.
        var TabIcons = GetComponentFromName<UIBase>("TabIcons");
        //---------
        // メニュー
        //---------
        // 受信管理
        TabIcons.GetComponentFromName<Toggle>("@Reception").onValueChanged.RemoveAllListeners();
        // Tab listeners are found through TabIcons. The close button later removes them through a
        // lookup on the popup itself.
        TabIcons.GetComponentFromName<Toggle>("@Reception").onValueChanged.AddListener((value) =>
        {
            if (value) { SEManager.Play("se105"); }
            GetComponentFromName<RectTransform>("@ReceptionPage").gameObject.SetActive(value);
        });
        // 発進管理
        TabIcons.GetComponentFromName<Toggle>("@Transmission").onValueChanged.RemoveAllListeners();
        TabIcons.GetComponentFromName<Toggle>("@Transmission").onValueChanged.AddListener((value) =>
        {
            if (value) { SEManager.Play("se105"); }
            GetComponentFromName<RectTransform>("@TransmissionPage").gameObject.SetActive(value);
        });
        // エクシード募集設定
        TabIcons.GetComponentFromName<Toggle>("@Xcrisis").onValueChanged.RemoveAllListeners();
        TabIcons.GetComponentFromName<Toggle>("@Xcrisis").onValueChanged.AddListener((value) =>
        {
            if (value) { SEManager.Play("se105"); }
            GetComponentFromName<RectTransform>("@XcrisisPage").gameObject.SetActive(value);
        });

        //---------
        // 受信管理
        //---------
        var ReceptionOnOff = GetComponentFromName<UIBase>("ReceptionOnOff");
        // The On/Off buttons of the reception setting are bound as a pair to one bool. Each
        // handler acts only when its button turns on, so the paired button turning off writes
        // nothing.
        ReceptionOnOff.GetComponentFromName<Toggle>("@OnButton").isOn = LocalSaveDataManager.ConfigData.IsReceiveAssemble;
        ReceptionOnOff.GetComponentFromName<Toggle>("@OnButton").onValueChanged.RemoveAllListeners();
        // Turning reception on or off also calls ChangeSetActive on @ReceptionPage, which flips
        // its OnText/OffText labels and its Colliders child.
        ReceptionOnOff.GetComponentFromName<Toggle>("@OnButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsReceiveAssemble = true;
                ChangeSetActive("@ReceptionPage", LocalSaveDataManager.ConfigData.IsReceiveAssemble);
            }
        });
        // The Off button is initialised to the negation of the same flag, so exactly one of the
        // pair starts on.
        ReceptionOnOff.GetComponentFromName<Toggle>("@OffButton").isOn = !LocalSaveDataManager.ConfigData.IsReceiveAssemble;
        ReceptionOnOff.GetComponentFromName<Toggle>("@OffButton").onValueChanged.RemoveAllListeners();
        ReceptionOnOff.GetComponentFromName<Toggle>("@OffButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsReceiveAssemble = false;
                ChangeSetActive("@ReceptionPage", LocalSaveDataManager.ConfigData.IsReceiveAssemble);
            }
        });
        // プレイヤー条件
        var Player = GetComponentFromName<UIBase>("Player");
        // The Anyone and FollowOnly buttons share IsFollowRecieveAssemble: Anyone stores true and
        // FollowOnly stores false. Neither changes anything on screen beyond the toggle.
        Player.GetComponentFromName<Toggle>("@AnyoneButton").isOn = LocalSaveDataManager.ConfigData.IsFollowRecieveAssemble;
        Player.GetComponentFromName<Toggle>("@AnyoneButton").onValueChanged.RemoveAllListeners();
        Player.GetComponentFromName<Toggle>("@AnyoneButton").onValueChanged.AddListener((value) =>
        {
            if(value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsFollowRecieveAssemble = true;
            }
        });
        Player.GetComponentFromName<Toggle>("@FollowOnlyButton").isOn = !LocalSaveDataManager.ConfigData.IsFollowRecieveAssemble;
        Player.GetComponentFromName<Toggle>("@FollowOnlyButton").onValueChanged.RemoveAllListeners();
        Player.GetComponentFromName<Toggle>("@FollowOnlyButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsFollowRecieveAssemble = false;
            }
        });
        // 上限
        GetComponentFromName<Button>("@UpperLimitMinusButton").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@UpperLimitPlusButton").onClick.RemoveAllListeners();
        // The +/- buttons step the stored upper offset by one through MaxRankControl, which also
        // redraws the label and shows or hides both buttons.
        GetComponentFromName<Button>("@UpperLimitMinusButton").onClick.AddListener(() =>
        {
            MaxRankControl(-1);
        });
        GetComponentFromName<Button>("@UpperLimitPlusButton").onClick.AddListener(() =>
        {
            MaxRankControl(1);
        });
        // 下限
        GetComponentFromName<Button>("@LowerLimitMinusButton").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@LowerLimitPlusButton").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@LowerLimitMinusButton").onClick.AddListener(() =>
        {
            MinRankControl(-1);
        });
        GetComponentFromName<Button>("@LowerLimitPlusButton").onClick.AddListener(() =>
        {
            MinRankControl(1);
        });

        // 上限ー下限の初期値設定
        var userRankValue = HERONetwork.UserData.Rank;
        // マスターデータ上の最大ランク(202311時点:320)
        var maxRankValue = MasterDataManager.Master.m_user.GetMaxRank();
        // 受信ランク上限ローカルデータ
        var ReceiveRankMax = LocalSaveDataManager.ConfigData.ReceiveRankMax;

        // ユーザーランクが，マスターデータ上の最大ランクと同値のとき
        // ローカルセーブデータを No Limit(= 0)で上書き
        if (maxRankValue == userRankValue) {
            // When the user is already at the master maximum rank, no upper offset is possible.
            // The label shows "---", both buttons are hidden, and the saved value is overwritten
            // with 0, which means no limit.
            GetComponentFromName<Text>("@UpperLimitNumber").text = "---";
            GetComponentFromName<Button>("@UpperLimitMinusButton").gameObject.SetActive(false);
            GetComponentFromName<Button>("@UpperLimitPlusButton").gameObject.SetActive(false);
            LocalSaveDataManager.ConfigData.ReceiveRankMax = 0;
        }
        // ローカルセーブデータが No Limit(= 0)のとき，
        // （ユーザーランクが最大の等，最大値を決め得ない場合）
        // 上限値に No Limit(= 0)を代入
        else if(LocalSaveDataManager.ConfigData.ReceiveRankMax == 0){
            // A saved 0 means no upper limit. Minus is hidden because the offset cannot go below
            // 0, while plus stays available.
            GetComponentFromName<Text>("@UpperLimitNumber").text = "---";
            GetComponentFromName<Button>("@UpperLimitMinusButton").gameObject.SetActive(false);
        }
        // ローカルセーブデータの値が正値 < 最大ランク(320)のとき
        // （ユーザーランク + 正値）< 最大ランク(320)
        else if(0 < LocalSaveDataManager.ConfigData.ReceiveRankMax) {
			// 320 -（ユーザーランク + 正値）<= 0のとき
            if(maxRankValue - userRankValue <= LocalSaveDataManager.ConfigData.ReceiveRankMax){
                // Clamps the offset to the ranks left above the user. For example, with max 320,
                // user rank 310 and saved 15: 320 - 310 = 10 ≤ 15, so plus is hidden and the saved
                // value becomes 10.
                GetComponentFromName<Button>("@UpperLimitPlusButton").gameObject.SetActive(false);
                LocalSaveDataManager.ConfigData.ReceiveRankMax = (maxRankValue - userRankValue);
            }
            // A positive offset is shown with a leading "+", for example "+10" after the clamp
            // above.
            GetComponentFromName<Text>("@UpperLimitNumber").text = "+" + LocalSaveDataManager.ConfigData.ReceiveRankMax.ToString();
        }
        else if(LocalSaveDataManager.ConfigData.ReceiveRankMax < 0) {
            // A negative saved upper offset is reset to 0, the no-limit value.
            LocalSaveDataManager.ConfigData.ReceiveRankMax = 0;
        }

        // The lower limit is stored as a negative offset from the user's rank, with 0 meaning no
        // limit. At 0, plus is hidden because the offset cannot rise above 0.
        if(LocalSaveDataManager.ConfigData.ReceiveRankMin == 0) {
            GetComponentFromName<Text>("@LowerLimitNumber").text = "---";
            GetComponentFromName<Button>("@LowerLimitPlusButton").gameObject.SetActive(false);
        }
        else if(LocalSaveDataManager.ConfigData.ReceiveRankMin < 0) {
            // Hides minus once the offset reaches rank 1. For example, user rank 10 and saved -9
            // gives -9 ≤ -(10 - 1), so the user cannot step below rank 1.
            if (LocalSaveDataManager.ConfigData.ReceiveRankMin <= -(userRankValue-1)) {
                GetComponentFromName<Button>("@LowerLimitMinusButton").gameObject.SetActive(false);
            }
            // Negative offsets are shown as is, for example "-9". ToString supplies the minus
            // sign.
            GetComponentFromName<Text>("@LowerLimitNumber").text = LocalSaveDataManager.ConfigData.ReceiveRankMin.ToString();
        }
        else if (LocalSaveDataManager.ConfigData.ReceiveRankMin > 0) {
            // A positive saved lower offset is invalid for this scheme, so it is reset to 0 and
            // shown as "---" like the no-limit case.
            LocalSaveDataManager.ConfigData.ReceiveRankMin = 0;
            GetComponentFromName<Text>("@LowerLimitNumber").text = "---";
            GetComponentFromName<Button>("@LowerLimitPlusButton").gameObject.SetActive(false);
        }

        if (userRankValue == 1)
        {
            // At rank 1 there is no lower rank to allow, so minus is hidden whatever the saved
            // value is.
            GetComponentFromName<Button>("@LowerLimitMinusButton").gameObject.SetActive(false);
        }

        //---------
        // 発進管理
        //---------
        var BattleQuest = GetComponentFromName<UIBase>("BattleQuest");
        // クエスト通知Off/On
        BattleQuest.GetComponentFromName<Toggle>("@BattleQuestOnButton").isOn = LocalSaveDataManager.ConfigData.IsSendAssemble;
        // The transmission-side quest On/Off pair follows the same pattern as reception, but it
        // writes IsSendAssemble and refreshes the "BattleQuest" section.
        BattleQuest.GetComponentFromName<Toggle>("@BattleQuestOnButton").onValueChanged.RemoveAllListeners();
        BattleQuest.GetComponentFromName<Toggle>("@BattleQuestOnButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAssemble = true;
                ChangeSetActive("BattleQuest", LocalSaveDataManager.ConfigData.IsSendAssemble);
            }
        });
        // クエスト通知Off/On
        BattleQuest.GetComponentFromName<Toggle>("@BattleQuestOffButton").isOn = !LocalSaveDataManager.ConfigData.IsSendAssemble;
        BattleQuest.GetComponentFromName<Toggle>("@BattleQuestOffButton").onValueChanged.RemoveAllListeners();
        BattleQuest.GetComponentFromName<Toggle>("@BattleQuestOffButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAssemble = false;
                ChangeSetActive("BattleQuest", LocalSaveDataManager.ConfigData.IsSendAssemble);
            }
        });
        // プレイヤーOnly/Anyone
        var BatleQuestPlayer = GetComponentFromName<UIBase>("BattleQuestPlayer");
        // The Anyone and FollowOnly buttons here are bound to IsFollowSendAssemble. The
        // DispatchQuest player buttons further down write that same flag.
        BatleQuestPlayer.GetComponentFromName<Toggle>("@BattleQuestAnyoneButton").isOn = LocalSaveDataManager.ConfigData.IsFollowSendAssemble;
        BatleQuestPlayer.GetComponentFromName<Toggle>("@BattleQuestAnyoneButton").onValueChanged.RemoveAllListeners();
        BatleQuestPlayer.GetComponentFromName<Toggle>("@BattleQuestAnyoneButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsFollowSendAssemble = true;
            }
        });
        BatleQuestPlayer.GetComponentFromName<Toggle>("@BattleQuestFollowOnlyButton").isOn = !LocalSaveDataManager.ConfigData.IsFollowSendAssemble;
        BatleQuestPlayer.GetComponentFromName<Toggle>("@BattleQuestFollowOnlyButton").onValueChanged.RemoveAllListeners();
        BatleQuestPlayer.GetComponentFromName<Toggle>("@BattleQuestFollowOnlyButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsFollowSendAssemble = false;
            }
        });

        // 力初期化
        GetComponentFromName<Toggle>("@PowerButton").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributePower;
        GetComponentFromName<Toggle>("@PowerButton").onValueChanged.RemoveAllListeners();
        // The five attribute toggles share one rule: turning one off is refused if none would be
        // left on. AttributeCheck runs after this toggle has already turned off. If it counts
        // zero, isOn is set back to true, which calls this handler again with true, so the saved
        // flag stays true.
        GetComponentFromName<Toggle>("@PowerButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAttributePower = true;
            }
            else if(!AttributeCheck())
            {
                // For example, if only Power is on and the user clears it, the count is 0, so the
                // toggle snaps back on and IsSendAttributePower remains true.
                GetComponentFromName<Toggle>("@PowerButton").isOn = true;
            }
            else{
                if (!mute){SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributePower = false;
            }
        });
        // 速初期化
        GetComponentFromName<Toggle>("@SpeedButton").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributeSpeed;
        GetComponentFromName<Toggle>("@SpeedButton").onValueChanged.RemoveAllListeners();
        // Speed follows the same at-least-one-on rule as Power, using AttributeCheck.
        GetComponentFromName<Toggle>("@SpeedButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAttributeSpeed = true;
            }
            else if (!AttributeCheck())
            {
                GetComponentFromName<Toggle>("@SpeedButton").isOn = true;
            }
            else
            {
                if (!mute){SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeSpeed = false;
            }
        });
        // 技初期化
        GetComponentFromName<Toggle>("@TechniqueButton").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributeTechnique;
        GetComponentFromName<Toggle>("@TechniqueButton").onValueChanged.RemoveAllListeners();
        // Technique follows the same at-least-one-on rule, using AttributeCheck.
        GetComponentFromName<Toggle>("@TechniqueButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAttributeTechnique = true;
            }
            else if (!AttributeCheck())
            {
                GetComponentFromName<Toggle>("@TechniqueButton").isOn = true;
            }
            else
            {
                if (!mute){SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeTechnique = false;
            }
        });
        // 和初期化 
        GetComponentFromName<Toggle>("@PeaceButton").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributePeace;
        GetComponentFromName<Toggle>("@PeaceButton").onValueChanged.RemoveAllListeners();
        // Peace follows the same at-least-one-on rule, using AttributeCheck.
        GetComponentFromName<Toggle>("@PeaceButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAttributePeace = true;
            }
            else if (!AttributeCheck())
            {
                GetComponentFromName<Toggle>("@PeaceButton").isOn = true;
            }
            else
            {
                if (!mute){SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributePeace = false;
            }
        });
        // 魔初期化
        GetComponentFromName<Toggle>("@ChaosButton").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributeChaos;
        GetComponentFromName<Toggle>("@ChaosButton").onValueChanged.RemoveAllListeners();
        // Chaos follows the same at-least-one-on rule, using AttributeCheck.
        GetComponentFromName<Toggle>("@ChaosButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAttributeChaos = true;
            }
            else if (!AttributeCheck())
            {
                GetComponentFromName<Toggle>("@ChaosButton").isOn = true;
            }
            else
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendAttributeChaos = false;
            }
        });
        // 全てOnボタン
        GetComponentFromName<Button>("@AllButton").onClick.RemoveAllListeners();
        // Plays se101 once itself. AttributeAllOn mutes the per-toggle handlers, so the toggles it
        // turns on add no further sounds.
        GetComponentFromName<Button>("@AllButton").onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            AttributeAllOn();
        });

        // The dispatch quest On/Off pair writes IsSendDispatch and refreshes the "DispatchQuest"
        // section through ChangeSetActive.
        var DispatchQuest = GetComponentFromName<UIBase>("DispatchQuest");
        // クエスト通知Off/On
        DispatchQuest.GetComponentFromName<Toggle>("@DispatchQuestOnButton").isOn = LocalSaveDataManager.ConfigData.IsSendDispatch;
        DispatchQuest.GetComponentFromName<Toggle>("@DispatchQuestOnButton").onValueChanged.RemoveAllListeners();
        DispatchQuest.GetComponentFromName<Toggle>("@DispatchQuestOnButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendDispatch = true;
                ChangeSetActive("DispatchQuest", LocalSaveDataManager.ConfigData.IsSendDispatch);
            }
        });
        // クエスト通知Off/On
        DispatchQuest.GetComponentFromName<Toggle>("@DispatchQuestOffButton").isOn = !LocalSaveDataManager.ConfigData.IsSendDispatch;
        DispatchQuest.GetComponentFromName<Toggle>("@DispatchQuestOffButton").onValueChanged.RemoveAllListeners();
        DispatchQuest.GetComponentFromName<Toggle>("@DispatchQuestOffButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsSendDispatch = false;
                ChangeSetActive("DispatchQuest", LocalSaveDataManager.ConfigData.IsSendDispatch);
            }
        });
        // プレイヤーOnly/Anyone
        var DispatchQuestPlayer = GetComponentFromName<UIBase>("DispatchQuestPlayer");
        // Bound to IsFollowSendAssemble, the same flag as the BattleQuestPlayer pair. A change
        // made here appears on those buttons the next time Init runs.
        DispatchQuestPlayer.GetComponentFromName<Toggle>("@DispatchQuestAnyoneButton").isOn = LocalSaveDataManager.ConfigData.IsFollowSendAssemble;
        DispatchQuestPlayer.GetComponentFromName<Toggle>("@DispatchQuestAnyoneButton").onValueChanged.RemoveAllListeners();
        DispatchQuestPlayer.GetComponentFromName<Toggle>("@DispatchQuestAnyoneButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsFollowSendAssemble = true;
            }
        });
        DispatchQuestPlayer.GetComponentFromName<Toggle>("@DispatchQuestFollowOnlyButton").isOn = !LocalSaveDataManager.ConfigData.IsFollowSendAssemble;
        DispatchQuestPlayer.GetComponentFromName<Toggle>("@DispatchQuestFollowOnlyButton").onValueChanged.RemoveAllListeners();
        DispatchQuestPlayer.GetComponentFromName<Toggle>("@DispatchQuestFollowOnlyButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) { SEManager.Play("se101"); }
                LocalSaveDataManager.ConfigData.IsFollowSendAssemble = false;
            }
        });
        //-----------------------
        // エクシード募集設定
        //-----------------------
        var Xcrisis = GetComponentFromName<UIBase>("Xcrisis");
        // The Xcrisis page repeats the transmission controls with the *_Multi fields: On/Off
        // writes IsSendAssemble_Multi and refreshes the "Xcrisis" section.
        Xcrisis.GetComponentFromName<Toggle>("@XcrisisOnButton").isOn = LocalSaveDataManager.ConfigData.IsSendAssemble_Multi;
        Xcrisis.GetComponentFromName<Toggle>("@XcrisisOnButton").onValueChanged.RemoveAllListeners();
        Xcrisis.GetComponentFromName<Toggle>("@XcrisisOnButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAssemble_Multi = true;
                ChangeSetActive("Xcrisis", LocalSaveDataManager.ConfigData.IsSendAssemble_Multi);
            }
        });
        Xcrisis.GetComponentFromName<Toggle>("@XcrisisOffButton").isOn = !LocalSaveDataManager.ConfigData.IsSendAssemble_Multi;
        Xcrisis.GetComponentFromName<Toggle>("@XcrisisOffButton").onValueChanged.RemoveAllListeners();
        Xcrisis.GetComponentFromName<Toggle>("@XcrisisOffButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAssemble_Multi = false;
                ChangeSetActive("Xcrisis", LocalSaveDataManager.ConfigData.IsSendAssemble_Multi);
            }
        });
        // プレイヤーOnly/Anyone
        var XcrisisPlayer = GetComponentFromName<UIBase>("XcrisisPlayer");
        // The Xcrisis Anyone and FollowOnly buttons write IsFollowSendAssemble_Multi, kept apart
        // from the transmission flag.
        XcrisisPlayer.GetComponentFromName<Toggle>("@XcrisisAnyoneButton").isOn
            = LocalSaveDataManager.ConfigData.IsFollowSendAssemble_Multi;
        XcrisisPlayer.GetComponentFromName<Toggle>("@XcrisisAnyoneButton").onValueChanged.RemoveAllListeners();
        XcrisisPlayer.GetComponentFromName<Toggle>("@XcrisisAnyoneButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsFollowSendAssemble_Multi = true;
            }
        });
        XcrisisPlayer.GetComponentFromName<Toggle>("@XcrisisFollowOnlyButton").isOn
            = !LocalSaveDataManager.ConfigData.IsFollowSendAssemble_Multi;
        XcrisisPlayer.GetComponentFromName<Toggle>("@XcrisisFollowOnlyButton").onValueChanged.RemoveAllListeners();
        XcrisisPlayer.GetComponentFromName<Toggle>("@XcrisisFollowOnlyButton").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                SEManager.Play("se101");
                LocalSaveDataManager.ConfigData.IsFollowSendAssemble_Multi = false;
            }
        });
        // 力初期化
        GetComponentFromName<Toggle>("@PowerButton_X").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributePower_Multi;
        GetComponentFromName<Toggle>("@PowerButton_X").onValueChanged.RemoveAllListeners();
        // The _X attribute toggles use the same refuse-and-revert rule as the transmission ones.
        // AttributeCheck_Xcrisis counts only the toggles under XcrisisCharacterAttribute, so each
        // page keeps its own at-least-one-on rule.
        GetComponentFromName<Toggle>("@PowerButton_X").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributePower_Multi = true;
            }
            else if (!AttributeCheck_Xcrisis())
            {
                GetComponentFromName<Toggle>("@PowerButton_X").isOn = true;
            }
            else {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributePower_Multi = false;
            }
        });
        // 速初期化
        GetComponentFromName<Toggle>("@SpeedButton_X").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributeSpeed_Multi;
        GetComponentFromName<Toggle>("@SpeedButton_X").onValueChanged.RemoveAllListeners();
        GetComponentFromName<Toggle>("@SpeedButton_X").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeSpeed_Multi = true;
            }
            else if (!AttributeCheck_Xcrisis())
            {
                GetComponentFromName<Toggle>("@SpeedButton_X").isOn = true;
            }
            else {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeSpeed_Multi = false;
            }
        });
        // 技初期化
        GetComponentFromName<Toggle>("@TechniqueButton_X").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributeTechnique_Multi;
        GetComponentFromName<Toggle>("@TechniqueButton_X").onValueChanged.RemoveAllListeners();
        GetComponentFromName<Toggle>("@TechniqueButton_X").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeTechnique_Multi = true;
            }
            else if (!AttributeCheck_Xcrisis())
            {
                GetComponentFromName<Toggle>("@TechniqueButton_X").isOn = true;
            }
            else {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeTechnique_Multi = false;
            }
        });
        // 和初期化 
        GetComponentFromName<Toggle>("@PeaceButton_X").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributePeace_Multi;
        GetComponentFromName<Toggle>("@PeaceButton_X").onValueChanged.RemoveAllListeners();
        GetComponentFromName<Toggle>("@PeaceButton_X").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributePeace_Multi = true;
            }
            else if (!AttributeCheck_Xcrisis())
            {
                GetComponentFromName<Toggle>("@PeaceButton_X").isOn = true;
            }
            else {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributePeace_Multi = false;
            }
        });
        // 魔初期化
        GetComponentFromName<Toggle>("@ChaosButton_X").isOn
            = LocalSaveDataManager.ConfigData.IsSendAttributeChaos_Multi;
        GetComponentFromName<Toggle>("@ChaosButton_X").onValueChanged.RemoveAllListeners();
        GetComponentFromName<Toggle>("@ChaosButton_X").onValueChanged.AddListener((value) =>
        {
            if (value)
            {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeChaos_Multi = true;
            }
            else if (!AttributeCheck_Xcrisis())
            {
                GetComponentFromName<Toggle>("@ChaosButton_X").isOn = true;
            }
            else {
                if (!mute) {SEManager.Play("se101");}
                LocalSaveDataManager.ConfigData.IsSendAttributeChaos_Multi = false;
            }
        });
        // 全てOnボタン
        GetComponentFromName<Button>("@AllButton_X").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@AllButton_X").onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            AttributeAllOn_Xcrisis();
        });

        //--------------
        // エクシード募集 上限/下限
        //--------------
        // 上限
        GetComponentFromName<Button>("@UpperLimitMinusButton_X").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@UpperLimitPlusButton_X").onClick.RemoveAllListeners();
        // The _X +/- buttons go to MaxRankControl_Xcrisis and MinRankControl_Xcrisis, which act on
        // SendRankMax_Multi and SendRankMin_Multi.
        GetComponentFromName<Button>("@UpperLimitMinusButton_X").onClick.AddListener(() =>
        {
            MaxRankControl_Xcrisis(-1);
        });
        GetComponentFromName<Button>("@UpperLimitPlusButton_X").onClick.AddListener(() =>
        {
            MaxRankControl_Xcrisis(1);
        });
        // 下限
        GetComponentFromName<Button>("@LowerLimitMinusButton_X").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@LowerLimitPlusButton_X").onClick.RemoveAllListeners();
        GetComponentFromName<Button>("@LowerLimitMinusButton_X").onClick.AddListener(() =>
        {
            MinRankControl_Xcrisis(-1);
        });
        GetComponentFromName<Button>("@LowerLimitPlusButton_X").onClick.AddListener(() =>
        {
            MinRankControl_Xcrisis(1);
        });

        // ユーザーランク
        userRankValue = HERONetwork.UserData.Rank;
        // マスターデータ上の最大ランク
        var maxRankValue_X = MasterDataManager.Master.m_user.GetMaxRank();
        // エクシード募集指系 上限/下限ローカルデータ
        var SendRankMax_Multi_X = LocalSaveDataManager.ConfigData.SendRankMax_Multi;
        // ユーザーがランクが最大値となる場合
        if (maxRankValue_X == userRankValue)
        {
            // Same as the reception upper limit: at the master maximum rank the offset is forced
            // to 0 and both buttons are hidden.
            GetComponentFromName<Text>("@UpperLimitNumber_X").text = "---";
            GetComponentFromName<Button>("@UpperLimitMinusButton_X").gameObject.SetActive(false);
            GetComponentFromName<Button>("@UpperLimitPlusButton_X").gameObject.SetActive(false);
            LocalSaveDataManager.ConfigData.SendRankMax_Multi = 0;
        }
        // LocalSaveDataManager.ConfigDataの値が0(No Limit)のとき
        else if (LocalSaveDataManager.ConfigData.SendRankMax_Multi == 0)
        {
            // A saved 0 shows "---" and hides only minus, so plus can still start a positive
            // offset.
            GetComponentFromName<Text>("@UpperLimitNumber_X").text = "---";
            GetComponentFromName<Button>("@UpperLimitMinusButton_X").gameObject.SetActive(false);
        }
        // LocalSaveDataManager.ConfigDataの値が0< <ユーザーランクの最大値-ユーザーランク> のとき
        else if (0 < LocalSaveDataManager.ConfigData.SendRankMax_Multi)
        {
            // マスターデータ上の最大ランク - (LocalSaveDataManager.ConfigData.SendRankMax_Multi + ユーザーランク) <= 0のとき
            if(maxRankValue_X - SendRankMax_Multi_X <= userRankValue){
                // Written as max - saved ≤ rank, which is the same test as the reception side's
                // max - rank ≤ saved. For example, 320 - 15 = 305 ≤ 310 clamps the value to 10.
                GetComponentFromName<Button>("@UpperLimitPlusButton_X").gameObject.SetActive(false);
                LocalSaveDataManager.ConfigData.SendRankMax_Multi = (maxRankValue_X - userRankValue);
            }
            GetComponentFromName<Text>("@UpperLimitNumber_X").text = "+" + LocalSaveDataManager.ConfigData.SendRankMax_Multi.ToString();
        }
        else if(LocalSaveDataManager.ConfigData.SendRankMax_Multi < 0) {
            // A negative saved upper offset is reset to 0, the no-limit value.
            LocalSaveDataManager.ConfigData.SendRankMax_Multi = 0;
        }

        // The lower limit on this page uses the same negative-offset scheme as the reception one,
        // applied to SendRankMin_Multi.
        if (LocalSaveDataManager.ConfigData.SendRankMin_Multi == 0)
        {
            GetComponentFromName<Text>("@LowerLimitNumber_X").text = "---";
            GetComponentFromName<Button>("@LowerLimitPlusButton_X").gameObject.SetActive(false);
        }
        else if (LocalSaveDataManager.ConfigData.SendRankMin_Multi < 0)
        {
            // For example, user rank 5 and saved -4 gives -4 ≤ -4, so minus is hidden because rank
            // 1 has been reached.
            if (LocalSaveDataManager.ConfigData.SendRankMin_Multi <= -(userRankValue-1)){
                GetComponentFromName<Button>("@LowerLimitMinusButton_X").gameObject.SetActive(false);
            }
            GetComponentFromName<Text>("@LowerLimitNumber_X").text = LocalSaveDataManager.ConfigData.SendRankMin_Multi.ToString();
        }
        else if (LocalSaveDataManager.ConfigData.SendRankMin_Multi > 0)
        {
            // A positive saved lower offset is reset to 0 and shown as no limit.
            LocalSaveDataManager.ConfigData.SendRankMin_Multi = 0;
            GetComponentFromName<Text>("@LowerLimitNumber_X").text = "---";
            GetComponentFromName<Button>("@LowerLimitPlusButton_X").gameObject.SetActive(false);
        }

        // At rank 1 there is no lower rank to allow, so minus is hidden.
        if (userRankValue == 1)
        {
            GetComponentFromName<Button>("@LowerLimitMinusButton_X").gameObject.SetActive(false);
        }

        // ---------------------
        // 初期設定に戻すボタン
        // ---------------------
        GetComponentFromName<ButtonEx>("@InitialStateButton").RemoveAllOnClickAction();
        // Opens a yes/no popup that asks whether to restore the default settings, with
        // AssembleOptionReset as its confirm action.
        GetComponentFromName<ButtonEx>("@InitialStateButton").AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            PopupManager.Create<PopupYN>("PopupYN").Init("設定を初期状態に戻しますか？", AssembleOptionReset);
        });

        // 戻る
        GetComponentFromName<Button>("@CloseButton").onClick.RemoveAllListeners();
        // Plays se102 and runs the stored callback, if there is one. It then clears the tab
        // listeners and hides the popup; the next Init adds the listeners again.
        GetComponentFromName<Button>("@CloseButton").onClick.AddListener(() =>
            {
                SEManager.Play("se102");
                if (this.CloseEvent != null)
				{
					this.CloseEvent.Invoke();
				}

				//イベント削除
				GetComponentFromName<Toggle>("@Reception").onValueChanged.RemoveAllListeners();
				GetComponentFromName<Toggle>("@Transmission").onValueChanged.RemoveAllListeners();
				GetComponentFromName<Toggle>("@Xcrisis").onValueChanged.RemoveAllListeners();

				this.gameObject.SetActive(false);
            }
        );

        // Cleared here so that later taps on toggles play their sounds again after an Init(true).
        mute = false;
    }

    /// <summary>
    /// Steps the stored upper offset by num (±1). The result is 0 when the step lands on 0. It goes
    /// up only while offset plus rank is below the maximum, and down only from a positive value; in
    /// every other case the value is kept and "---" is shown. It then redraws the label and decides
    /// again which buttons to show, reading the stored value after the write.
    /// </summary>
    private void MaxRankControl(int num)
    {
        SEManager.Play("se101");
        int ReceiveRankMax = LocalSaveDataManager.ConfigData.ReceiveRankMax;
        string displayNum = string.Empty;

        int userRankValue = HERONetwork.UserData.Rank;
        int maxRankValue = MasterDataManager.Master.m_user.GetMaxRank();

        // For example, saved 1 with num -1 sums to 0, so the else branch stores 0 and shows "---".
        if (ReceiveRankMax + num != 0)
        {
            // For example, saved 5 with num -1 stores 4. The "+" prefix is added further down.
            if(0 < ReceiveRankMax && num < 0) {
                var tmpNum = ReceiveRankMax + num;
                displayNum = tmpNum.ToString();
                LocalSaveDataManager.ConfigData.ReceiveRankMax = ReceiveRankMax + num;
            }
            else if(ReceiveRankMax + userRankValue < maxRankValue && 0 < num) {
                // For example, rank 300, max 320, saved 19 and num +1: 19 + 300 = 319 < 320, so 20
                // is stored and shown as "+20".
                displayNum = (ReceiveRankMax + num).ToString();
                LocalSaveDataManager.ConfigData.ReceiveRankMax = ReceiveRankMax + num;
            }
            else {
                displayNum = "---";
            }
        }
        else
        {
            displayNum = "---";
            LocalSaveDataManager.ConfigData.ReceiveRankMax = 0;
        }

        // The prefix test uses the sum that was attempted, not the stored value, so a value shown
        // after a step from 0 or a negative sum stays "---".
        if (0 < ReceiveRankMax + num)
        {
            displayNum = "+" + displayNum;
        }
        // At the maximum rank the label is forced to "---" whatever the branches above chose.
        if (userRankValue == maxRankValue)
        {
            displayNum = "---";
        }

        GetComponentFromName<Text>("@UpperLimitNumber").text = displayNum;

        // Re-reads the value that was stored, so the button decisions below match what is now
        // saved.
        ReceiveRankMax = LocalSaveDataManager.ConfigData.ReceiveRankMax;
        if (ReceiveRankMax <= 0)
        {
            GetComponentFromName<RectTransform>("@UpperLimitMinusButton").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@UpperLimitMinusButton").gameObject.SetActive(true);
        }
        // Plus disappears once offset plus rank reaches the maximum. Continuing the example above,
        // 20 + 300 = 320 hides plus.
        if (maxRankValue <= ReceiveRankMax + userRankValue)
        {
            GetComponentFromName<RectTransform>("@UpperLimitPlusButton").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@UpperLimitPlusButton").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Steps the stored negative lower offset by num. It rises toward 0 only from a negative value,
    /// and a step that lands on 0 stores 0. It falls only while the offset is above -(max - 1),
    /// which depends on the maximum rank rather than the user's rank. The user-rank bound is
    /// enforced by hiding minus afterwards.
    /// </summary>
    private void MinRankControl(int num)
    {
        SEManager.Play("se101");
        string displayNum = string.Empty;
        int ReceiveRankMin = LocalSaveDataManager.ConfigData.ReceiveRankMin;
        
        int userNumRown = HERONetwork.UserData.Rank;
        int maxRow = MasterDataManager.Master.m_user.GetMaxRank();

        // For example, saved -1 with num +1 sums to 0, which stores 0 and shows "---" (no lower
        // limit).
        if (ReceiveRankMin + num != 0)
        {
            if (ReceiveRankMin < 0 && 0 < num) {
                var tmpMinusNum = ReceiveRankMin + num;
                displayNum = tmpMinusNum.ToString();
                LocalSaveDataManager.ConfigData.ReceiveRankMin = ReceiveRankMin + num;
            }
            else if (-(maxRow - 1) < ReceiveRankMin && num < 0)
            {
                // For example, saved 0 with num -1 and max 320: -319 < 0, so -1 is stored and
                // shown as "-1".
                displayNum = (ReceiveRankMin + num).ToString();
                LocalSaveDataManager.ConfigData.ReceiveRankMin = ReceiveRankMin + num;
            }
            else {
                displayNum = "---";
            }
        }
        else
        {
            displayNum = "---";
            LocalSaveDataManager.ConfigData.ReceiveRankMin = 0;
        }

        GetComponentFromName<Text>("@LowerLimitNumber").text = displayNum;

        ReceiveRankMin = LocalSaveDataManager.ConfigData.ReceiveRankMin;
        // Minus hides once rank + offset - 1 ≤ 0, which means the limit has reached rank 1. For
        // example, rank 10 and offset -9 gives 10 - 10 = 0, so minus is hidden.
        if (userNumRown + (ReceiveRankMin-1) <= 0)
        {
            if (userNumRown == maxRow)
            {
                // When the user is at the maximum rank, the offset is pinned to 1 - rank, for
                // example -319 at rank 320. This rewrites ConfigData but not the label drawn
                // above.
                LocalSaveDataManager.ConfigData.ReceiveRankMin = -(userNumRown) + 1;
            }
            GetComponentFromName<RectTransform>("@LowerLimitMinusButton").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@LowerLimitMinusButton").gameObject.SetActive(true);
        }
        // Plus is shown only while the offset is negative, since 0 is the no-limit top.
        if (0 <= ReceiveRankMin)
        {
            GetComponentFromName<RectTransform>("@LowerLimitPlusButton").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@LowerLimitPlusButton").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 属性チェック(1個Onか判定)
    /// </summary>
    /// <returns>true〜問題ない false〜ダメです</returns>
    private bool AttributeCheck()
    {
        // Counts the Toggles that are on under CharacterAttribute. GetComponentsInChildren without
        // arguments skips inactive objects, so hidden toggles are not counted. It returns false
        // only when the count is 0.
        int result = 0;
        foreach (var t in GetComponentFromName<RectTransform>("CharacterAttribute").GetComponentsInChildren<Toggle>())
        {
            if (t.isOn)
            {
                result++;
            }
        }

        if (result < 1)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 5属性全部Onにする
    /// </summary>
    private void AttributeAllOn()
    {
        // Sets isOn on every attribute toggle. Each one that was off fires its handler with true,
        // which stores its flag; mute keeps those handlers from playing sounds.
        mute = true;
        foreach (var t in GetComponentFromName<RectTransform>("CharacterAttribute").GetComponentsInChildren<Toggle>())
        {
            t.isOn = true;
        }
        mute = false;
    }

    private void MaxRankControl_Xcrisis(int num)
    {
        SEManager.Play("se101");
        int ReceiveRankMax = LocalSaveDataManager.ConfigData.SendRankMax_Multi;
        string displayNum = string.Empty;

        int userRankValue = HERONetwork.UserData.Rank;
        int maxRankValue = MasterDataManager.Master.m_user.GetMaxRank();

        if (ReceiveRankMax + num != 0)
        {
            if(0 < ReceiveRankMax && num < 0) {

                var tmpNum = ReceiveRankMax + num;
                displayNum = tmpNum.ToString();
                LocalSaveDataManager.ConfigData.SendRankMax_Multi = ReceiveRankMax + num;
            }

            else if(ReceiveRankMax + userRankValue < maxRankValue && 0 < num) {
                displayNum = (ReceiveRankMax + num).ToString();
                LocalSaveDataManager.ConfigData.SendRankMax_Multi = ReceiveRankMax + num;
            }

            else {
                displayNum = "---";
            }
        }
        else
        {
            displayNum = "---";
            LocalSaveDataManager.ConfigData.SendRankMax_Multi = 0;
        }

        if (0 < ReceiveRankMax + num)
        {
            displayNum = "+" + displayNum;
        }
        if (userRankValue == maxRankValue)
        {
            displayNum = "---";
        }

        GetComponentFromName<Text>("@UpperLimitNumber_X").text = displayNum;

        ReceiveRankMax = LocalSaveDataManager.ConfigData.SendRankMax_Multi;
        if (ReceiveRankMax <= 0)
        {
            GetComponentFromName<RectTransform>("@UpperLimitMinusButton_X").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@UpperLimitMinusButton_X").gameObject.SetActive(true);
        }
        if (maxRankValue <= ReceiveRankMax + userRankValue)
        {
            GetComponentFromName<RectTransform>("@UpperLimitPlusButton_X").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@UpperLimitPlusButton_X").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The Xcrisis copy of MinRankControl: the same negative-offset stepping, rank-1 bound and
    /// maximum-rank pinning, applied to SendRankMin_Multi and the _X controls.
    /// </summary>
    private void MinRankControl_Xcrisis(int num)
    {
        SEManager.Play("se101");
        string displayNum = string.Empty;
        int ReceiveRankMin = LocalSaveDataManager.ConfigData.SendRankMin_Multi;

        int userRankValue = HERONetwork.UserData.Rank;
        int maxRankValue = MasterDataManager.Master.m_user.GetMaxRank();

        if (ReceiveRankMin + num != 0)
        {
            if (ReceiveRankMin < 0 && 0 < num) {
                var tmpMinusNum = ReceiveRankMin + num;
                displayNum = tmpMinusNum.ToString();
                LocalSaveDataManager.ConfigData.SendRankMin_Multi = ReceiveRankMin + num;
            }

            else if (-(maxRankValue - 1) < ReceiveRankMin && num < 0)
            {
                displayNum = (ReceiveRankMin + num).ToString();
                LocalSaveDataManager.ConfigData.SendRankMin_Multi = ReceiveRankMin + num;
            }

            else {
                displayNum = "---";
            }
        }
        else
        {
            displayNum = "---";
            LocalSaveDataManager.ConfigData.SendRankMin_Multi = 0;

        }

        GetComponentFromName<Text>("@LowerLimitNumber_X").text = displayNum;

        ReceiveRankMin = LocalSaveDataManager.ConfigData.SendRankMin_Multi;
        if (userRankValue + (ReceiveRankMin - 1) <= 0)
        {
            if (userRankValue == maxRankValue)
            {
                LocalSaveDataManager.ConfigData.SendRankMin_Multi = -(userRankValue) + 1;
            }
            GetComponentFromName<RectTransform>("@LowerLimitMinusButton_X").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@LowerLimitMinusButton_X").gameObject.SetActive(true);
        }
        if (0 <= ReceiveRankMin)
        {
            GetComponentFromName<RectTransform>("@LowerLimitPlusButton_X").gameObject.SetActive(false);
        }
        else
        {
            GetComponentFromName<RectTransform>("@LowerLimitPlusButton_X").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 属性チェック(1個Onか判定)
    /// </summary>
    /// <returns>true〜問題ない false〜ダメです</returns>
    private bool AttributeCheck_Xcrisis()
    {
        // Same count as AttributeCheck, but over XcrisisCharacterAttribute, so the two pages'
        // attribute sets are checked separately.
        int result = 0;
        foreach (var t in GetComponentFromName<RectTransform>("XcrisisCharacterAttribute").GetComponentsInChildren<Toggle>())
        {
            if (t.isOn)
            {
                result++;
            }
        }

        if (result < 1)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 5属性全部Onにする
    /// </summary>
    private void AttributeAllOn_Xcrisis()
    {
        // Turns on every Xcrisis attribute toggle under mute. Their handlers store each *_Multi
        // flag as true.
        mute = true;
        foreach (var t in GetComponentFromName<RectTransform>("XcrisisCharacterAttribute").GetComponentsInChildren<Toggle>())
        {
            t.isOn = true;
        }
        mute = false;
    }

    /// <summary>
    /// 設定を初期状態に戻す時の処理
    /// </summary>
    private void AssembleOptionReset()
    {
        // 受信管理
        LocalSaveDataManager.ConfigData.IsReceiveAssemble = true;
        // Writes the defaults straight into ConfigData: all sections on, all player filters set to
        // Anyone, all attributes on, and every rank offset 0 (no limit).
        LocalSaveDataManager.ConfigData.IsFollowRecieveAssemble = true;
        LocalSaveDataManager.ConfigData.IsSendAssemble = true;
        LocalSaveDataManager.ConfigData.IsFollowSendAssemble = true;
        LocalSaveDataManager.ConfigData.ReceiveRankMax = 0;
        LocalSaveDataManager.ConfigData.ReceiveRankMin = 0;
        LocalSaveDataManager.ConfigData.IsSendAttributePower = true;
        LocalSaveDataManager.ConfigData.IsSendAttributeSpeed = true;
        LocalSaveDataManager.ConfigData.IsSendAttributeTechnique = true;
        LocalSaveDataManager.ConfigData.IsSendAttributePeace = true;
        LocalSaveDataManager.ConfigData.IsSendAttributeChaos = true;

        // 発進管理
        LocalSaveDataManager.ConfigData.IsSendDispatch = true;
        LocalSaveDataManager.ConfigData.IsFollowSendDispatch = true;
        LocalSaveDataManager.ConfigData.IsFollowSendAssemble = true;
        // The limit buttons are switched on here because Init only ever hides them. Init then
        // hides whichever ones the reset values and the user's rank call for.
        GetComponentFromName<RectTransform>("@UpperLimitMinusButton").gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("@UpperLimitPlusButton").gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("@LowerLimitMinusButton").gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("@LowerLimitPlusButton").gameObject.SetActive(true);

        // エクシード募集
        LocalSaveDataManager.ConfigData.IsSendAssemble_Multi = true;
        LocalSaveDataManager.ConfigData.IsFollowSendAssemble_Multi = true;
        LocalSaveDataManager.ConfigData.SendRankMax_Multi = 0;
        LocalSaveDataManager.ConfigData.SendRankMin_Multi = 0;
        LocalSaveDataManager.ConfigData.IsSendAttributePower_Multi = true;
        LocalSaveDataManager.ConfigData.IsSendAttributeSpeed_Multi = true;
        LocalSaveDataManager.ConfigData.IsSendAttributeTechnique_Multi = true;
        LocalSaveDataManager.ConfigData.IsSendAttributePeace_Multi = true;
        LocalSaveDataManager.ConfigData.IsSendAttributeChaos_Multi = true;
        // The Xcrisis limit buttons are reactivated for the same reason before Init runs.
        GetComponentFromName<RectTransform>("@UpperLimitMinusButton_X").gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("@UpperLimitPlusButton_X").gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("@LowerLimitMinusButton_X").gameObject.SetActive(true);
        GetComponentFromName<RectTransform>("@LowerLimitPlusButton_X").gameObject.SetActive(true);

        // Runs Init with mute set. The isOn assignments in Init fire the existing handlers, which
        // store the same default values again without sound, and Init redraws all labels and
        // buttons.
        Init(true);
    }

    /// <summary>
    /// Looks up the named section and its "Colliders", "OnText" and "OffText" children through
    /// AppUtil.FindObjectFromName. Colliders is active exactly when the setting is off; OnText
    /// shows when it is on and OffText when it is off.
    /// </summary>
    private void ChangeSetActive(string objName, bool isActive)
    {
        var obj = GetComponentFromName<RectTransform>(objName).gameObject;

        // Colliders takes the opposite of isActive, so turning a section on removes it and turning
        // the section off brings it back.
        AppUtil.FindObjectFromName<RectTransform>(obj, "Colliders").gameObject.SetActive(!isActive);
        AppUtil.FindObjectFromName<RectTransform>(obj, "OnText").gameObject.SetActive(isActive);
        AppUtil.FindObjectFromName<RectTransform>(obj, "OffText").gameObject.SetActive(!isActive);
    }
}
