/*
 * Lists users by id so each one can be followed. Init starts a coroutine that searches each id in
 * turn, one request at a time. After each successful search it appends the cached follow list,
 * then builds one row for each entry whose status is neither 1 nor 3. With no rows the popup
 * destroys itself; otherwise "anim" is shown. A row's follow button sends a request, and when the
 * completion popup closes the row is removed. When no rows are left, "@NoFollow" appears.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;
using HERO.Net;
using HERO;

/// <summary>
/// フレンドリスト
/// </summary>
public class PopupFollowList : UIBase
{
	/// <summary>
	/// This is the scroll Content under which the rows are instantiated.
	/// </summary>
	private UnityEngine.GameObject m_Target;
	private List<ResRFollowList.FollowList> followList;
	/// <summary>
	/// Rows still on screen. CheckFollow removes rows from it and checks whether it is empty.
	/// </summary>
	private List<GameObject> prefabList = new List<GameObject>();

	/// <summary>
	/// 初期化. 指定したユーザーIDのユーザーを検索して一覧表示する。
	/// </summary>
	public void Init(List<string> userIdList)
	{
		followList = new List<ResRFollowList.FollowList>();
		
		// The lookup runs before the coroutine starts, because the coroutine builds rows under it.
		m_Target = AppUtil.FindObjectFromName<RectTransform>(this.gameObject, "Scroll View", "Content", true).gameObject;
		
		//ユーザー情報を検索
		StartCoroutine(IEExecSearchUsers(userIdList) );

		GetComponentFromName<Button>("@NoButton").onClick.AddListener(() => {
			// キャンセル音
			SEManager.Play(AppDefine.SE_ID.PUSH_NO);
			Destroy(this.gameObject);
		});
	}

	/// <summary>
	/// ユーザーを検索して一覧を作る。
	/// </summary>
	private IEnumerator IEExecSearchUsers(List<string> userIdList)
	{
		NowLoadingManager.IsEnabled = true;

		var anim = GetComponentFromName<RectTransform>("anim");
		// Hidden while loading, and shown only if at least one row is built.
		anim.gameObject.SetActive(false);

		for (int i = 0; i < userIdList.Count; ++i) {

			string userId = userIdList[i];

			// オンラインならサーバーに要求
			bool isError = false;
			
			// コネクト
			ReqFollowSearch api = new ReqFollowSearch();
			api.user_id = userId;
			api.OnFinishEvent += (isErr) => {
				isError = isErr;
			};
			NetworkManager.ConnectBy(api);
			while (NetworkManager.IsExec) {
				yield return null;
			}
			
			// 成功
			if (!isError) {
				// The cached list is copied into followList before the next search runs. A failed
				// search adds nothing, and ids found twice give two rows.
				followList.AddRange(new List<ResRFollowList.FollowList>(NetworkManager.ResponseCache.r_follow_list.FollowListes));
			}
		}

		bool isDisplay = false;
		for (int i = 0; i < followList.Count; ++i) {

			ResRFollowList.FollowList follow = followList[i];

			// Entries with status 1 or 3 get no row.
			if (follow.status!=1 && follow.status!=3) {
				
				isDisplay = true;
				
				var prefab = this.InstantiatePrefab(m_Target,"listitem_follow");

				// データセット
				AppUtil.FindObjectFromName<Text>(prefab, "@Username",true).text = follow.name;
				AppUtil.FindObjectFromName<Text>(prefab, "@Userrank",true).text = follow.rank.ToString();
				ModelData modelData = new ModelData(follow.model_cn,1);
				if (modelData != null){
					prefab.AddComponent<LoadApplyImage>();
					//モデルアイコン画像
					prefab.GetComponent<LoadApplyImage>().ModelIconLoadApply(modelData.ModelCN,"@icon");
					AppUtil.FindObjectFromName<Text>(prefab, "@Usermodellv",true).text = modelData.Rarity.ToString();
				}
					
				// 押した時の挙動
				AppUtil.FindObjectFromName<Button>(prefab, "@FollowBtn", true).onClick.AddListener(() => {
					// 決定音
					SEManager.Play(AppDefine.SE_ID.PUSH_YES);
					
					//フォローリクエストを送る
					StartCoroutine(ExecAPI(follow,prefab)); 
				});

				prefabList.Add(prefab);

			}
		}
		
		NowLoadingManager.IsEnabled = false;
		// If no entry qualified, the popup is removed without ever showing its list.
		if (isDisplay)
			anim.gameObject.SetActive(true);
		else
			Destroy(this.gameObject);
		
	}

	private void CheckFollow(GameObject prefab)
	{
		// The row is removed only if it is still listed, so calling this twice for one row is
		// harmless.
		if (prefabList.Contains (prefab)) {
			prefabList.Remove (prefab);	
		}

		//項目が無くなったら表示
		if (prefabList.Count <= 0) {
			// For example, with two rows both followed, the count reaches 0 and the empty message
			// is shown.
			GetComponentFromName<Text > ("@NoFollow").gameObject.SetActive (true);	
		}
	}

	private IEnumerator ExecAPI(ResRFollowList.FollowList follow, GameObject targetPrefab)
	{
		// 処理中の多重起動防止
		if (TapBlockManager.IsEnabled){ yield break; }
		TapBlockManager.IsEnabled = true;
		NowLoadingManager.IsEnabled = true;
		
		// オンラインならサーバーに要求
		bool isError = false;
		
		// コネクト
		ReqFollowFollow api = new ReqFollowFollow();
		api.user_id = follow.user_id;
		api.OnFinishEvent += (isErr) => {
			isError = isErr;
		};
		NetworkManager.ConnectBy(api);
		while (NetworkManager.IsExec) {
			yield return null;
		}
		
		NowLoadingManager.IsEnabled = false;
		TapBlockManager.IsEnabled = false;
		
		// On error nothing is shown and the row stays, so it can be tapped again.
		if (!isError)
		{
			//フォロー完了ポップアップを表示し、閉じたら押したボタンがある項目を削除する。
			var p = PopupManager.Create<PopupFollowReceived>("PopupFollowReceived");
			p.Init( follow.user_id, follow.name, follow.rank, follow.model_cn, ()=> {
				//ポップアップが消えたら呼ばれるコールバック
				Destroy(targetPrefab);
				// Destroy is deferred to the end of the frame, so the reference still matches the
				// list entry here.
				CheckFollow(targetPrefab);
			});
		}
	}
}
