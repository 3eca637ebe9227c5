/*
 * Displays one mission row and runs the reward claim for it. Init binds a MissionData record to
 * the icon, title, progress text and gauge, reward label and status images, and wires the receive
 * button only for achieved missions. A claim goes through ReceiveReward, which checks the deadline
 * and item overflow, then through ReceiveAPI, which sends the request. When the request finishes,
 * ReceiveAPI picks the row's next state, shows result popups through CreateReceivedPopup and asks
 * MissionScrollviewManager to update. receivedNum is written in ReceiveAPI's handler before
 * CreateReceivedPopup reads it, and FilterOn(true) at the start of a claim is matched by
 * FilterOn(false) on the cancel and completion paths.
 */
using HERO.Net;

using System;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net.Master;
using HERO;

public class MissionItemManager : UIBase
{
    #region プロパティ

    /// <summary>
    /// The record this row currently displays; CreateMissionItem.UpdateListRow reads it back when
    /// regrouping rows.
    /// </summary>
    public MissionData data { get; private set; }

    #endregion

    #region メンバー変数

    /// <summary>
    /// Values of r_mission.status; CreateMissionItem groups rows by these, and its ReLoad writes
    /// the literal 2 for Received.
    /// </summary>
    public const int NotAchieved = 0; //未達成
    public const int Achieved    = 1; //達成済み
    public const int Received    = 2; //受取済み

    /// <summary>
    /// Amount actually received in the last claim, the reward count minus any discarded overflow;
    /// set in ReceiveAPI's completion handler and shown by CreateReceivedPopup.
    /// </summary>
    int receivedNum;
    #endregion

    /// <summary>
    /// Can be called again on the same row to rebind it, as ReceiveAPI does with the next mission
    /// or the received record; progress 1234 of need_cnt 5000 shows as 1,234 / 5,000 with the gauge
    /// at 0.2468.
    /// </summary>
    public void Init(MissionData mission)
    {
        data = new MissionData();
        data = mission;

        //遷移先へのアイコン
        GetComponentFromName<CommonIcon>("CommonIcon").Init(mission.m_mission.content_type, mission.m_mission.content_cn, null);
        //ミッションテキスト
        GetComponentFromName<Text>("@MissionText").text = mission.m_mission.title;

        //達成率
        GetComponentFromName<Text>("@AchievementRateNum").text = (mission.r_mission.progress.ToString("#,0") + " / " + mission.m_mission.need_cnt.ToString("#,0"));
        //達成率ゲージ
        GetComponentFromName<Slider>("@AchievementRateGauge").value = (float)mission.r_mission.progress / (float)mission.m_mission.need_cnt;

        //報酬
        string reward_name = string.Empty;
        var    itemData    = false;
        // The reward name depends on content_type: Cha uses a fixed name and the unit 個, Item uses
        // the item master's name and unit, and LongItem uses the energy group name and hides the
        // icon's level; any other type leaves the name empty, giving just " × 5".
        switch ((RewardMaster.RewardT)mission.m_mission.content_type)
        {
        
        case RewardMaster.RewardT.Cha: //キャラなら
            reward_name = "英雄魂";

            GetComponentFromName<CommonIcon>("CommonIcon").ItemUpdate(mission.m_mission.num, "個");
            itemData    = true;
            break;
        case RewardMaster.RewardT.Item: //アイテムなら
            MstItem.Item item_master = MasterDataManager.Master.m_item.GetDataFromCN(mission.m_mission.content_cn);
            reward_name = item_master.name;

            GetComponentFromName<CommonIcon>("CommonIcon").ItemUpdate(mission.m_mission.num, item_master.unit);
            itemData    = true;
            break;
        case RewardMaster.RewardT.LongItem://ロングアイテムなら
            reward_name = MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(mission.m_mission.content_cn).name;;
            GetComponentFromName<CommonIcon>("CommonIcon").SetVisibleLevel(false);
            break;
        }
        // The count uses a thousands separator, so 1500 shows as × 1,500.
        GetComponentFromName<Text>("@RewardName").text = reward_name + $" × {mission.m_mission.num:#,0}";

        //達成状況により表示切替
        switch (mission.r_mission.status)
        {
        // Not achieved shows the not-achieved image; received shows the achieved image; in both
        // cases the button stays hidden.
        case NotAchieved:
            ChangeUI(true);
            break;
        case Achieved:
            // ChangeUI hides the button, so it is shown again at the end of this case after its
            // handler is replaced.
            ChangeUI(false);
            GetComponentFromName<ButtonEx>("@ReceiveButton").RemoveAllOnClickAction();
            // For a LongItem reward the box counts as full when one more would reach its maximum:
            // max 100 with 99 held gives 100 <= 100 and a warning popup, whose callback then calls
            // ReceiveReward.
            GetComponentFromName<ButtonEx>("@ReceiveButton").AddOnClickAction(() =>
                                                                              {
                                                                                  //ロングアイテムボックスorキャラボックスの空き容量あるか
                                                                                  if (data.m_mission.content_type == (int) RewardMaster.RewardT.LongItem
                                                                                   && (HERO.Net.HERONetwork.UserData.BoxmaxEnergy <= (HERO.Net.HERONetwork.EnergyInfo.EnergyList.Count + 1)))
                                                                                  {
                                                                                      SEManager.Play("se103");

                                                                                      //Popup
                                                                                      PopupManager.Create<ReceivePopUp>("@ReceivePopUp").Init_Over(1, () => ReceiveReward());
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      //報酬受け取り
                                                                                      ReceiveReward();
                                                                                  }
                                                                              });

            GetComponentFromName<ButtonEx>("@ReceiveButton").gameObject.SetActive(true);
            break;
        case Received: //受取済み
            ChangeUI(false);
            break;
        }
    }

    //達成状況により表示変更
    void ChangeUI(bool flg)
    {
        // flg true shows the not-achieved image and false the achieved image; the receive button
        // is hidden in both cases.
        GetComponentFromName<RectTransform>("@AchievedImage").gameObject.SetActive(!flg);
        GetComponentFromName<RectTransform>("@NotAchievedImage").gameObject.SetActive(flg);
        GetComponentFromName<ButtonEx>("@ReceiveButton").gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks run in order: deadline, then item overflow, then the request; the invalid-data and
    /// expired paths leave through a popup callback that loads another scene.
    /// </summary>
    void ReceiveReward()
    {
        //カウント増やしておく
        MissionScene.sInstance.FilterOn(true);

        //まだ期限内かどうか
        System.DateTime current;
        // A null end_time means no deadline and skips both deadline checks.
        if (data.m_mission.end_time != null){

            // An end_time that does not parse aborts the claim, and the popup's callback reboots
            // to the title.
            if (DateTime.TryParse(data.m_mission.end_time, out current) == false)
            {
                //不正なデータ
                SEManager.Play("se103");
                PopupManager.Create<PopupOK>("PopupOK").Init("不正なミッションデータです。\nタイトルに戻ります。",
                                                             () => {SceneLoader_Reboot.Load();});

                return;
            }

            // A deadline at or before the server time aborts the claim, and the popup's callback
            // reloads the mission scene to refresh the list.
            if (current <= NetworkManager.ServerTime)
            {
                //期限ギレ
                SEManager.Play("se103");
                PopupManager.Create<PopupOK>("PopupOK").Init("受け取り期限を過ぎているものがあります。\nミッションリストを更新します。",
                                                             () => {SceneLoader_Mission.Load();});
                
                return;
            }

        }

        //破棄可能かどうか
        ResDPresent.Present DisposalData = null;
        // Only Item rewards are checked for overflow: if the held count plus the reward is above
        // limit_num, the excess is discarded, so limit 999, held 990 and reward 20 give 1010 and
        // 11 to discard.
        if (data.m_mission.content_type == (int) RewardMaster.RewardT.Item)
        {
            int num = HERONetwork.ItemInfo.GetCountFromCN(data.m_mission.content_cn) + data.m_mission.num;
            var item_data = MasterDataManager.Master.m_item.GetDataFromCN(data.m_mission.content_cn);
            if (item_data.limit_num < num )
            {
                // The Present carries the reward's type and number with only the excess as num; it
                // is shown in the discard popup, whose cancel path calls FilterOn(false) and whose
                // accept path passes it to ReceiveAPI.
                ResDPresent.Present temp = new ResDPresent.Present();
                temp.content_type   = data.m_mission.content_type;
                temp.content_cn     = data.m_mission.content_cn;
                temp.message        = string.Empty;
                temp.num            = num - item_data.limit_num;

                DisposalData = temp;
            }
        }

        //オーバーフローするか
        if (DisposalData != null)
        {
            //破棄するかどうか
            PopupManager.Create<ReceiveOnePopUp>("@Disposal_OnePopUp").Init_Overflow_One(DisposalData, false,
                                                                                               () => ReceiveAPI(DisposalData),
                                                                                               () =>
            {
                //キャンセル
                MissionScene.sInstance.FilterOn(false);
            });
        }
        else
        {
            //APIに投げる
            ReceiveAPI();
        }
    }

    /// <summary>
    /// DisposalData is null when nothing overflows; it decides how receivedNum is computed and
    /// whether the discard popup is chained.
    /// </summary>
    private void ReceiveAPI(ResDPresent.Present DisposalData = null)
    {
        //賞品受取通信
        SEManager.Play("se104");

        // Claims this row's mission_cn; everything after runs in OnFinishEvent once the request
        // finishes, with bError true on failure.
        ReqMissionReceive api = new ReqMissionReceive();
        api.mission_cn = data.m_mission.mission_cn;

        api.OnFinishEvent += (bError) =>
                             {
                                 if (!bError)
                                 {
                                     MissionData copy_data = null;

                                     //本来の仕様は破棄自体が必要なくなるもの以外は次のミッションが降ってくる
                                     //繰り返しのみ　終了してid:10のfoodなら次に達成したらfood1が降ってくる
                                     //受け取り期限あるやつは下位降ってくる


                                     //Netのキャッシュから追加でmissionを取ってくる
                                     //ミッションが完了していたら(1)パッシブ増加ならミッションstatus:2にして
                                     //この画面から消す

                                     //ミッションリストにまだある場合
                                     foreach (var r_mission in NetworkManager.ResponseCache.r_mission_list.MissionLists)
                                     {
                                         //次のミッションが下に降ってくる処理
                                         if (r_mission.mission_cn != data.m_mission.mission_cn)
                                         {
                                             // The first cached mission with a different
                                             // mission_cn becomes the candidate next mission; it
                                             // is used only for Continue missions.
                                             MissionData temp = new MissionData();
                                             temp.m_mission = MasterDataManager.Master.m_mission.GetDataFromCN(r_mission.mission_cn);
                                             temp.r_mission = r_mission;

                                             copy_data = temp;

                                             break;
                                         }
                                     }

                                //オーバーフロー予備検査
                                if (DisposalData != null)
                                {
                                    // With overflow, the first overflow entry of the latest
                                    // response is subtracted, so a reward of 20 with 11 overflowed
                                    // leaves receivedNum 9; without overflow the whole reward
                                    // count is used.
                                    receivedNum = data.m_mission.num - NetworkManager.RecentResponseCache.r_overflow.Overflow[0].num;
                                }
                                else
                                {
                                    receivedNum = data.m_mission.num;
                                }

                                // Zero or less means everything was discarded: the row is updated
                                // as below, only the discard popup is shown, with -1 passed to
                                // NoticeIconCheck, and FilterOn(false) is called here because the
                                // return skips the call at the end of the handler.
                                if (receivedNum <= 0)
                                {

                                    //期限クリアならdestroy
                                    if (data.m_mission.type == (int) MissionConst.Type.Continue)
                                    {
                                        //新たな未達成ミッションあるかどうか
                                        if(copy_data != null)
                                        {
                                             // 更新
                                             Init(copy_data);
                                        }
                                        else
                                        {
                                            // 非表示：受け取り済みにする
                                            ChangeUI(false);
                                            // A Continue mission with no next mission removes its
                                            // row.
                                            Destroy(gameObject);
                                        }
                                    }
                                    else
                                    {
                                        // 非表示：受け取り済みにする
                                        ChangeUI(false);
                                        // Other mission types stay in the list and are rebound as
                                        // received.
                                        data.r_mission.status = Received;
                                        Init(data);
                                    }
                                    
                                    // Receivedポップアップ表示
                                    PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp").Present_Init_Complete(DisposalData, "を破棄しました。",
                                                                                                                     () => {
                                                                                                                        MissionScene.sInstance.NoticeIconCheck(data.m_mission.type, -1);
                                                                                                                     });

                                    //更新
                                    MissionScene.sInstance.GetComponentFromName<MissionScrollviewManager>("@MissionLists").UpdateList();

                                    //カウント減らす
                                    MissionScene.sInstance.FilterOn(false);
                                    return;
                                }

                                     //期限クリアならdestroy
                                     if (data.m_mission.type == (int) MissionConst.Type.Continue)
                                     {
                                         //新たな未達成ミッションあるかどうか
                                         if(copy_data != null)
                                         {
                                             //待機ミッションがあったときはデータの処理が変わるので0にしておく
                                             int achieve = 0;
                                             // achieve stays 0 when the next mission is already
                                             // achieved or received, and is -1 when it is not
                                             // achieved; the value reaches NoticeIconCheck after
                                             // the popups.
                                             if(copy_data.r_mission.status == NotAchieved)
                                             {
                                                 achieve = -1;
                                             }

                                             // The popup gets the received record before Init
                                             // switches data to the next mission; callbacks that
                                             // read data use whatever it holds when they run.
                                             CreateReceivedPopup(DisposalData, achieve);

                                             // 更新
                                             Init(copy_data);
                                         }
                                         else
                                         {
                                             CreateReceivedPopup(DisposalData);

                                             // 非表示：受け取り済みにする
                                             ChangeUI(false);
                                             Destroy(gameObject);
                                         }
                                     }
                                     else
                                     {
                                         CreateReceivedPopup(DisposalData);

                                         // 非表示：受け取り済みにする
                                         ChangeUI(false);
                                         // Marking the record Received and rebinding hides the
                                         // button and shows the achieved image.
                                         data.r_mission.status = Received;
                                         Init(data);
                                     }

                                     //リストアップデート
                                     MissionScene.sInstance.GetComponentFromName<MissionScrollviewManager>("@MissionLists").UpdateList();
                                     
                                 }
                                 else
                                 {
                                     // Failure only logs and leaves the row unchanged, so its
                                     // receive button is still there.
                                     Debug.LogError("mission_cn : " + api.mission_cn.ToString() + "  うまくいきませんでした");
                                 }

                                 //カウント減らす
                                 MissionScene.sInstance.FilterOn(false);
                             };

        NetworkManager.ConnectBy(api);
    }

    /// <summary>
    /// With discard data, the received popup's callback opens the discard popup and NoticeIconCheck
    /// runs after that; without it, NoticeIconCheck runs from the received popup's callback.
    /// </summary>
    private void CreateReceivedPopup(ResDPresent.Present DisposalData, int achieve = -1)
    {
        if (DisposalData != null)
        {
            PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp").Mission_Init_Complete(data, receivedNum,
                                                                                              () => {
                //オーバーフローデータがあるなら破棄表示
                PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp").Present_Init_Complete(DisposalData, "を破棄しました。",
                                                                                                 () => {
                                                                                                     MissionScene.sInstance.NoticeIconCheck(data.m_mission.type, achieve);
                                                                                                 });
            });
        }
        else
        {
            PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp").Mission_Init_Complete(data, receivedNum,
                                                                                             () => {
                                                                                                 MissionScene.sInstance.NoticeIconCheck(data.m_mission.type, achieve);
                                                                                             });
        }
    }
}
