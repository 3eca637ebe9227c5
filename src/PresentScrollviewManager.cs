/*
 * Pages PresentScene.PresentList through a fixed pool of PresentItemManager rows under
 * @PresentContent, ten per page, and runs the bulk receive. The paging state lives in
 * PresentScene: PageNo and CreateEndListCount, the index just past the last present drawn. Each
 * page change or removal refills rows from a start index, hides the spare rows, resets the scroll
 * to the top and calls SetInfomation. Bulk receive takes the presents of the currently active
 * rows, merges them, checks energy space, deadlines and item caps, sends one request, shows the
 * result popups and lets ReceivedProcess redraw. FilterSwitch shows or hides @ReceiveFilter while
 * popups or requests are pending.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.UI;

 
using System;
using System.Collections;
using System.Collections.Generic;
 
using HERO.Net;

public class PresentScrollviewManager : UIBase
{
    void Awake()
    {
        // The button is optional; when it is absent, bulk receive is not wired from here.
        var bottom = GetComponentFromName<ButtonEx>("@CollectivelyButton");
        if (bottom != null)
        {
            bottom.AddOnClickAction(CollectivelyButton_OnClick);
        }
    }

    public void ChangeRightPageButton_OnClick()
    {
        SEManager.Play("se105");

        // Continues from the end of the current page. GetComponentsInChildren without true returns
        // only active rows, so rows hidden on a shorter page stay hidden. With 25 presents, page 1
        // ends at 10, the first click fills 10–19, and the next fills 20–24 and hides the other
        // five rows.
        int count = PresentScene.sInstance.CreateEndListCount;
        foreach (var data in GetComponentFromName<RectTransform>("@PresentContent").gameObject.GetComponentsInChildren<PresentItemManager>())
        {
            if (count < PresentScene.sInstance.PresentList.Count)
            {
                data.Init(PresentScene.sInstance.PresentList[count]);
                count++;
            }
            else
            {
				data.GetComponent<RectTransform>().gameObject.SetActive(false);
            }

        }
        GetComponentFromName<ScrollRect>("@PresentList").verticalNormalizedPosition = 1.0f;

        PresentScene.sInstance.CreateEndListCount = count;
        //ページ数情報修正
        PresentScene.sInstance.PageNo += 1;
        PresentScene.sInstance.SetInfomation();



    }

    public void ChangeLeftPageButton_OnClick()
    {
        SEManager.Play("se105");

        int count = 0;

        // Derives the start of the previous page from the end of the current one. An end of 20 (a
        // full page 2) gives 0. An end of 25 (page 3 holding five) gives 25 / 10 * 10 - 10 = 10.
        // An end of 30 (a full page 3) gives (30 - 20) / 10 * 10 = 10.
        if (PresentScene.sInstance.CreateEndListCount - 20 <= 0)
        {
            count = 0;
        } 
        else if (PresentScene.sInstance.CreateEndListCount % 10 != 0)
        {
            count = (PresentScene.sInstance.CreateEndListCount / 10 * 10) - 10;
        } 
        else 
        {
            count = ((PresentScene.sInstance.CreateEndListCount - 20) / 10 * 10);
        }

        count = Math.Abs(count);

        // Includes inactive rows and reactivates them, because the earlier page is full even when
        // the current one was short.
        var itemList = GetComponentFromName<RectTransform>("@PresentContent").gameObject.GetComponentsInChildren<PresentItemManager>(true);
        foreach (var data in itemList)
        {
            if (count < PresentScene.sInstance.PresentList.Count)
            {
                data.Init(PresentScene.sInstance.PresentList[count]);
                data.GetComponent<RectTransform>().gameObject.SetActive(true);
                count++;
            }
            else
            {
				data.GetComponent<RectTransform>().gameObject.SetActive(false);
            }
        }

        GetComponentFromName<ScrollRect>("@PresentList").verticalNormalizedPosition = 1.0f;

        PresentScene.sInstance.CreateEndListCount = count;

        //ページ数情報修正
        PresentScene.sInstance.PageNo -= 1;
        PresentScene.sInstance.SetInfomation();
    }

    /// <summary>
    /// Called after a single receive: removes the present, then refills the active rows from the
    /// start of the current page, so later presents shift up into the gap.
    /// </summary>
    public void IndicateItem(int id)
    {
        PresentScene.sInstance.RemoveElement(id);

        int old = 10 * (PresentScene.sInstance.PageNo - 1);
        int count = old;
        var itemList = GetComponentFromName<RectTransform>("@PresentContent").gameObject.GetComponentsInChildren<PresentItemManager>();
        foreach (var data in itemList)
        {
            if (count < PresentScene.sInstance.PresentList.Count)
            {
                data.Init(PresentScene.sInstance.PresentList[count]);
                count++;
            }
            else
            {
				data.GetComponent<RectTransform>().gameObject.SetActive(false);
            }
        }
        PresentScene.sInstance.CreateEndListCount = count;

        // With 21 presents and the only one on page 3 removed, 20 remain; count stays at old = 20
        // and that row is hidden. The end is then set to 30, and ChangeLeftPageButton_OnClick
        // computes start 10 and shows page 2.
        if(1 < PresentScene.sInstance.PageNo && old == count ) 
        {
            // The left button counts back from the end of the current page, which for the emptied
            // page is its full end, not its start.
            PresentScene.sInstance.CreateEndListCount = old + 10;
            ChangeLeftPageButton_OnClick();
        }
        else{
            // Otherwise the page stays put and only the labels and buttons refresh; rows left
            // without data were hidden above.
            PresentScene.sInstance.SetInfomation();
        }
    }

    public void CollectivelyButton_OnClick()
    {
        // The filter goes up first so the list cannot be used while popups are open; each cancel
        // path below lowers it again.
        FilterSwitch(true);

        bool EnergyCheck = false;
        List<HERO.Net.ResDPresent.Present> ReceiveList = new List<HERO.Net.ResDPresent.Present>();

        //ReceiveListを作成
        foreach (var data in GetComponentFromName<RectTransform>("@PresentContent").gameObject.GetComponentsInChildren<PresentItemManager>())
        {
            // Only active rows are collected, so bulk receive covers just the current page. Each
            // row object is renamed to its position in ReceiveList.
            data.GetComponent<RectTransform>().gameObject.name = ReceiveList.Count.ToString();
            ReceiveList.Add(data.Data);
        }

        //ReceiveListを整理
        List<int> checkArray = new List<int>(ReceiveList.Count);
        List<HERO.Net.ResDPresent.Present> SortedList = new List<HERO.Net.ResDPresent.Present>();
        int tNum = 0;
        // Builds SortedList with one clone per content type and content_cn and sums their counts,
        // so items of cn 5 counted 3 and 4 become one entry of 7. Cloning keeps the summing away
        // from the rows' own data, and ReceiveList stays unmerged for the request.
        for (int i = 0; i < ReceiveList.Count; i++)
        {
            // Merged by content type and content_cn, since types share cns (e.g. hero souls and
            // hero coins are both cn 1).
            var same = SortedList.Find(a => a.content_type == ReceiveList[i].content_type && a.content_cn == ReceiveList[i].content_cn);
            if (same != null)
            {
                same.num += ReceiveList[i].num;
            }
            else
            {
                checkArray.Add(ReceiveList[i].content_cn);
                SortedList.Add(ReceiveList[i].Clone() as HERO.Net.ResDPresent.Present);

            }

            //エナジーオーバーフローチェック用
            if (ReceiveList[i].content_type == (int)Content_Type.Energy)
            {
                // Energy counts are totalled over all collected presents for the box-space check.
                tNum += ReceiveList[i].num;
                EnergyCheck = true;
            }
        }

        //エナジーポップ表示
        if( EnergyCheck && HERONetwork.UserData.BoxmaxEnergy <=
             HERONetwork.EnergyInfo.EnergyList.Count + tNum )
        {
			// Same rule as a single receive: if the cap is at most held plus tNum, the user is
			// asked first. Confirming leads on to the normal confirmation list.
			SEManager.Play("se103");
            PopupManager.Create<ReceivePopUp>("@ReceivePopUp")
                       .Init_Over(tNum, () =>
            {
                PopupManager.Create<ReceivePopUp>("@ReceivedPopUp")
                            .Present_Init_Check(SortedList, () =>
                            {
								SEManager.Play("se104");
                                ReceiveMultiplePresent(ReceiveList, SortedList);
                            }, () =>
                            {
                                FilterSwitch(false);

                            });
            }, () =>
            {
                  FilterSwitch(false);
            });
            return;
        }

		// Without an energy risk, goes straight to the confirmation list of merged presents.
		SEManager.Play("se101");
        PopupManager.Create<ReceivePopUp>("@ReceivedPopUp")
                    .Present_Init_Check(SortedList, () =>
                    {
						SEManager.Play("se104");
                        ReceiveMultiplePresent(ReceiveList, SortedList);

                    }, () =>
                    {
                        FilterSwitch(false);
                    });
    }

    /// <summary>
    /// Checks the deadline of every collected present before any request is sent. One unreadable
    /// deadline restarts to the title, and one expired present reloads the present scene; a null
    /// limit_time passes.
    /// </summary>
    void ReceiveMultiplePresent(List<HERO.Net.ResDPresent.Present> receive_list, List<HERO.Net.ResDPresent.Present> sorted_list)
    {

        foreach (var data in receive_list)
        {
            var limited = DateTime.MinValue;

            if(data.limit_time != null)
            {
                if( !DateTime.TryParse(data.limit_time, out limited) )
                {
					PopupManager.Create<PopupOK>("PopupOK").Init("不正なプレゼントデータがあります。\nタイトルに戻ります。", () => { SceneLoader_Reboot.Load(); }); 
					return;
                }
                else
                {
					if(limited <= NetworkManager.ServerTime)
                    {
						PopupManager.Create<PopupOK>("PopupOK").Init("受け取り期限を過ぎているものがあります。\nプレゼントBOXを更新します。",()=>{SceneLoader_Present.Load();});
						return;
					}
                }
            }
        }

        //アイテムのオーバーフロー確認
        var DisposalData = new List<HERO.Net.ResDPresent.Present>();
        int overflowCheck = 0;
        // Caps are checked on merged totals: two presents of 60 each against a limit of 99 with
        // none held give 120 > 99 and are flagged, although each alone would fit. Only item
        // content is checked.
        foreach (var data in sorted_list)
        {
            //アイテムのみ確認
            if (data.content_type == (int)Content_Type.Item)
            {
                overflowCheck = HERONetwork.ItemInfo.GetCountFromCN(data.content_cn) + data.num;
                HERO.Net.Master.MstItem.Item item = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(data.content_cn);
                //上限値を超えていたら
                if (item.limit_num < overflowCheck)
                {
                    DisposalData.Add(data.Clone() as HERO.Net.ResDPresent.Present);
                }
            }
        }

        //オーバーフローした時のポップアップ表示
        if (0 < DisposalData.Count)
        {
            // Confirming sends the request with the disposal list; cancelling lowers the filter.
            PopupManager.Create<ReceivePopUp>("@DisposalPopUp").Init_Overflow(DisposalData, false,
            () => ReceiveAPI(receive_list, sorted_list, DisposalData),
            () => {
                PresentScene.sInstance.GetComponentFromName<PresentScrollviewManager>("@PrersentScrollview").FilterSwitch(false); 
            });
        }
        else
        {
            ReceiveAPI(receive_list, sorted_list);
        }
    }

    /// <summary>
    /// Sends one request naming the present_id of every collected present, taken from the unmerged
    /// list.
    /// </summary>
    void ReceiveAPI(List<HERO.Net.ResDPresent.Present> receive_list, List<HERO.Net.ResDPresent.Present>  sorted_list, List<HERO.Net.ResDPresent.Present>  DisposalList = null)
    {
        //パラメータ作成
        var r = new ReqPresentReceive();
        r.present_list = new List<ReqPresentReceive.Present>();
		for (int i = 0; i < receive_list.Count; i++)
        {
            var present = new ReqPresentReceive.Present()
            {
                present_id = receive_list[i].present_id
            };
            r.present_list.Add(present);
        }

        //APIに接続
        r.OnFinishEvent += ((bool bError) =>
        {
            //Presentのメニューボタンの削除
            if (bError == false)
            {
                //オーバーフローしたプレゼントの計算
                if(DisposalList != null)
                {
                    // Each overflow entry is subtracted from the merged entry with the same
                    // content type and content_cn.
                    foreach(ResROverflow.OverflowData overflow in NetworkManager.RecentResponseCache.r_overflow.Overflow)
                    {
                        // Only the first matching merged entry is reduced, and then the search
                        // stops.
                        foreach(var sorted in sorted_list)
                        {
                            if ( sorted.content_type == overflow.content_type && sorted.content_cn == overflow.content_cn)
                            {
                                sorted.num = sorted.num - overflow.num;
                                break;
                            }
                        }
                    }
                    // Entries whose whole count was discarded are dropped, so the received popup
                    // lists only what arrived: a merged 7 with 7 overflowing reaches 0 and is
                    // removed.
                    sorted_list.RemoveAll(a => a.num <= 0);
                }

                //成功ポップとページのリロード方法が変わるので
                if (0 < sorted_list.Count)
                {
                    // Shows the received presents first, then any discard message, and redraws the
                    // page only when the last popup closes. If everything was discarded, only the
                    // discard message is shown.
                    PopupManager.Create<ReceivePopUp>("@ReceivedPopUp")
                            .Present_Init_Complete(sorted_list, string.Empty, () =>
                             {
                                 if (DisposalList != null)
                                 {
                                     PopupManager.Create<ReceivePopUp>("@ReceivedPopUp")
                                                .Present_Init_Complete(DisposalList, "を廃棄しました。", () => 
                                                {
                                                    ReceivedProcess(receive_list);
                                                });
                                 }
                                 else {
                                     ReceivedProcess(receive_list);
                                 }
                             });
                }
                else if(DisposalList != null)
                {
                    PopupManager.Create<ReceivePopUp>("@ReceivedPopUp")
                                .Present_Init_Complete(DisposalList, "を廃棄しました。", () =>
                                {
                                    ReceivedProcess(receive_list);
                                });
                }

            }
            else
            {
                // On error nothing is removed from the list, and lowering the filter lets the user
                // try again.
                Debug.LogError("うまくいきませんでした");
                FilterSwitch(false);
            }
        });

        NetworkManager.ConnectBy(r);

    }

    /// <summary>
    /// Removes the received presents, lowers CreateEndListCount by their number and picks old, the
    /// start index of the page to show. It then refills every row, inactive ones included, from
    /// that index.
    /// </summary>
    void ReceivedProcess(List<HERO.Net.ResDPresent.Present>  receive_list)
    {
        int count = 0;
        int old = 0;

        if (PresentScene.sInstance.PageNo < PresentScene.sInstance.MaxPageNum())
        {
            // Not on the last page, so the current page stays: an end of 20 on page 2 gives 20 %
            // 10 == 0, so old = (2 - 1) * 10 = 10, and the presents after the removed ones shift
            // up into it.
            old = Math.Abs(PresentScene.sInstance.CreateEndListCount) / 10 * 10;
            //軸移動計算式
            if (PresentScene.sInstance.CreateEndListCount % 10 == 0)
            {
                old = ((Math.Abs(PresentScene.sInstance.CreateEndListCount / 10) - 1) * 10);
            }
            for (count = 0; count < receive_list.Count; count++)
            {
                PresentScene.sInstance.RemoveElement(receive_list[count].present_id);
            }

            for (count = 0; count < receive_list.Count; count++)
            {
                PresentScene.sInstance.CreateEndListCount -= 1;
            }

        }
        else
        {
            for (count = 0; count < receive_list.Count; count++)
            {
                PresentScene.sInstance.RemoveElement(receive_list[count].present_id);
            }

            for (count = 0; count < receive_list.Count; count++)
            {
                PresentScene.sInstance.CreateEndListCount -= 1;
            }
            // On the last page the whole page was received, so the view steps back. Page 3 ending
            // at 25 with 5 received leaves an end of 20 and old = 20; since 20 % 10 == 0 and old
            // is not 0, old becomes (2 - 1) * 10 = 10 and PageNo drops to 2.
            old = (PresentScene.sInstance.CreateEndListCount / 10 * 10);
            if (old != 0 && PresentScene.sInstance.CreateEndListCount % 10 == 0)
            {
                old = (Math.Abs(Math.Abs(PresentScene.sInstance.CreateEndListCount / 10) - 1) * 10);
            }
            PresentScene.sInstance.PageNo -= 1;
        }

        var itemList = GetComponentFromName<RectTransform>("@PresentContent").gameObject.GetComponentsInChildren<PresentItemManager>(true);
        foreach (var data in itemList)
        {
            // When the list is empty, every row is hidden.
            if (0 == PresentScene.sInstance.PresentList.Count)
            {
                data.gameObject.SetActive(false);
            } 
            else if (old < PresentScene.sInstance.PresentList.Count)
            {
                data.Init(PresentScene.sInstance.PresentList[old]);
                data.GetComponent<RectTransform>().gameObject.SetActive(true);
                old++;
            }
            else
            {
				data.GetComponent<RectTransform>().gameObject.SetActive(false);
            }
        }

        GetComponentFromName<ScrollRect>("@PresentList").verticalNormalizedPosition = 1.0f;
        // After the loop, old is one past the last present drawn, which is what CreateEndListCount
        // tracks.
        PresentScene.sInstance.CreateEndListCount = old;
        // Ten or fewer presents fit on one page, so the page resets to 1. This also turns a PageNo
        // of 0, left after clearing page 1 as the last page, back into 1.
        if( PresentScene.sInstance.PresentList.Count < 11 )
        {
            PresentScene.sInstance.PageNo = 1;
        }

        PresentScene.sInstance.SetInfomation();
        FilterSwitch(false);
    }

    public void FilterSwitch(bool flg)
    {
        GetComponentFromName<RectTransform>("@ReceiveFilter").gameObject.SetActive(flg);
    }
}
