/*
 * Asks whether to follow a user who helped, using that user's entry in the cached follow list. If
 * the entry's status is 1 or 3, Yes is made non-interactable. Otherwise Yes sends a follow
 * request. On success it re-reads the cache and opens PopupFollowReceived, whose close destroys
 * this popup; a failed request destroys this popup with no message.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using HERO;
using HERO.Net;

using Random = UnityEngine.Random;

/// <summary>
/// フォロー確認 ポップアップ
/// </summary>
public class PopupFollow : UIBase
{
	public void Init(string user_id)
	{
		ResRFollowList.FollowList follow = NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(user_id);
		// With no cached entry, Init returns before any listener is added, so neither button does
		// anything.
		if (follow == null) return;
		
		var modelData = new ModelData(follow.model_cn,1);

		var iconObj = GetComponentFromName<RectTransform>("CommonChara_in").gameObject;
		var icon = InstantiatePrefab(iconObj, "CommonChara").GetComponent<CommonCharacterIcon>();
		icon.Init(modelData);
		icon.IsName = true;

		GetComponentFromName<Text>("@message").text = string.Format("手伝ってくれた\n{0}さんをフォローしますか？", follow.name);

		GetComponentFromName<Button>("@NoButton").onClick.AddListener(() => {
			Destroy(this.gameObject);
		});

		Button yesBtn = GetComponentFromName<Button>("@YesButton");
		// Only entries with a status other than 1 or 3 get a working Yes button.
		if( !(follow!=null && (follow.status==1 || follow.status==3)) ){
			yesBtn.onClick.AddListener(() => {
				StartCoroutine(
						ExecAPI(follow.user_id, () => {

							// The cache is read again after the request, so the completion popup
							// shows data from after the follow.
							ResRFollowList.FollowList follow2 = NetworkManager.ResponseCache.r_follow_list.GetFollowDataFromUserID(user_id);
							if (follow2!=null) {
								var p = PopupManager.Create<PopupFollowReceived>("PopupFollowReceived");
								p.Init(follow2.user_id, follow2.name, follow2.rank, follow2.model_cn, () => {
									Destroy(this.gameObject);
								});
							}
						})
					);
				
			});
		}else{
			yesBtn.interactable=false;
		}
	}

	private IEnumerator ExecAPI(string user_id, System.Action isDone)
	{
		// 処理中の多重起動防止
		if (TapBlockManager.IsEnabled){ yield break; }
		TapBlockManager.IsEnabled = true;
		NowLoadingManager.IsEnabled = true;
		
		// オンラインならサーバーに要求
		bool isError = false;

		// コネクト
		ReqFollowFollow api = new ReqFollowFollow();
		api.user_id = user_id;
		api.OnFinishEvent += (isErr) => {
			isError = isErr;
		};
		NetworkManager.ConnectBy(api);
		while (NetworkManager.IsExec) {
			yield return null;
		}

		NowLoadingManager.IsEnabled = false;
		TapBlockManager.IsEnabled = false;

		if (!isError) {
			isDone();
		} else {
			// On failure the popup closes and isDone is never called.
			Destroy(this.gameObject);
		}

		yield return null;
	}
}
