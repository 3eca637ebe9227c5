/*
 * Draws one present row and runs the single-receive flow for it. Init fills the icon, the name
 * with its count and the remaining-deadline text from a present record, and rebinds the receive
 * button. A click goes through CallReceivePopUp for energy box space, then ReceiveSinglePresent
 * for deadline and item-cap checks, then ReceiveAPI for the server request. On success the row
 * asks the scroll view to drop the present through IndicateItem and lowers the list filter;
 * cancelling or failing also lowers it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using HERO;
using HERO.UI;

using HERO.Net;
using HERO.Net.Master;

public class PresentItemManager : UIBase
{
    const int receiveNum = 1;
    public HERO.Net.ResDPresent.Present Data { get; private set; }
    /// <summary>
    /// Runs again whenever the scroll view reuses this row for another present, so each widget set
    /// here is overwritten on every call.
    /// </summary>
    public void Init(HERO.Net.ResDPresent.Present ItemData)
    {
        Data      = new HERO.Net.ResDPresent.Present();
        Data = ItemData;

        GetComponentFromName<CommonIcon>("CommonIcon").ItemUpdate(Data.num);
        GetComponentFromName<Text>("@MessageText").text = Data.message;

        // 10 英雄魂 30 アイテム 50 エナジー
        if(ItemData.content_type == (int)Content_Type.Hero)
        {
            GetComponentFromName<CommonIcon>("CommonIcon").Init(Data.content_type, Data.content_cn);
            HERO.Net.Master.MstItem.Item tHero = MasterDataManager.Master.m_item.GetDataFromCN(Data.content_cn);
            // The count uses group separators, so 1234 is shown as "1,234" under a culture that
            // groups by thousands.
            GetComponentFromName<Text>("@PresentName").text = "英雄魂" + string.Format(" × {0:#,0}", Data.num);
        }
        else if(ItemData.content_type == (int)Content_Type.Energy)
        {
            GetComponentFromName<CommonIcon>("CommonIcon").Init(new EnergyData(Data.content_cn,Data.Level,Data.SkillLv));
            GetComponentFromName<Text>("@PresentName").text = 
                string.Format(MasterDataManager.Master.m_energy.GetGroupDataFromEnergyCN(ItemData.content_cn).name + " × {0:#,0}", Data.num);
            GetComponentFromName<CommonIcon>("CommonIcon").SetVisibleLevel(false);
        }
        else if(ItemData.content_type == (int)Content_Type.Item)
        {
            GetComponentFromName<CommonIcon>("CommonIcon").Init(Data.content_type, Data.content_cn);
            HERO.Net.Master.MstItem.Item tItem = MasterDataManager.Master.m_item.GetDataFromCN(Data.content_cn);
            GetComponentFromName<Text>("@PresentName").text = tItem.name + string.Format(" × {0:#,0}", Data.num);
        }

        //受け取り可能限界
        string LimitedString = GetLimitedTime(Data.limit_time);
        // GetLimitedTime returns an empty string only for a deadline more than 3600 days away, and
        // that is shown as no deadline.
        if(LimitedString == string.Empty)
        {
            GetComponentFromName<Text>("@LimitTime").text = "受け取り期限 : なし";
        }else
        {
            GetComponentFromName<Text>("@LimitTime").text = "受け取り期限 : あと" + LimitedString;
        }

        //受け取りボタン処理
        GetComponentFromName<ButtonEx>("@ReceiveButton").RemoveAllOnClickAction();
        // Existing actions are cleared first because the row is re-initialised on every page
        // change; otherwise one click would start several receives.
        GetComponentFromName<ButtonEx>("@ReceiveButton").AddOnClickAction(() => { CallReceivePopUp(); });
    }

    /// <summary>
    /// Returns only the largest whole unit left, truncated: 2 days 5 hours gives "2日", 3 hours 40
    /// minutes gives "3時間" and 45 minutes gives "45分". Under a minute left, or a deadline already
    /// passed, gives "0分".
    /// </summary>
    private string GetLimitedTime(string limit_time)
    {
        string LimitedTimeCalc = string.Empty;
        DateTime limitedTime = DateTime.Parse(limit_time);
        // Measured against NetworkManager.ServerTime, so the countdown follows server time and not
        // the device clock.
        System.TimeSpan timeSpan = limitedTime - NetworkManager.ServerTime;

        if (timeSpan.Days > 0)
        {
            //3600日を超える場合は期限なしと表示
            if(timeSpan.Days > 3600){
                LimitedTimeCalc = string.Empty;
            }else{
                int day = timeSpan.Days; LimitedTimeCalc = day.ToString() + "日"; 
            }
        }
        else if (timeSpan.Hours > 0)
        {
            int hours = timeSpan.Hours; LimitedTimeCalc = hours.ToString() + "時間"; 
        }
        else if (timeSpan.TotalSeconds > 0 )
        {
            LimitedTimeCalc = timeSpan.Minutes.ToString() + "分"; 
        }
        else
        {
            LimitedTimeCalc = "0分";
        }

        return LimitedTimeCalc;
    }

    private void CallReceivePopUp()
    {
        //エナジーのオーバーフローチェック
        if(Data.content_type == (int)Content_Type.Energy)
        {
            // The popup appears when the box would end up full or over its cap: with a cap of 100,
            // 95 held and 5 incoming, 100 <= 100 triggers it. Confirming continues to
            // ReceiveSinglePresent, and cancelling lowers the list filter.
            if( HERONetwork.UserData.BoxmaxEnergy <=
                HERONetwork.EnergyInfo.EnergyList.Count + Data.num)
            {				
				SEManager.Play("se103");
                PopupManager.Create<ReceivePopUp>("@ReceivePopUp")
                .Init_Over(Data.num, () => ReceiveSinglePresent(), () => { 
                        SEManager.Play("se102");
                        PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(false);
                });                
                return;
            }
        }

        ReceiveSinglePresent();
    }

    void ReceiveSinglePresent()
    {
		DateTime limitedTime;
        // A null limit_time skips the deadline check. An unreadable deadline restarts to the
        // title, and an expired one reloads the present scene because the shown list is stale.
        if (Data.limit_time != null)
        {
			if (!DateTime.TryParse(Data.limit_time, out limitedTime))
			{				
				SEManager.Play("se103");
				PopupManager.Create<PopupOK>("PopupOK").Init("不正なプレゼントデータです。\nタイトルに戻ります。",
				() => { SceneLoader_Reboot.Load(); });
				return;
			}
			else
			{
				if (limitedTime <= NetworkManager.ServerTime)
                {
					SEManager.Play("se103");
					PopupManager.Create<PopupOK>("PopupOK").Init("受け取り期限を過ぎています。\nプレゼントBOXを更新します。",
					() => { SceneLoader_Present.Load(); });
					return;
				}
			}
		}

        //先にプレゼントボックスを見えなくする．
        PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(true);

        //オーバーフロー時の破棄データ
        HERO.Net.ResDPresent.Present DisposalData = null;

        //アイテムのオーバーフローチェック
        int overflowCheck = 0;
        // Overflow compares current stock plus the incoming count with the master limit_num: a
        // limit of 99 with 95 held and 10 incoming gives 105 > 99, so the disposal popup is shown.
        // Energy and hero content are not checked here.
        if (Data.content_type == (int)Content_Type.Item)
        {
            overflowCheck = HERONetwork.ItemInfo.GetCountFromCN(Data.content_cn) + Data.num;
            HERO.Net.Master.MstItem.Item item = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(Data.content_cn);
            //上限値を超えていたら
            if (item.limit_num < overflowCheck)
            {
                // Cloned so the popup keeps the full incoming count while ReceiveAPI later lowers
                // Data.num.
                DisposalData = Data.Clone() as HERO.Net.ResDPresent.Present;
            }
        }

        //オーバーフローポップアップ
        if (DisposalData != null)
        {
            // Confirming sends the request with the disposal data; cancelling only lowers the
            // filter raised above.
            PopupManager.Create<ReceiveOnePopUp>("@Disposal_OnePopUp")
            .Init_Overflow_One(DisposalData, false,
            () => ReceiveAPI(DisposalData),
            () => { 
                PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(false); 
            });
        }
        else
        {
            ReceiveAPI();
        }
    }

    /// <summary>
    /// Sends one receive request for this row's present_id. The result handler is attached before
    /// ConnectBy starts the request.
    /// </summary>
    void ReceiveAPI(HERO.Net.ResDPresent.Present DisposalData = null)
    {
        SEManager.Play("se104");

        var present = new ReqPresentReceive.Present()
        {
            present_id = this.Data.present_id
        };

        ReqPresentReceive r = new ReqPresentReceive();
        r.present_list = new List<ReqPresentReceive.Present>();
        r.present_list.Add(present);


        //APIに接続
        r.OnFinishEvent += ((bool bError) =>
        {
            //Presentのメニューボタンの削除
            if (bError == false)
            {
                if (DisposalData != null)
                {
                    // The first overflow entry in the response is the discarded part, and the rest
                    // is what arrived: 10 incoming with 6 overflowing leaves 4, and 10 overflowing
                    // leaves 0.
                    Data.num = Data.num - NetworkManager.RecentResponseCache.r_overflow.Overflow[0].num;
                }
                // When nothing was kept, only the discard message is shown before the row is
                // removed.
                if (Data.num <= 0)
                {
                    PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp")
                            .Present_Init_Complete(DisposalData, "を破棄しました。", () =>

                            {
                                PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").IndicateItem(this.Data.present_id);
                                PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(false);
                            });
                    return;
                }

                // Shows what was received, then any discard message, and only when the last popup
                // closes removes the present from the list and redraws the page.
                PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp")
                            .Present_Init_Complete(Data, string.Empty, () =>
                            {
                                if (DisposalData != null)
                                {
                                    PopupManager.Create<ReceiveOnePopUp>("@Received_OnePopUp")
                                        .Present_Init_Complete(DisposalData, "を破棄しました。", () =>
                                        {
                                            PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").IndicateItem(this.Data.present_id);
                                            PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(false);

                                        });
                                }
                                else
                                {
                                    PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").IndicateItem(this.Data.present_id);
                                    PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(false);
                                }
                            });
            }
            else
            {
                // On failure the present stays listed, and lowering the filter lets the user try
                // again.
                Debug.LogError("present_id : " + this.Data.present_id.ToString() + "  うまくいきませんでした");
                PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(false);
            }
        });

        NetworkManager.ConnectBy(r);

    }
}
