/*
 * Drives the mission scroll view. Init sends a bucket to the child list named after the type of
 * its first mission. The bulk-receive button collects every achieved row and merges rewards with
 * the same content id into new display entries. It asks for confirmation when energy rewards would
 * go past the box limit. Receiving sends one request per mission in turn, waits for
 * MissionScene.ReStart to rebuild the screen, then shows the merged rewards. The MissionScene
 * filter stays on from the press until there is nothing to receive, the popup is cancelled, a
 * request fails, or the sequence ends.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MissionScrollviewManager : UIBase
{
    public List<CreateMissionItem> ScrollViewScripts = new List<CreateMissionItem>();
    private static Action cus;

    public void Init(List<MissionData> mission_list)
    {
        // The child list is chosen from mission_list[0], so the list must not be empty;
        // MissionScene checks the count before calling.
        GetComponentFromName<CreateMissionItem>(CreateMissionItem.MissionType_name[mission_list[0].m_mission.type] + "MissionList").Init(mission_list);
    }
    public void ReLoadScrollView(int id)
    {
        // Both ReLoad and UpdateListRow act on the first CreateMissionItem found among the
        // children.
        GetComponentInChildren<CreateMissionItem>().ReLoad(id);
    }
    public void UpdateList()
    {
        GetComponentInChildren<CreateMissionItem>().UpdateListRow();
    }
    /// <summary>一括受取ボタンを押した時の処理</summary>
    public void CollectivelyButton_OnClick()
    {
        // 押せないようにする
        MissionScene.sInstance.FilterOn(true);

        // 一括受け取り可能なミッションのリストを格納
        List<MissionData> ReceiveList = new List<MissionData>();
        // Each achieved row under the content is collected, and each is renamed to its index in
        // ReceiveList.
        foreach (MissionItemManager select_missionItem in GetComponentFromName<RectTransform>("@MissionContent").gameObject.GetComponentsInChildren<MissionItemManager>())
        {
            if (select_missionItem.data.r_mission.status != MissionItemManager.Achieved) continue;
            select_missionItem.GetComponent<RectTransform>().gameObject.name = ReceiveList.Count.ToString();
            ReceiveList.Add(select_missionItem.data);
        }
        // Nothing is achieved, so the filter is removed and no request is sent.
        if (ReceiveList.Count == 0)
        {
            MissionScene.sInstance.FilterOn(false);
            return;
        }

        // 最初に追加されるミッションを格納しているリスト
        var NotDuplicationList = new List<int>(ReceiveList.Count);
        // ソートしたリスト
        var SortedList = new List<MissionData>();

        // Counts missions whose reward is energy, not the amount of energy, and this count is what
        // the box-limit check uses.
        int EnergyMissionNum = 0;
        for (int i = 0; i < ReceiveList.Count; i++)
        {
            if (ReceiveList[i].m_mission.content_type == (int)ContentKind.energy) 
            {
                ++EnergyMissionNum;
            }

            // 重複している場合、リストに加算
            if (NotDuplicationList.Contains(ReceiveList[i].m_mission.content_cn))
            {
                // Adds the count into the first entry's copy of the reward; with rewards A:2, A:3
                // it shows A:5.
                SortedList.Find(align => align.m_mission.content_cn == ReceiveList[i].m_mission.content_cn).m_mission.num += ReceiveList[i].m_mission.num;
            }
            else
            {
                // 重複していない場合、最初に追加されるリストに入れる
                NotDuplicationList.Add(ReceiveList[i].m_mission.content_cn);

                // 実際にdataを格納するリスト
                var data = new MissionData
                {
                    m_mission = ReceiveList[i].m_mission.Clone(),
                    r_mission = ReceiveList[i].r_mission,
                };
                // A merged entry keeps the r_mission of the first mission with that content id,
                // and later duplicates only add to its num.
                SortedList.Add(data);
            }
        }

        // The check passes with no energy missions, or when the current energy count plus the
        // energy mission count fits the box. For example, 97 + 3 against a maximum of 100 receives
        // at once, while 98 + 3 opens the confirmation popup.
        if (EnergyMissionNum == 0 ||
            ((HERONetwork.EnergyInfo.EnergyList.Count + EnergyMissionNum) <= HERONetwork.UserData.BoxmaxEnergy))
        {
            ReceiveMultipleReward(ReceiveList, SortedList);
        }
        else
        {
            // スタミナがいっぱいになりますがよろしいですか？
            PopupManager.Create<ReceivePopUp>("@ReceivePopUp").
                Init_Over(SortedList.Count, () => { ReceiveMultipleReward(ReceiveList, SortedList); }, () => { MissionScene.sInstance.FilterOn(false); }); 
        }
        return;
    }

    private void ReceiveMultipleReward(List<MissionData> receive_list, List<MissionData> sorted_list)
    {
        // The request sequence runs as a coroutine on this component.
        StartCoroutine(ReceiveMultipleAPI(receive_list, sorted_list));
    }

    /// <summary>
    /// The mission API takes one mission at a time, so each is sent in turn; an error stops the
    /// rest. Then the screen is rebuilt and the merged rewards are shown.
    /// </summary>
    private IEnumerator ReceiveMultipleAPI(List<MissionData> receive_list, List<MissionData> sorted_list)
    {
        //賞品受取通信
        SEManager.Play("se104");

        // Sends receive_list rather than sorted_list, so every mission goes out even when its
        // reward was merged for display.
        foreach (var data in receive_list)
        {
            bool? isError = null;
            ReqMissionReceive api = new ReqMissionReceive();
            api.mission_cn = data.m_mission.mission_cn;
            api.OnFinishEvent += (bError) => isError = bError;
            NetworkManager.ConnectBy(api);
            // A null isError means no answer yet; the loop waits for the finish callback itself,
            // unlike ReStart, which polls IsExec.
            while (isError == null)
            {
                yield return null;
            }
            if (isError == true)
            {
                // On an error the remaining missions are not sent, missions sent before it are not
                // undone, and the screen is not rebuilt.
                MissionScene.sInstance.FilterOn(false);
                yield break;
            }
        }

        //更新
        yield return MissionScene.sInstance.StartCoroutine(MissionScene.sInstance.ReStart());
        MissionScene.sInstance.FilterOn(false);

        // Receivedポップアップ表示
        PopupManager.Create<ReceivePopUp>("@ReceivedPopUp").Mission_Init_Complete(sorted_list);
    }
}
