/*
 * Splits the server's follow list into a following list and a follower list and drives the two
 * infinity scroll views that show them. Init must run first: it publishes the component through
 * sInstance, sorts the raw entries by login_time with the newest first, and flags each entry as
 * NEW against the scene's stored update times. After that, row and popup code calls the other
 * public methods to add, look up, restatus or remove entries. Each change re-sorts where needed
 * and then calls Setup and InternalReload, so the view's row count matches the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using OneP.InfinityScrollView;
using System;

public class CreateFriendItem : UIBase
{
    /// <summary>
    /// Set in Init; other components reach the lists through it, so it points at whichever instance
    /// ran Init most recently.
    /// </summary>
    public static CreateFriendItem sInstance;
    private InfinityScrollView FollowISV;     // フォローリストの無限スクロール
    private InfinityScrollView FollowerISV;   // フォロワーリストの無限スクロール
    const int ItemPrefabHeight = 142;         // リストPrefabの縦幅
    const int ItemViewCount = 6;             // 展開するアイテム数
    const int follower_max = 300;             // フォロワー上限

    // フォローリストlogin_time を開始日時時間比較用の比較クラス
    private static System.Comparison<HERO.Net.ResRFollowList.FollowList> f_sorter = delegate (HERO.Net.ResRFollowList.FollowList data1, HERO.Net.ResRFollowList.FollowList data2)
    {
        // A null login_time on either side compares as equal, so such entries get no fixed place
        // in the order; otherwise the later time string sorts first because data2 is compared
        // against data1.
        if (data1.login_time == null || data2.login_time == null) return 0;
        //降順
        return data2.login_time.CompareTo(data1.login_time);
    };

    public List<FriendItem> FollowList = new List<FriendItem>();      // フォロー対象のリスト
    public List<FriendItem> FollowerList = new List<FriendItem>();    // フォロワー

    public void Init(List<HERO.Net.ResRFollowList.FollowList> ItemList)
    {
        sInstance = this;
        FollowISV = GetComponentFromName<InfinityScrollView>("@FollowingList");
        FollowerISV = GetComponentFromName<InfinityScrollView>("@FollowerList");

        // login_time の降順に並び替え(古いものは非表示になる可能性があるのでログイン日時降順にする）
        if (ItemList.Count > 1)
        {
            ItemList.Sort(f_sorter);
        }

        // status & NEW判定 & 振り分け
        foreach (var item in ItemList)
        {
            bool var_NEW = false;
            // Only statuses 1, 2 and 3 are placed; any other status value leaves the entry out of
            // both lists.
            switch (item.status)
            {
                case 1: // Follow
                    // An entry is NEW when the stored follow update time is the sentinel "First"
                    // or compares below status_time; for two timestamps in the same format, an
                    // older stored time gives -1, so everything changed since the last stored time
                    // is flagged.
                    if (FriendScene.sInstance.LastFollow_UpdateTime == "First" || FriendScene.sInstance.LastFollow_UpdateTime.CompareTo(item.status_time) == -1)
                    {
                        var_NEW = true;
                    }
                    FollowList.Add(new FriendItem { follow_data = item, IsNew = var_NEW });

                    break;
                case 2: // Follower
                    if (FriendScene.sInstance.LastFollower_UpdateTime == "First" || FriendScene.sInstance.LastFollower_UpdateTime.CompareTo(item.status_time) == -1)
                    {
                        var_NEW = true;
                    }
                    FollowerList.Add(new FriendItem { follow_data = item, IsNew = var_NEW });


                    break;
                // A mutual entry goes into both lists as two FriendItem wrappers, and each gets
                // its own NEW decision against the matching stored time.
                case 3: // Mutual
                    if (FriendScene.sInstance.LastFollow_UpdateTime == "First" || FriendScene.sInstance.LastFollow_UpdateTime.CompareTo(item.status_time) == -1)
                    {
                        var_NEW = true;
                    }
                    FollowList.Add(new FriendItem { follow_data = item, IsNew = var_NEW });
                    var_NEW = false;
                    if (FriendScene.sInstance.LastFollower_UpdateTime == "First" || FriendScene.sInstance.LastFollower_UpdateTime.CompareTo(item.status_time) == -1)
                    {
                        var_NEW = true;
                    }
                    FollowerList.Add(new FriendItem { follow_data = item, IsNew = var_NEW });

                    break;
            }
        }

        // Moves the following list to the end of its parent's children, so it is drawn over its
        // sibling.
        GetComponentFromName<RectTransform>("@FollowingList").SetAsLastSibling();

        // Both views build ItemViewCount (6) row objects at a fixed step of 167 units; Setup is
        // given first the rank's follow cap (or follower_max, 300) and then the list's count, and
        // InternalReload rebuilds the visible rows.
        FollowISV.itemGenerate = ItemViewCount;
        FollowISV.itemSize = 167;
        FollowISV.Setup(HERO.Net.Master.MasterDataManager.Master.m_user.GetDataFromCN(HERO.Net.HERONetwork.UserData.Rank).follow_max);
        FollowISV.Setup(FollowList.Count);
        FollowISV.InternalReload();
        FollowerISV.itemGenerate = ItemViewCount;
        FollowerISV.itemSize = 167;
        FollowerISV.Setup(follower_max);
        FollowerISV.Setup(FollowerList.Count);
        FollowerISV.InternalReload();
    }

    // FriendItem login_time を開始日時時間比較用の比較クラス
    private static System.Comparison<FriendItem> FIsorter = delegate (FriendItem data1, FriendItem data2)
    {
        // Same newest-first order as f_sorter, applied to wrapped items after insertions and
        // removals.
        if (data1.follow_data.login_time == null || data2.follow_data.login_time == null) return 0;
        //降順
        return data2.follow_data.login_time.CompareTo(data1.follow_data.login_time);
    };

    //フォロー完了後の情報を動的に挿入
    public IEnumerator CreateFollowItem(FriendItem data)
    {
        // 他の端末で追加された場合、ここでFollowListを更新する
        foreach (FriendItem item in FollowList)
        {
            // A user_id already in FollowList ends the coroutine with no change, so repeated calls
            // cannot duplicate a row.
            if (item.follow_data.user_id == data.follow_data.user_id)
            {
                yield break;
            }
        }

        // Otherwise the item is marked NEW, inserted, re-sorted and the view resized, then the
        // info panel is refreshed; the coroutine ends after one more frame.
        data.IsNew = true;
        FollowList.Add(data);
        FollowList.Sort(FIsorter);
        FollowISV.Setup(FollowList.Count);
        FollowISV.InternalReload();
        //@Infoが開いていれば更新
        FriendScene.sInstance.ReLoadInfomation();
        yield return null;
    }

    public bool IsExistFollow(string user_id)
    {
        foreach (FriendItem tmp in FollowList)
        {
            if (tmp.follow_data.user_id == user_id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike CreateFollowItem, this makes no duplicate check; it also lights the following tab's
    /// notice icon before inserting the item as NEW.
    /// </summary>
    public void SetNewFollow(FriendItem data)
    {
        FriendScene.sInstance.GetComponentFromName<UnityEngine.UI.Image>("@FollowingNoticeIcon").enabled = true;
        data.IsNew = true;
        FollowList.Add(data);
        FollowList.Sort(FIsorter);
        FollowISV.Setup(FollowList.Count);
        FollowISV.InternalReload();

        FriendScene.sInstance.ReLoadInfomation();
    }

    //フォロワーにいた場合は相互フォローにする
    public bool IsExistFollower(string user_id)
    {
        foreach (FriendItem tmp in FollowerList)
        {
            if (tmp.follow_data.user_id == user_id)
            {
                // The follower entry is changed in place to mutual and its visible row is updated
                // at the first match; false means the user is not a follower and nothing changed.
                tmp.follow_data.status = 3;
                FollowerISV.InternalReload();
                ChangeUIStatus("@FollowerContent",tmp.follow_data.user_id, 3);
                return true;
            }
        }

        return false;
    }

    public void ChangeFollowStatus(string target_list, string target_id , int status )
    {

        if( target_list == "@FollowList" )
        {
            foreach (FriendItem tmp in FollowList)
            {
                if (tmp.follow_data.user_id == target_id)
                {
                    tmp.follow_data.status = status;
                    FollowISV.Setup(FollowList.Count);
                    FollowISV.InternalReload();
                    break;
                }
            }
        }else
        {
            foreach (FriendItem tmp in FollowerList)
            {
                if (tmp.follow_data.user_id == target_id)
                {
                    tmp.follow_data.status = status;
                    FollowerISV.Setup(FollowerList.Count);
                    FollowerISV.InternalReload();
                    break;
                }
            }
        }
    }

    public void ChangeUIStatus(string target, string user_id,int status)
    {
        // Only row components found under target are searched; the first with this user_id changes
        // its status image, and a user with no such row is left as is.
        foreach (FriendItemManager item in GetComponentFromName<RectTransform>(target).GetComponentsInChildren<FriendItemManager>())
        {
            if (item.Data.follow_data.user_id == user_id)
            {
                item.ChangeStatusImage(status);
                break;
            }
        }
    }
    public void FollowRelease(string target_list,string target_id)
    {
        FriendItem deleteItem = new FriendItem();

        if (target_list == "@FollowList")
        {
            foreach (FriendItem tmp in FollowList)
            {
                if (tmp.follow_data.user_id == target_id)
                {
                    deleteItem = tmp;
                    break;
                }
            }
            // Every entry with the found user_id is removed, not only the first, then the list is
            // re-sorted and the view resized to the new count.
            FollowList.RemoveAll(s => s.follow_data.user_id == deleteItem.follow_data.user_id);
            FollowList.Sort(FIsorter);
            FollowISV.Setup(FollowList.Count);
            FollowISV.InternalReload();
        }
        else
        {
            foreach (FriendItem tmp in FollowerList)
            {
                if (tmp.follow_data.user_id == target_id)
                {
                    deleteItem = tmp;
                    break;
                }
            }

            FollowerList.RemoveAll(s => s.follow_data.user_id == deleteItem.follow_data.user_id);
            FollowerList.Sort(FIsorter);
            FollowerISV.Setup(FollowerList.Count);
            FollowerISV.InternalReload();
        }

    }
}
