/*
 * Runs the friend screen, which shows following and follower counts, flags new follows with notice
 * icons, and switches between the two lists. Awake sets the static instance, reads the stored
 * update times, copies the cached follow list, and wires the search button. Start gives that list
 * to the friend scroll view before ReLoadInfomation, because the counts are read from
 * CreateFriendItem.sInstance. After the fade-in, Start saves update times. Selecting a tab records
 * its current count and time, so a notice icon shows later only if the count has grown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using HERO.Net;
using static HERO.Net.HERONetwork;
using HERO.Net.Master;

public class FriendScene : UIBase
{
	/// <summary>
	/// Set in each Awake and never cleared here, so it points at the most recently awakened screen.
	/// </summary>
	public static FriendScene sInstance { get; private set; }		//ソートボタンが押されてもフレンド一覧画面を取得し直さなくてもいいようにシングルトン化

	public int following_count { get; set; }
	public int follower_count { get; set; }

	public const int Following = 1, Follower = 2, Friend = 3;

	private List<HERO.Net.ResRFollowList.FollowList> OriginList = new List<HERO.Net.ResRFollowList.FollowList>();    //最初に取得した一覧

    /// <summary>
    /// Keys into ObscuredPrefs for the last seen counts and update times.
    /// </summary>
    public string Follow_TabKey = "HERO2_Follow_Num", Follower_TabKey = "HERO2_Follower_Num";
    public string LastFollow_UpdateKey = "HERO2_Follow_Update";
    public string LastFollower_UpdateKey = "HERO2_Follower_Update";
    public string LastFollow_UpdateTime { get; private set; }
    public string LastFollower_UpdateTime { get; private set; }

    void Awake()
    {
        sInstance = this;


        // "First" is the default when nothing is saved, and Start uses it to detect that no
        // follower update time has been stored yet.
        LastFollow_UpdateTime   = ObscuredPrefs.GetString(LastFollow_UpdateKey, "First");
        LastFollower_UpdateTime = ObscuredPrefs.GetString(LastFollower_UpdateKey, "First");

        // Entries are copied into a new list, so OriginList does not change with the response
        // cache's array.
        for (int i = 0; i < NetworkManager.ResponseCache.r_follow_list.FollowListes.Length; i++)
        {
            OriginList.Add(NetworkManager.ResponseCache.r_follow_list.FollowListes[i]);
        }

        // ウインドウ フェードアウトやポップアップフェードアウト時に本当に消しているので、OnEnableで動かない。
        ButtonEx button = this.GetComponentFromName<ButtonEx>("@SearchPlayerButton", true);
        if (button != null)
        {
            button.AddOnClickAction(SearchPlayerButton_OnClick);
        }
    }
    // Use this for initialization
    System.Collections.IEnumerator Start()
    {
        // Init must come before ReLoadInfomation, because that method reads its counts from
        // CreateFriendItem.sInstance.
        this.GetComponentFromName<CreateFriendItem>("@FriendScrollView", true).Init(OriginList);
        ReLoadInfomation();

        // A notice icon appears when the saved count is below the current one; for example, a
        // stored 4 and a current 6 turn the icon on.
        if (ObscuredPrefs.GetInt(Follow_TabKey, 0) < following_count)
        {
            this.GetComponentFromName<Image>("@FollowingNoticeIcon", true).enabled = true;
        }
        if (ObscuredPrefs.GetInt(Follower_TabKey, 0) < follower_count)
            this.GetComponentFromName<Image>("@FollowerNoticeIcon", true).enabled = true;

        yield return FadeManager.FadeIn();

        // 未通知の人数を記録
        ObscuredPrefs.SetInt(LastFollow_UpdateTime, follower_count);
        // The following update time is written on every Start, but the follower time only when
        // none was stored yet.
        ObscuredPrefs.SetString(LastFollow_UpdateKey, NetworkManager.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"));
        if (LastFollower_UpdateTime == "First")
            ObscuredPrefs.SetString(LastFollower_UpdateKey, NetworkManager.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"));
        
        // Save writes the changes set above to storage in one step.
        ObscuredPrefs.Save();
    }

    public void ReLoadInfomation()
    {
        following_count = CreateFriendItem.sInstance.FollowList.Count;
        follower_count  = CreateFriendItem.sInstance.FollowerList.Count;

        // The following cap comes from master user data for the player's rank, while the follower
        // cap shown is the fixed 300.
        this.GetComponentFromName<Text>("@FollowingNum", true).text = following_count.ToString() + " / " + MasterDataManager.Master.m_user.GetDataFromCN(UserData.Rank).follow_max.ToString();
        this.GetComponentFromName<Text>("@FollowerNum", true).text  = follower_count.ToString() + " / 300";
        this.GetComponentFromName<Text>("@IDText", true).text       = UserData.UserId;

        // With no follows, the following notice icon is also turned off, even if Start turned it
        // on.
        if (following_count <= 0)
        {
            this.GetComponentFromName<RectTransform>("@NoFollowText", true).gameObject.SetActive(true);
            this.GetComponentFromName<Image>("@FollowingNoticeIcon", true).enabled = false;
        }
        else
            this.GetComponentFromName<RectTransform>("@NoFollowText", true).gameObject.SetActive(false);

        if (follower_count <= 0)
            this.GetComponentFromName<RectTransform>("@NoFollowerText", true).gameObject.SetActive(true);
        else
            this.GetComponentFromName<RectTransform>("@NoFollowerText", true).gameObject.SetActive(false);

        // The filter panel is hidden on every reload.
        this.GetComponentFromName<RectTransform>("@FriendFilter", true).gameObject.SetActive(false);
    }

    public void ToggleEffective(bool flg)
    {
        foreach (Toggle toggle in this.GetComponentFromName<RectTransform>("@TabIconview", true).gameObject.GetComponentsInChildren<Toggle>())
        {
            // Turns every toggle under the tab view on or off at once.
            toggle.enabled = flg;
        }
    }

    public void TabsOn_Click(string Tab_name)
    {
        // raycastTarget works as a "not handled yet" flag. The first call after a tab turns on
        // does the work and turns raycasts off, so repeated calls do nothing. A call while the tab
        // is off turns raycasts back on for the next selection.
        if (this.GetComponentFromName<Toggle>(Tab_name, true).isOn)
        {
            if (this.GetComponentFromName<Image>(Tab_name, true).raycastTarget)
            {
                this.GetComponentFromName<Image>(Tab_name, true).raycastTarget = false;
                SEManager.Play("se105");
                if (Tab_name == "@Following")
                {
                    // Saving the current count means the next Start shows the notice icon only if
                    // the count has grown since this tab was viewed.
                    ObscuredPrefs.SetInt(Follow_TabKey, following_count);
                    ObscuredPrefs.SetString(LastFollow_UpdateKey, NetworkManager.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    ObscuredPrefs.Save();

                    this.GetComponentFromName<Image>("@FollowingNoticeIcon", true).enabled = false;
                    this.GetComponentFromName<RectTransform>("@FollowingList", true).SetAsLastSibling();
                }
                else if (Tab_name == "@Follower")
                {
                    ObscuredPrefs.SetInt(Follower_TabKey, follower_count);
                    ObscuredPrefs.SetString(LastFollower_UpdateKey, NetworkManager.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    ObscuredPrefs.Save();
                    this.GetComponentFromName<Image>("@FollowerNoticeIcon", true).enabled = false;
                    this.GetComponentFromName<RectTransform>("@FollowerList", true).SetAsLastSibling();
                }
            }
        }
        else
            this.GetComponentFromName<Image>(Tab_name, true).raycastTarget = true;
    }
    
    public void SearchPlayerButton_OnClick()
    {
        SEManager.Play("se101");
        GameObject window;
        // The search popup is created under the object found by this scene's own name.
        window = InstantiatePrefab(this.GetComponentFromName<Transform>(this.name, true).gameObject, "@FriendSearchPopUp");
    }

    public void CloseFriendSceneButton_OnClick()
    {
        SEManager.Play("se102");
        // Closes the friend screen by unloading its scene loader.
        SceneLoader.Unload<SceneLoader_Friend>();
    }
}
