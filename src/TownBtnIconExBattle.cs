/*
 * Drives a town battle button. It loads the boss icon for the quest's enemy team and shows a
 * remaining or next time string, greying out the next time. Callers can also toggle whether the
 * button is interactable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// [SE]５．タウンＴＰＯ > タウン画面のボタンの画像
/// [418]レイド(+古代の闇)画面
/// </summary>
public class TownBtnIconExBattle : TownBtnIconBase
{
	protected override void LoadIconImage(ResRQuestList.QuestEx questData)
	{
		var bossIcon = AppUtil.FindObjectFromName<RawImage>(gameObject, "Mask", "@icon");
		// The icon stays hidden until a texture arrives, so a quest with no boss, no enemy data or
		// a failed load shows no icon.
		bossIcon.enabled = false;

		List<MstEnemy.EnemyTeam> teamList = MasterDataManager.Master.m_enemy.GetTeamListFromCN(questData.TeamCN);
		foreach (MstEnemy.EnemyTeam team in teamList) {
			// Only the first boss entry with enemy data is used; break stops after its single
			// asset request.
			if (team.boss == 1) {
				var enemy = MasterDataManager.Master.m_enemy.GetDataFromCN(team.enemy_cn);
				if (enemy == null)
					continue;
				AssetBundleManager.GetAssetAsync(string.Format(@"UI/icon/chara_icon/{0}_Assemble.png", enemy.icon_path), (asset, error) => {
					// Unity's overloaded == is true once this component is destroyed, so a late
					// callback returns without touching the icon.
					if (this == null) {// 非同期破棄判定
						return;
					}

					if (error)
						return;

					bossIcon.texture = asset as Texture2D;
					bossIcon.enabled = true;
				});
				break;
			}
		}
	}

	public void SetRemainingTimeStr(string remainingTimeStr)
	{
		// With false passed, @Time and @period may be absent, and each is null-checked; @period
		// keeps its existing color here.
		Text textRemaining = GetComponentFromName<Text>("@Time", false);
		if (textRemaining != null) {
			textRemaining.color = new Color(255, 255, 0, 255);
			textRemaining.text = remainingTimeStr;
		}
		Text textRemaining2 = GetComponentFromName<Text>("@period", false);
		if (textRemaining2 != null) {
			textRemaining2.text = remainingTimeStr;
		}
	}

	public void SetNextTimeStr(string nextTimeStr)
	{
		Text textNext = GetComponentFromName<Text>("@Time", false);
		if (textNext != null) {
			textNext.color = Color.gray;
			textNext.text = nextTimeStr;
		}
		Text textNext2 = GetComponentFromName<Text>("@period", false);
		if (textNext2 != null) {
			textNext2.color = Color.gray;
			textNext2.text = nextTimeStr;
		}
	}

	// 開催中は押してほしいので、有効化/無効化
	public bool EnableBtn
	{
		get { return GetComponent<Button>().interactable; }
		set { GetComponent<Button>().interactable = value; }
	}
}
