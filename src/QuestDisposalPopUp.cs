/*
 * Builds a confirmation dialog listing the given items, one row per distinct ItemCN, and runs the
 * caller's optional callback when OK is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HERO;

/// <summary>
/// クエスト処分の一覧を表示(ダイアログ)
/// </summary>
public class QuestDisposalPopUp : UIBase {
	public void Init(List<ItemData> itemData, Action didTapYes = null) {
		// CommonIconのプレハブ生成
		InstantiatePrefab(GetComponentFromName<RectTransform>("CommonIcon_In").gameObject, "CommonIcon");

		// 入手アイテムの一覧を作成
		// 処分予定のアイテムを昇順で並び変える
		itemData.Sort((a, b) => a.ItemCN - b.ItemCN);
		// Listにないものだけ表示する
		var itemList = new HashSet<int>();
		foreach (var data in itemData) {
			// HashSet.Add returns false for an ItemCN already shown, so each item appears once.
			if (!itemList.Add(data.ItemCN)) {
				continue;
			}
			// 入手アイテム名の生成
			GameObject itemView = UnityEngine.Object.Instantiate(GetComponentFromName<RectTransform>("@ItemIcon").gameObject);
			itemView.gameObject.SetActive(true);
			itemView.transform.SetParent(GetComponentFromName<RectTransform>("@ReceivedContent"), false);

			// 名前を格納
			AppUtil.FindObjectFromName<Text>(itemView, "@ItemTitleText").text = data.Name;
			// 数量の格納と生成
			itemView.GetComponentInChildren<CommonIcon>().Init(data);
		}

		// Dialogのボタンを作成
		// OKボタン実行時の挙動を登録
		GetComponentFromName<Button>("@OkButton").onClick.AddListener(() => {
			// The callback may be null; either button destroys the dialog.
			if (didTapYes != null) {
				didTapYes();
			}
			Destroy(gameObject);
		});
		// Noボタン実行時挙動の登録
		GetComponentFromName<Button>("@NoButton").onClick.AddListener(() => {
			SEManager.Play(SEManager.Type.TapBack);
			Destroy(gameObject);
		});
		// Scroll位置の初期化
		GetComponentFromName<ScrollRect>("@ReceivedList").verticalNormalizedPosition = 1f;
	}
}
