/*
 * Drives the raid-only town button: it loads the boss icon for the quest's enemy team and writes
 * the remaining or next time into @Time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// [SE]２．タウン画面 > タウンＴＰＯ > ボスアイコン
/// [400]タウンＴＰＯ(レイド専用)
/// </summary>
public class TownBtnIconRaid : TownBtnIconBase
{
	protected override void LoadIconImage(ResRQuestList.QuestEx questData)
	{
		var bossIcon = AppUtil.FindObjectFromName<RawImage>(gameObject, "Mask", "@icon");
		// Without the icon the method logs and returns, so no asset is requested.
		if (bossIcon == null) {
			Debug.Log("TownBtnIconRaid : Failed to find boss icon.");
			return;
		}
		bossIcon.enabled = false;

		List<MstEnemy.EnemyTeam> teamList = MasterDataManager.Master.m_enemy.GetTeamListFromCN(questData.TeamCN);
		foreach (MstEnemy.EnemyTeam team in teamList) {
			// The first boss entry that has enemy data starts one asynchronous load and ends the
			// loop; if none does, the icon stays hidden.
			if (team.boss == 1) {
				var enemy = MasterDataManager.Master.m_enemy.GetDataFromCN(team.enemy_cn);
				if (enemy == null)
					continue;
				AssetBundleManager.GetAssetAsync(string.Format(@"UI/icon/chara_icon/{0}_Assemble.png", enemy.icon_path), (asset, error) => {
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
		// @Time is used without a null check, so this prefab must contain it.
		Text textRemaining = GetComponentFromName<Text>("@Time");
		textRemaining.color = new Color(255, 255, 0, 255);
		textRemaining.text = remainingTimeStr;
	}

	public void SetNextTimeStr(string nextTimeStr)
	{
		Text textNext = GetComponentFromName<Text>("@Time");
		textNext.color = Color.gray;
		textNext.text = nextTimeStr;
	}

	// 開催中は押してほしいので、有効化/無効化
	public bool EnableBtn
	{
		get { return GetComponent<Button>().interactable; }
		set { GetComponent<Button>().interactable = value; }
	}
}
