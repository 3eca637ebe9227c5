/*
 * Schedules local notifications through UTNotifications and turns taps on them into popup
 * requests. Awake keeps one instance across scene loads, and Start subscribes to clicks and
 * initializes the plugin. Each time the app is paused, OnApplicationPause cancels all scheduled
 * notifications and re-registers the stamina, ACall, raid and agent notifications, each according
 * to its saved config flag. A tapped notification whose user data holds acall_push or raid_push
 * sets NeedsOpenACallPopup or NeedsOpenRaidPopup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HERO;
using HERO.Net;
using HERO.Net.Master;

public class NotificationManager : MonoBehaviour
{
    // 通知アイコンに使う編成
    private static class State
    {
        public const int CommandMain = 1;   // メイン編成(TeamType 1)
    }

    // 通知アイコンに使う編成内の位置
    private static class Field
    {
        public const int ComPosition = 1;   // リーダー
    }

    public static NotificationManager SharedInstance;

    /// <summary>
    /// Holds the result of Initialize. The ACall, agent and cancel paths return early while it is
    /// false, but the stamina and raid paths do not check it.
    /// </summary>
    private bool initializeFlag = false;

	private const int ASSEMBLE_LOCAL_PUSH_ID = 1;
    /// <summary>
    /// Each category has its own ID base so its notifications keep separate IDs. ACall uses IDs
    /// from 1 upward and agents from 10000 upward, one per group or quest. Stamina and raid each
    /// use one fixed ID.
    /// </summary>
    private const int AGENT_LOCAL_PUSH_ID = 10000;       // 10000+ / recover agent id
    private const int STAMINA_LOCAL_PUSH_ID = 10000000;  // 10000000 / recover stamina id
    private const int RAID_LOCAL_PUSH_ID = 20000000;     // 20000000 / recover raid id
	private const int LOCAL_PUSH_DEBUG_ID = 90000000;    // 90000000 / debug id

	private bool _needsOpenACallPopup = false;
    /// <summary>
    /// Nothing in this class sets either flag back to false; it stays true until another caller
    /// resets it.
    /// </summary>
    public bool NeedsOpenACallPopup
    {
        get
        {
            return _needsOpenACallPopup;
        }
        set
        {
            OutputLog(string.Format("NeedsOpenACallPopup.set : {0}", value.ToString()));
            _needsOpenACallPopup = value;
        }
    }

    private bool _needsOpenRaidPopup = false;
    public bool NeedsOpenRaidPopup
    {
        get
        {
            return _needsOpenRaidPopup;
        }
        set
        {
            OutputLog(string.Format("NeedsOpenRaidPopup.set : {0}", value.ToString()));
            _needsOpenRaidPopup = value;
        }
    }

    /// <summary>
    /// A second instance destroys its own GameObject, so SharedInstance keeps pointing at the first
    /// one.
    /// </summary>
    void Awake()
    {
        if (SharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        SharedInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        UTNotifications.Manager utNotificationsPlugin = UTNotifications.Manager.Instance;
        utNotificationsPlugin.OnNotificationClicked += OnNotificationClicked;

        initializeFlag = utNotificationsPlugin.Initialize(false, 0, false);
        if (initializeFlag)
            OutputLog("initialize succeeded ...");
        else
            OutputLog("initialize failed ...");
    }

    protected void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
    {
        OutputLog("--- OnNotificationClicked -------");
        // userData can be null, so both the log loop and the key checks test it first. A
        // notification that carries both keys sets both flags.
        if (notification.userData != null)
            foreach (KeyValuePair<string, string> o in notification.userData)
            {
                OutputLog(string.Format(" - {0}:{1}", o.Key, o.Value));
            }
        OutputLog("---------------------------------");

        if (notification.userData != null && notification.userData.ContainsKey("raid_push"))
        {
            NeedsOpenRaidPopup = true;
        }
        if (notification.userData != null && notification.userData.ContainsKey("acall_push"))
        {
            NeedsOpenACallPopup = true;
        }
    }

    private void RegisterLocalPush()
    {
        // Each category is scheduled only when its own config flag is on; ACall also requires the
        // receive setting.
        if (LocalSaveDataManager.ConfigData.IsPushStamina)
        {
            RegisterLocalPushStamina();
        }
        if (LocalSaveDataManager.ConfigData.IsPushAssemble && LocalSaveDataManager.ConfigData.IsReceiveAssemble)
        {
            RegisterLocalPushACall();
        }
        if (LocalSaveDataManager.ConfigData.IsPushXCrisis)
        {
            RegisterLocalPushRaid();
        }
        if (LocalSaveDataManager.ConfigData.IsPushAgent)
        {
            RegisterLocalPushAgent();
        }

        // A request made through DebugPushACall adds one test notification on the next pause.
        if (debugPushACall)
            RegisterLocalPushDebug();
    }

    private void RegisterLocalPushStamina()
    {
		// The fixed stamina ID is cancelled first, so no old stamina notification is left when
		// stamina is full or the update time is missing.
		UTNotifications.Manager.Instance.CancelNotification(STAMINA_LOCAL_PUSH_ID);

		int stamianMax = HERONetwork.UserData.StaminaMax;
		int stamianNow = HERONetwork.UserData.StaminaNow;
        OutputLog(string.Format("stamina max:{0}, current:{1}, upd:{2}", HERONetwork.UserData.StaminaMax, HERONetwork.UserData.StaminaNow, HERONetwork.UserData.StaminaUpd));

        int diff_stamina = stamianMax - stamianNow;
		if(diff_stamina > 0)
		{
	        string upd = HERONetwork.UserData.StaminaUpd;
	        if(string.IsNullOrEmpty(upd))
	        {
	            return;
	        }

	        DateTime updDateTime;
	        // An empty or unparsable last-update time skips scheduling.
	        if(!DateTime.TryParse(upd, out updDateTime))
	        {
	            return;
	        }

	        // 準備：180[秒]で1スタミナ回復
			// 準備：現在サーバ時間と最後に回復した時間の差を算出
	        TimeSpan span = NetworkManager.ServerTime - updDateTime; 
	        // The remainder is how far the server time is into the current 180-second recovery
	        // cycle, counted from the last update.
	        float timeTmp = (int)span.TotalSeconds % 180;

			// 準備：今が180[秒]の中で何秒目に値するのかを調べる
			int minusTime_sec = (int)timeTmp;
			// Example: max 100 and now 97 give diff 3. If 400 seconds have passed, 400 % 180 = 40,
			// so the next point comes in 140 seconds and the last two take 360 more, which
			// schedules full recovery 500 seconds ahead.
			DateTime fullHealTime = NetworkManager.ServerTime.AddSeconds((diff_stamina-1) *180 + (180 - minusTime_sec));
			
		    RegisterPushNotification("stamina", fullHealTime, "スタミナ全回復通知", "スタミナが全回復しました。", STAMINA_LOCAL_PUSH_ID);
		}
    }

    private void RegisterLocalPushACall()
    {
        if (!initializeFlag)
            return;

		DateTime nowTime = NetworkManager.ServerTime;
        // Both bounds are times of day on the same first day of year 1 as startTimeWithoutDate, so
        // only hours, minutes and seconds are compared.
        DateTime notPushStartTime = GetACallNotPushNotifyStartTime();
        DateTime notPushEndTime = GetACallNotPushNotifyEndTime();
        Dictionary<string, List<ResDAcallHelp.AcallHelp>> groupBy = new Dictionary<string, List<ResDAcallHelp.AcallHelp>>();
        List<ResDAcallHelp.AcallHelp> togoActiveAssembleDataLists = AssembleButton.GetHelpList(inPeriod: false, filter: true);
        if (togoActiveAssembleDataLists == null || togoActiveAssembleDataLists.Count == 0)
            return;

	    foreach(ResDAcallHelp.AcallHelp helpInfo in togoActiveAssembleDataLists)
		{
	        DateTime startTime = helpInfo.StartTime;
            if (startTime <= nowTime)
                continue;

            // ローカルプッシュ予約時、同時刻（日、時）にすでに予約が入っていたら予約しない
            // 一時間に一人のACallしか予約できない仕様になっている
            if (startTime.Date == nowTime.Date && startTime.Hour == nowTime.Hour)
                continue;

            // 通知しない時刻に入っているかチェック
            DateTime startTimeWithoutDate = new DateTime(1, 1, 1, startTime.Hour, startTime.Minute, startTime.Second);
            // When start is not after end, the quiet window is a plain interval; otherwise it
            // wraps past midnight. Example: 23:00 to 07:00 skips starts at 23:30 or 06:00 and
            // keeps 12:00. If both bounds are missing, both are midnight and only a start at
            // exactly 00:00:00 is skipped.
            if (notPushStartTime <= notPushEndTime
                ? (notPushStartTime <= startTimeWithoutDate && startTimeWithoutDate <= notPushEndTime)
                : (notPushStartTime <= startTimeWithoutDate || startTimeWithoutDate <= notPushEndTime))
                continue;

            // The key is the zero-padded year, month, day and hour, so every entry that starts
            // within the same clock hour joins one group and gets one notification.
            string key = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}", startTime.Year, startTime.Month, startTime.Day, startTime.Hour);
	            
	        if(!groupBy.ContainsKey(key))
	        {
	            groupBy[key] = new List<ResDAcallHelp.AcallHelp>();
	        }
	
	        groupBy[key].Add(helpInfo);
	    }

	    int push_id = ASSEMBLE_LOCAL_PUSH_ID;

		// 通知するキャラクターのチェック
		TeamData team = HERONetwork.TeamInfo != null ? HERONetwork.TeamInfo.GetDataFromMain(State.CommandMain) : null;
		EquipData equip = team != null ? team.GetEquipDataFromPosition(Field.ComPosition) : null;
		ModelData model = equip != null ? equip.ModelData : null;
		string icon_name = model != null ? string.Format("c{0:D4}", model.CharacterCN) : "c0001";

	    foreach(KeyValuePair<string, List<ResDAcallHelp.AcallHelp>> pair in groupBy)
        {
	        List<ResDAcallHelp.AcallHelp> grouphelpLists = pair.Value;
            // One entry is picked at random from the group. The integer Range excludes its upper
            // bound, so any index from 0 to Count - 1 can be chosen.
            ResDAcallHelp.AcallHelp helpInfo = grouphelpLists[UnityEngine.Random.Range(0, grouphelpLists.Count)];
			
            Dictionary<string, string> userData = new Dictionary<string, string>() {
                {  "acall_push", "true" },
                { "image_url", NetworkManager.CurrentAssetURL + "AssetBundles/Image/Notification.png" },
            };

	        this.RegisterPushNotification("ACall", helpInfo.StartTime, "ASSEMBLE CALL", helpInfo.detail, push_id, userData);
            push_id++;
        }
    }

    private void RegisterLocalPushRaid()
    {
        if (MasterDataManager.Master == null || MasterDataManager.Master.m_raid == null)
        {
            return;
        }

        // Only the first entry of the returned list is scheduled, at its start time, and raid_push
        // makes a tap set NeedsOpenRaidPopup.
        List<ResRQuestList.QuestEx> raidQuestDataList = QuestData.GetMostRecentRaidQuestDataList();

        if (raidQuestDataList != null && raidQuestDataList.Count > 0)
        {
            this.RegisterPushNotification("Raid", raidQuestDataList[0].StartTimeDT, "XCRISIS発生！", "皆で協力して攻略しよう！", RAID_LOCAL_PUSH_ID,
                new Dictionary<string, string>()
                {
                        { "raid_push", "true"}
                });
        }
    }

    private void RegisterLocalPushAgent()
    {
        if (!initializeFlag)
            return;

        List<ResRQuestList.QuestEx> agentQuestDataList = QuestData.GetRuntimeFreeAgentQuestDataList();
        if (agentQuestDataList == null || agentQuestDataList.Count <= 0)
            return;

        int id = AGENT_LOCAL_PUSH_ID;
        foreach (ResRQuestList.QuestEx agentQuestData in agentQuestDataList)
        {
            // Each agent quest gets the next consecutive ID and fires at its end time.
            this.RegisterPushNotification("Agent", agentQuestData.EndTimeDT, "派遣完了通知", "派遣が完了しました", id);
            id++;
        }
    }

    private void RegisterPushNotification(string pushName, DateTime scheduleDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
    {
        string outputLog = string.Format("*** [LocalPush {0}] time:{1}", pushName, scheduleDateTime.ToString());
        if (userData != null)
        {
            outputLog += string.Format(", userData:");
            foreach (KeyValuePair<string, string> data in userData)
            {
                outputLog += string.Format(" * [{0}=>{1}]", data.Key, data.Value);
            }
        }
        if (!string.IsNullOrEmpty(notificationProfile))
        {
            outputLog += string.Format(", profile:{0}", notificationProfile);
        }
        OutputLog(outputLog);

        // The log string only feeds OutputLog; the arguments reach the plugin unchanged, including
        // the default badge number of -1.
        UTNotifications.Manager.Instance.ScheduleNotification(scheduleDateTime, title, text, id, userData, notificationProfile, badgeNumber);
    }

    private DateTime GetACallNotPushNotifyStartTime()
    {
        // Puts the localized time of day on the first day of year 1 by parsing it after a fixed
        // date prefix. An empty or unparsable value gives the default DateTime, which is midnight
        // of that day.
        string acallNotPushNotifyStartTimeStr = Localization.Get("ACALL_NOT_PUSH_NOTIFY_START_TIME");
        if (string.IsNullOrEmpty(acallNotPushNotifyStartTimeStr))
            return new DateTime();

        DateTime returnTime;
        if (!DateTime.TryParse(string.Format("1/1/0001 {0}", acallNotPushNotifyStartTimeStr), out returnTime))
            return new DateTime();

        return returnTime;
    }

    private DateTime GetACallNotPushNotifyEndTime()
    {
        // Same parsing as the start bound, reading the end key.
        string acallNotPushNotifyEndTimeStr = Localization.Get("ACALL_NOT_PUSH_NOTIFY_END_TIME");
        if (string.IsNullOrEmpty(acallNotPushNotifyEndTimeStr))
            return new DateTime();

        DateTime returnTime;
        if (!DateTime.TryParse(string.Format("1/1/0001 {0}", acallNotPushNotifyEndTimeStr), out returnTime))
            return new DateTime();

        return returnTime;
    }

    private void CancelLocalPush()
    {
        if (!initializeFlag)
            return;

        UTNotifications.Manager.Instance.CancelAllNotifications();
    }

    void OnApplicationPause(bool pause)
    {
        //pause状態がOnだと、バックグラウンドに入っている
        if (pause)
        {
            // Cancelling everything before registering replaces the earlier set, so times reflect
            // the state at the moment the app goes to the background.
            CancelLocalPush();
            this.RegisterLocalPush();
        }
    }

    public void RemoveHelpUserData(ResDAcallHelp.AcallHelp helpUserData)
    {
        if (NetworkManager.ResponseCache == null)
        {
            return;
        }

        if (NetworkManager.ResponseCache.d_acall_help == null)
        {
            return;
        }

        // Disables the cached ACall help entry that matches help_info_id; when the cache or its
        // list is missing, nothing happens.
        NetworkManager.ResponseCache.d_acall_help.SetEnable(helpUserData.help_info_id, false);
    }

    bool debugPushACall = false;
    public void DebugPushACall()
    {
        // Only raises the flag; RegisterLocalPush schedules the test on the next pause.
        this.debugPushACall = true;
    }

    private void RegisterLocalPushDebug()
    {
        if (this.debugPushACall)
        {
            Dictionary<string, string> userData = new Dictionary<string, string>() {
                {  "acall_push", "true" },
                { "image_url", "url desu !!" },
            };

            // 通知するキャラクターのチェック
            TeamData team = HERONetwork.TeamInfo != null ? HERONetwork.TeamInfo.GetDataFromMain(State.CommandMain) : null;
            EquipData equip = team != null ? team.GetEquipDataFromPosition(Field.ComPosition) : null;
            ModelData model = equip != null ? equip.ModelData : null;
            string icon_name = model != null ? string.Format("c{0:D4}", model.CharacterCN) : "c0001";

            // Uses device local time instead of NetworkManager.ServerTime, and ID 1.
            DateTime now = DateTime.Now;
            now = now.Add(new TimeSpan(0, 0, 5)); // now + 5sec

            this.RegisterPushNotification("ACallTest", now, "ASSEMBLE CALL", "ACall Push Test", 1, userData);

            // Clearing the flag makes the test notification one-shot.
            this.debugPushACall = false;
        }
    }

    private void OutputLog(string log)
    {
    }
}
