/*
 * Shows the tutorial marker on the main-story town button only while the quest found by type 10
 * and CN 10000501 exists and has not been cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;

/// <summary>
/// [SE]５．タウンＴＰＯ > タウン画面のボタンの画像
/// [398]メインストーリー(+古代の闇)一覧画面
/// </summary>
public class TownBtnIconMainStory : TownBtnIconBase
{
	void Start()
	{
		GetComponentFromName<Image>("@TutorialImage").gameObject.SetActive(IsTutorial());
	}

	//------------------------------------------
	// チュートリアル中かチェック
	//------------------------------------------
	bool IsTutorial()
	{
		var IdQuestData = NetworkManager.ResponseCache.r_quest_list.GetQuestDataFromTypeAndCN(10, 10000501);
		// A missing quest entry counts as not being in the tutorial.
		if (IdQuestData == null) {
			return false;
		}

		// すでにクリアしているならチュートリアルではない
		if (IdQuestData.clear_cnt > 0) {
			return false;
		}

		return true;
	}
}
