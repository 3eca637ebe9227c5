/*
 * Renders one row of the friend list and handles its status button. Init keeps the item in Data,
 * starts the icon download, fills rank, name and a relative last-login label, and sets the status
 * image and NEW badge. Pressing the button runs ChangeStatus, which either confirms and sends an
 * unfollow request or sends a follow request. It then updates the lists held by
 * CreateFriendItem.sInstance and the row's own image. The scene filter overlay is shown while a
 * change is pending and hidden on cancel, error or limit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class FriendItemManager : UIBase
{

    public FriendItem Data { get; private set; }

    /// <summary>
    /// Incremented per icon request; each download callback compares its captured value against it,
    /// so only the newest request may set the icon.
    /// </summary>
    private int m_loadCount = 0;

    public void Init(FriendItem Item)
    {
        Data = new FriendItem();
        Data = Item;

        LoadFriendIcon(Data.follow_data.model_cn, "@Icon");
        GetComponentFromName<Text>("@Rank").text = "RANK : " + Data.follow_data.rank.ToString();
        GetComponentFromName<Text>("@Name").text = Data.follow_data.name.ToString();
        GetComponentFromName<Text>("@LastLogin").text = "最終アクセス : " + GetLastLoginTime(Data.follow_data.login_time);

        // The status image is set only when a status is present; a null status leaves the three
        // images as they already are.
        if (Data.follow_data.status != null)
        {
            ChangeStatusImage((int)Data.follow_data.status);
        }
        if (Data.IsNew)
        {
            GetComponentFromName<RectTransform>("@NewIcon").gameObject.SetActive(true);
        }
        else
        {
            GetComponentFromName<RectTransform>("@NewIcon").gameObject.SetActive(false);
        }
        // Listeners are cleared before adding, so repeated Init calls on the same row leave a
        // single click action.
        GetComponentFromName<ButtonEx>("@ChangeStatusButton").RemoveAllOnClickAction();
        GetComponentFromName<ButtonEx>("@ChangeStatusButton").AddOnClickAction(() =>
        {
            SEManager.Play("se101");
            GetComponentFromName<RectTransform>("@NewIcon").gameObject.SetActive(false);
            // Started by name, so ChangeStatus must stay a method of this component under that
            // exact name.
            StartCoroutine("ChangeStatus");
        });
    }

    //ステータスをセット＆UIの表示変更(参照：列挙型UserStatus)
    public void ChangeStatusImage(int NextStatus)
    {
        // All three images are hidden first, so exactly one shows for statuses 1 to 3 and none for
        // any other value, which also leaves the buttons untouched.
        GetComponentFromName<RawImage>("@FollowImage").enabled = false;
        GetComponentFromName<RawImage>("@FollowerImage").enabled = false;
        GetComponentFromName<RawImage>("@FriendImage").enabled = false;

        switch (NextStatus)
        {
            //follow
            case 1:
                GetComponentFromName<RawImage>("@FollowImage").enabled = true;
                GetComponentFromName<RectTransform>("@UnFollowButton").gameObject.SetActive(true);
                GetComponentFromName<RectTransform>("@FollowButton").gameObject.SetActive(false);
                // The NEW badge is only switched on here, never off; a row already showing it
                // keeps it whatever status_time is.
                Data.follow_data.status = 1;
                //最終更新日時以降の更新の場合にNEWアイコンをセット
                if (FriendScene.sInstance.LastFollow_UpdateTime.CompareTo(Data.follow_data.status_time) == -1)
                {
                    GetComponentFromName<RectTransform>("@NewIcon").gameObject.SetActive(true);
                }
                break;
            //follower
            case 2:
                GetComponentFromName<RawImage>("@FollowerImage").enabled = true;
                GetComponentFromName<RectTransform>("@UnFollowButton").gameObject.SetActive(false);
                GetComponentFromName<RectTransform>("@FollowButton").gameObject.SetActive(true);
                Data.follow_data.status = 2;
                //最終更新日時以降の更新の場合にNEWアイコンをセット
                if (FriendScene.sInstance.LastFollower_UpdateTime.CompareTo(Data.follow_data.status_time) == -1)
                {
                    GetComponentFromName<RectTransform>("@NewIcon").gameObject.SetActive(true);
                }
                break;
            //mutual
            case 3:
                GetComponentFromName<RawImage>("@FriendImage").enabled = true;
                GetComponentFromName<RectTransform>("@UnFollowButton").gameObject.SetActive(true);
                GetComponentFromName<RectTransform>("@FollowButton").gameObject.SetActive(false);
                // A mutual row is checked against both stored times, so a change newer than either
                // one marks it NEW.
                Data.follow_data.status = 3;
                //最終更新日時以降の更新の場合にNEWアイコンをセット
                if( FriendScene.sInstance.LastFollow_UpdateTime.CompareTo(Data.follow_data.status_time) == -1)
                {
                    GetComponentFromName<RectTransform>("@NewIcon").gameObject.SetActive(true);
                }
                //もしフォロワーリストにいて最終更新日時以降の更新の場合にNEWアイコンをセット
                if (FriendScene.sInstance.LastFollower_UpdateTime.CompareTo(Data.follow_data.status_time) == -1)
                {
                    GetComponentFromName<RectTransform>("@NewIcon").gameObject.SetActive(true);
                }

                break;
            default: break;
        }
    }

    // ログインからの日付を返す
    private string GetLastLoginTime(string loginTimeStr)
    {
        // Fallback label for an empty or unparsable time.
        string lastLogin = "なし";
        if (string.IsNullOrEmpty(loginTimeStr))
        {
            return lastLogin;
        }

        DateTime date;
        if (!DateTime.TryParse(loginTimeStr, out date))
        {
            return lastLogin;
        }

        var diff = HERO.Net.NetworkManager.ServerTime - date;
        // Days is the truncated whole-day part: 23 hours ago gives 0 and "今日", 1 day 20 hours
        // gives "昨日", and 3 days 5 hours gives "3日前". A login time after ServerTime gives a
        // negative value and also "今日".
        if (diff.Days <= 0)
        {
            lastLogin = "今日";
        }
        else if (diff.Days <= 1)
        {
            lastLogin = "昨日";
        }
        else
        {
            lastLogin = diff.Days.ToString() + "日前";
        }

        return lastLogin;
    }

    //ボタンを押したときに動かすCoroutine
    private IEnumerator ChangeStatus()
    {
        // Blocks repeated presses and, through the filter and ToggleEffective, other input while
        // the change runs.
        GetComponentFromName<Button>("@ChangeStatusButton").enabled = false;

        //イベント無効にする画像
        FriendScene.sInstance.GetComponentFromName<RectTransform>("@FriendFilter").gameObject.SetActive(true);
        FriendScene.sInstance.ToggleEffective(false);


        // For both unfollow cases the coroutine only opens a confirmation and falls through to the
        // end, so the button and toggles come back before the user answers; the filter stays until
        // the No callback or the request hides it.
        switch (Data.follow_data.status)
        {
            // 現ステータスFollow -> 切り替わるステータスNone
            case (int)HERO.UserStatus.FOLLOW:
                //確認
                PopupManager.Create<PopupYN>("PopupYN").Init("フォローを解除しますか？\n解除するとリストから削除されます。", () =>
                {
                    StartCoroutine(UnFollowRequest(1));
                },
                () => {
                    FriendScene.sInstance.GetComponentFromName<RectTransform>("@FriendFilter").gameObject.SetActive(false);
                });

                break;
            // 現ステータスFollower -> 切り替わるステータスMutual
            case (int)HERO.UserStatus.FOLLOWER:
                // Following is refused once the count reaches the rank's cap: with follow_max 50
                // and following_count 50, 50 <= 50 shows the limit popup and no request is sent.
                if (HERO.Net.Master.MasterDataManager.Master.m_user.GetDataFromCN(HERO.Net.HERONetwork.UserData.Rank).follow_max <= FriendScene.sInstance.following_count)
                {
                    PopupManager.Create<PopupOK>("PopupOK").Init("フォロー数が上限に到達しています。", () =>
                    {
                        FriendScene.sInstance.GetComponentFromName<RectTransform>("@FriendFilter").gameObject.SetActive(false);
                    });
                    break;
                }

                //フォロー処理
                IEnumerator follow = DoFollow(Data);
                // Waits for DoFollow; its last yielded value, left in Current, is the success
                // flag, and anything but true counts as failure.
                yield return StartCoroutine(follow);
                if (!(follow.Current is bool) || !(bool)follow.Current)
                {
                    FriendScene.sInstance.GetComponentFromName<RectTransform>("@FriendFilter").gameObject.SetActive(false);
                    break;
                }

                // On success, the row becomes mutual and the same item is inserted into the
                // following list as NEW.
                ChangeStatusImage((int)HERO.UserStatus.MUTUAL);
                CreateFriendItem.sInstance.SetNewFollow(Data);

                PopupManager.Create<PopupOK>("PopupOK").Init("フォローしました！", () =>
                {
                    FriendScene.sInstance.ReLoadInfomation();
                });
                break;
            // 現ステータスMutual -> 切り替わるステータスFollower
            case (int)HERO.UserStatus.MUTUAL:

                //確認
                PopupManager.Create<PopupYN>("PopupYN").Init("フォローを解除しますか？\n解除するとリストから削除されます。", () =>
                {
                    StartCoroutine(UnFollowRequest(3));
                },
                () => {
                    FriendScene.sInstance.GetComponentFromName<RectTransform>("@FriendFilter").gameObject.SetActive(false);
                });

                break;
            default: break;

        }

        GetComponentFromName<Button>("@ChangeStatusButton").enabled = true;
        FriendScene.sInstance.ToggleEffective(true);
    }

    //フォロー処理
    private IEnumerator DoFollow(FriendItem data)
    {
        bool isError = false;

        HERO.Net.ReqFollowFollow api = new HERO.Net.ReqFollowFollow();
        api.user_id = data.follow_data.user_id;
        // Runs when the request finishes; it stores the following count plus one and the server
        // time as the follower-side update time, then saves the prefs.
        api.OnFinishEvent += (bError) =>
        {
            isError = bError;
            //ローカルストレージに登録&保存
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(FriendScene.sInstance.Follower_TabKey, FriendScene.sInstance.following_count + 1);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(FriendScene.sInstance.LastFollower_UpdateKey, HERO.Net.NetworkManager.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"));
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        };

        HERO.Net.NetworkManager.ConnectBy(api);

        // Polls once per frame until the network manager reports no request executing.
        while (HERO.Net.NetworkManager.IsExec)
        {
            yield return null;
        }
        // The caller reads this final value through Current: true for success.
        yield return !isError;
        yield break;
    }

    //フォロー解除処理
    private IEnumerator UnFollowRequest(int status)
    {
        bool isError = false;

        HERO.Net.ReqFollowUnFollow api = new HERO.Net.ReqFollowUnFollow();
        api.user_id = Data.follow_data.user_id;
        // Stores the following count minus one and the server time as the follow-side update time,
        // then saves.
        api.OnFinishEvent += (bError) =>
        {
            isError = bError;
            //ローカルストレージを更新&保存
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(FriendScene.sInstance.Follow_TabKey, FriendScene.sInstance.following_count - 1);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(FriendScene.sInstance.LastFollow_UpdateKey, HERO.Net.NetworkManager.ServerTime.ToString("yyyy-MM-dd HH:mm:ss"));
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        };

        HERO.Net.NetworkManager.ConnectBy(api);

        while (HERO.Net.NetworkManager.IsExec)
        {
            yield return null;
        }
        // On error, the filter is hidden and false is yielded; the lists are not touched.
        if (isError)
        {
            FriendScene.sInstance.GetComponentFromName<RectTransform>("@FriendFilter").gameObject.SetActive(false);
            yield return false;
            yield break;
        }
        //Followリストから削除
        if (status == 1)
        {
            // For status 1, the entry leaves the following list only when the user closes the
            // result popup.
            PopupManager.Create<PopupOK>("PopupOK").Init("フォローを解除しました！", () =>
            {
                CreateFriendItem.sInstance.FollowRelease("@FollowList",Data.follow_data.user_id);
                FriendScene.sInstance.ReLoadInfomation();
            });
        }
        //Mutualから解除してFollowerリストになった場合
        else if (status == 3)
        {
            // For status 3, the user stays a follower, so the follower entry and its visible row
            // drop back to 2; the following entry is removed at once, not on popup close.
            CreateFriendItem.sInstance.ChangeFollowStatus("@FollowerList", Data.follow_data.user_id, 2);
            CreateFriendItem.sInstance.ChangeUIStatus("@FollowerContent", Data.follow_data.user_id, 2);
            PopupManager.Create<PopupOK>("PopupOK").Init("フォローを解除しました！", () =>
            {
                FriendScene.sInstance.ReLoadInfomation();
            });
            CreateFriendItem.sInstance.FollowRelease("@FollowList", Data.follow_data.user_id);
        }
        yield return !isError;
        yield break;
    }


    public void LoadFriendIcon(int model_cn, string target)
    {
        HERO.ModelData _modelData = new HERO.ModelData(model_cn, 1);
        string path = _modelData.IconAssetPath;
        Texture iconTexture = new Texture();

        // Each call takes a new token; a callback holding an older token belongs to a superseded
        // request and is discarded, so the row shows only its latest icon.
        m_loadCount++;
        int loadCount = m_loadCount;

        // The image stays hidden until its texture arrives, and stays hidden if the download
        // fails.
        GetComponentFromName<RawImage>(target).gameObject.SetActive(false);

        // Download
        AssetBundleManager.GetAssetAsync(path, (UnityEngine.Object asset, bool error) =>
        {
            if (loadCount != m_loadCount)
            {
                return;
            }

            // Unity's overloaded equality reports a destroyed component as null, so a row
            // destroyed during the download is not touched.
            if (this == null)
            {
                return;
            }
            if (error)
            {
                Debug.LogError(path);
                return;
            }

            Debug.Log(path);
            GetComponentFromName<RawImage>(target).texture= asset as Texture;
            GetComponentFromName<RawImage>(target).gameObject.SetActive(true);
        });

    }

}
