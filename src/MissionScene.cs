/*
 * Shows the mission screen. Awake pairs each cached server mission entry with its master record,
 * skipping type-3 entries whose status is ClearEnd. Start then splits these by master type into
 * daily, weekly, continue and limited lists, fills the scroll view and the tab for each non-empty
 * list, fades in, and plays the mission tutorial if it has not been cleared. ReStart rebuilds the
 * screen after a fresh mission-info request: it destroys the existing rows, reads the recent
 * response cache and repeats the same split. The static sInstance is how other components turn the
 * input filter on and off, update tab notice icons and start the reload.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MissionScene : UIBase
{
    // Alpha action progress flag 
    public bool init_end = false;

    // Flag to ensure cancel sound only plays once in return animation 
    private bool PlayedSE = false;

    // Store entire mission 
    public List<MissionData> MissionList = new List<MissionData>();

    /// <summary>
    /// Per-type buckets filled from MissionList. Start only adds to them, so it relies on them
    /// being empty at that point; ReStart clears them before refilling.
    /// </summary>
    public List<MissionData> DailyList = new List<MissionData>();
    public List<MissionData> WeeklyList = new List<MissionData>();
    public List<MissionData> ContinueList = new List<MissionData>();
    public List<MissionData> LimitedList = new List<MissionData>();

    private int list_No = 1;

    private void Awake()
    {
        // Set in Awake so other components can reach this scene from their own Start; a later
        // instance replaces it.
        sInstance = this;
        PlayedSE = false;
        // Reads ResponseCache here, while ReStart reads RecentResponseCache.
        for (int i = 0; i < NetworkManager.ResponseCache.r_mission_list.MissionLists.Length; i++)
        {
            MissionData list_data = new MissionData()
            {
                m_mission = MasterDataManager.Master.m_mission.GetDataFromCN(
                NetworkManager.ResponseCache.r_mission_list.MissionLists[i].mission_cn),
                r_mission = NetworkManager.ResponseCache.r_mission_list.MissionLists[i],
            };

            // Not put achievement completion in list
            if (list_data.m_mission.type == 3 && list_data.r_mission.status == (int)MissionData.Type.ClearEnd)
            {
                continue;
            }

            MissionList.Add(list_data);
        }
    }

    /// <summary>
    /// The current mission scene instance, assigned in Awake.
    /// </summary>
    public static MissionScene sInstance { get; private set; }

    private IEnumerator Start()
    {
        foreach (var data in MissionList)
        {
            // A type matching none of the four cases stays in MissionList but is added to no
            // bucket, so it shows in no tab.
            switch (data.m_mission.type)
            {
                case (int)MissionType.Daily:
                    DailyList.Add(data);
                    break;

                case (int)MissionType.Weekly:
                    WeeklyList.Add(data);
                    break;

                case (int)MissionType.Continue:
                    ContinueList.Add(data);
                    break;

                case (int)MissionType.Limited:
                    LimitedList.Add(data);
                    break;

                default: break;
            }
        }

        // The count guards matter because MissionScrollviewManager.Init reads mission_list[0],
        // which throws on an empty list.
        if (0 < DailyList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(DailyList);
            GetComponentFromName<TabIconManager>("@DailyTab").Mission_Init(DailyList);
            
        }
        if (0 < WeeklyList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(WeeklyList);
            GetComponentFromName<TabIconManager>("@WeeklyTab").Mission_Init(WeeklyList);
        }
        if (0 < ContinueList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(ContinueList);
            GetComponentFromName<TabIconManager>("@ContinueTab").Mission_Init(ContinueList);
        }
        if (0 < LimitedList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(LimitedList);
            GetComponentFromName<TabIconManager>("@LimitedTab").Mission_Init(LimitedList);
        }

        // Set once the lists and tabs are built, before the fade-in starts.
        init_end = true;

        // フェードインの完了を待つ
        yield return FadeManager.FadeIn(0.3f);

        // チュートリアルがクリアされているか
        if (!TutorialManager.IsClear(Tutorial.Mission))
        {
            TutorialManager.Play(Tutorial.Mission);
        }
    }

    public void NoticeIconCheck(int type, int num)
    {
        // The tab object's name is the MissionType_name entry for the given type followed by
        // "Tab".
        GetComponentFromName<TabIconManager>(CreateMissionItem.MissionType_name[type] + "Tab").NoticeIconCheck(num);
    }

    public void FilterOn(bool flg)
    {
        // Shows or hides the filter object; the bulk-receive flow keeps it on while its requests
        // are running.
        GetComponentFromName<RectTransform>("@MissionFilter").gameObject.SetActive(flg);
    }

    /// <summary>ミッション画面を閉じるボタンを押した時の処理</summary>
    public void CloseMissionSceneButton_OnClick()
    {
        // PlayedSE is reset only in Awake, so repeated close presses play the cancel sound once.
        if (!PlayedSE)
        {
            // キャンセルSEを鳴らす
            SEManager.Play("se102");
        }
        PlayedSE = true;
        HomeIconManager.ReReqHomeInfo("Mission");
    }

    public IEnumerator ReStart()
    {
        // Rebuilds the screen after a receive. It is run by MissionScrollviewManager, which waits
        // for it to finish before showing the received popup.
        bool isError = false;
        ReqMissionInfo api = new ReqMissionInfo();
        api.OnFinishEvent += (bError) =>
        {
            isError = bError;
            return;
        };
        NetworkManager.ConnectBy(api);

        // Waits until the network manager reports it is idle, instead of waiting for the finish
        // callback.
        while (NetworkManager.IsExec == true)
        {
            yield return null;
        }

        // Collects the existing rows, including inactive ones, and destroys them one per frame so
        // new rows are not added next to the old ones.
        var missionList = GetComponentFromName<RectTransform>("@MissionLists", true).GetComponentsInChildren<MissionItemManager>();
        foreach(var obj in missionList)
        {
            Destroy(obj.gameObject);
            yield return null;
        }
        MissionList.Clear();
        // RecentResponseCache holds the response to the request sent above; entries are filtered
        // the same way Awake filters them.
        for (int i = 0; i < NetworkManager.RecentResponseCache.r_mission_list.MissionLists.Length; i++)
        {
            MissionData list_data = new MissionData()
            {
                m_mission = MasterDataManager.Master.m_mission.GetDataFromCN(
                NetworkManager.RecentResponseCache.r_mission_list.MissionLists[i].mission_cn),
                r_mission = NetworkManager.RecentResponseCache.r_mission_list.MissionLists[i],
            };

            // 実績達成済み情報は格納したくない
            if (list_data.m_mission.type == 3 && list_data.r_mission.status == (int)MissionData.Type.ClearEnd)
            {
                continue;
            }

            MissionList.Add(list_data);
        }

        // Cleared before refilling; otherwise missions from the previous pass would appear twice.
        DailyList.Clear();
        WeeklyList.Clear();
        ContinueList.Clear();
        LimitedList.Clear();
        foreach (var data in MissionList)
        {
            switch (data.m_mission.type)
            {
                case (int)MissionType.Daily:
                    DailyList.Add(data);
                    break;

                case (int)MissionType.Weekly:
                    WeeklyList.Add(data);
                    break;

                case (int)MissionType.Continue:
                    ContinueList.Add(data);
                    break;

                case (int)MissionType.Limited:
                    LimitedList.Add(data);
                    break;

                default: break;
            }
        }

        // Same per-bucket refresh as in Start, with the same guard against empty lists.
        if (0 < DailyList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(DailyList);
            GetComponentFromName<TabIconManager>("@DailyTab").Mission_Init(DailyList);

        }
        if (0 < WeeklyList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(WeeklyList);
            GetComponentFromName<TabIconManager>("@WeeklyTab").Mission_Init(WeeklyList);
        }
        if (0 < ContinueList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(ContinueList);
            GetComponentFromName<TabIconManager>("@ContinueTab").Mission_Init(ContinueList);
        }
        if (0 < LimitedList.Count)
        {
            GetComponentFromName<MissionScrollviewManager>("@MissionLists").Init(LimitedList);
            GetComponentFromName<TabIconManager>("@LimitedTab").Mission_Init(LimitedList);
        }
    }
}
