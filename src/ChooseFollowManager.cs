/*
 * Shows a popup asking whether to follow a searched user. Init fills in the icon and the prompt,
 * then wires the Yes and No buttons. Yes first looks for the user in the friend scroll view. If
 * the user is already followed, it shows a notice and closes. Otherwise DoFollow sends the follow
 * request. On success it spawns a completion panel next to this one and hides this one; on error
 * it closes the popup.
 */
using HERO;
using HERO.Net;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChooseFollowManager : UIBase
{
    public void Init(FriendItem searched_data)
    {
        //キャラアイコン
        GetComponentFromName<CommonCharacterIcon>("CommonChara").Init(new ModelData(searched_data.follow_data.model_cn, 1));
        // The icon is display-only here, so its button is disabled and tapping it does nothing.
        GetComponentFromName<Button>("CommonChara").enabled = false;

        //フォローしますか？
        GetComponentFromName<Text>("@IsFollowText").text = searched_data.follow_data.name + "さんを\nフォローしますか？";

        //YESボタン
        GetComponentFromName<ButtonEx>("@YesButton").AddOnClickAction(() =>
        {
            // The already-followed check runs against the friend list when Yes is tapped, not when
            // Init runs.
            if (FriendScene.sInstance.GetComponentFromName<CreateFriendItem>("@FriendScrollView").IsExistFollow(searched_data.follow_data.user_id))
            {
                SEManager.Play("se103");
                PopupManager.Create<PopupOK>("PopupOK", null).Init("フォロー済のユーザーです。", null);
                FriendPopUpManager.sInstance.CloseButton_OnClck();
            }
            else
            {
                SEManager.Play("se101");
                StartCoroutine(DoFollow(searched_data));
            }
        }, 0);

        //NOボタン
        GetComponentFromName<Button>("@NoButton").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            FriendPopUpManager.sInstance.CloseButton_OnClck();
        });
    }

    //フォロー
    private IEnumerator DoFollow(FriendItem data)
    {
        HERO.Net.ReqFollowFollow api = new HERO.Net.ReqFollowFollow();
        api.user_id = data.follow_data.user_id;
        api.OnFinishEvent += (bool bError) =>
        {
            if (!bError)
            {
                // The completion panel is created under this panel's parent, so it takes this
                // panel's place once this one is deactivated below.
                GameObject obj = (UnityEngine.GameObject)InstantiatePrefab(base.transform.parent.gameObject, "@FollowComplete");
                obj.GetComponent<FollowCompleteManager>().Init(data);
                this.gameObject.SetActive(false);
            }
            else
            {
                FriendPopUpManager.sInstance.CloseButton_OnClck();
            }
        };
        HERO.Net.NetworkManager.ConnectBy(api);
        // Yields one frame at a time until the network manager reports no request running; the
        // outcome is handled only in OnFinishEvent.
        while (HERO.Net.NetworkManager.IsExec)
        {
            yield return null;
        }
    }

}
