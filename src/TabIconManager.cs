/*
 * Configures a tab toggle for either the gasha screen or the mission screen. Gasha_Init labels the
 * tab by index from GashaTab_name and joins the scene's "@TabIcons" group. On change it plays a
 * sound and asks the gasha home view to switch tabs. Mission_Init counts missions with status 1
 * into Achieved_Num and shows "@NoticeIcon" while that count is positive; NoticeIconCheck adjusts
 * the count by a signed delta.
 */
using HERO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabIconManager : UIBase
{
	/// <summary>
	/// カテゴリ用のガシャのタブ名情報
	/// </summary>
	public static string[] GashaTab_name =
	{
		"限定ガシャ",
		"常設",
		"チケット"
	};
	/// <summary>ガシャのタブ</summary>
	private int m_gashaTab = 0;
	/// <summary>ガシャのタブ</summary>
	public int Tab { get { return m_gashaTab; } }
	/// <summary>クエスト以外のアチーブのクリア数</summary>
	public int Achieved_Num { get; set; }
	/// <summary>
	/// ミッションの情報
	/// </summary>
	List<MissionData> missionData = new List<MissionData>();

	/// <summary>
	/// ガシャタブのアイコンの初期化
	/// </summary>
	public void Gasha_Init(int tab)
	{
		m_gashaTab = tab;

		// tab indexes GashaTab_name, so it must be 0, 1 or 2.
		GetComponentFromName<Text>("@TabIconText", true).text = GashaTab_name[m_gashaTab];
		GetComponentFromName<Toggle>(name, true).group = GashaScene.sInstance.GetComponentFromName<ToggleGroup>("@TabIcons", true);
		GetComponentFromName<Toggle>(name, true).onValueChanged.AddListener(delegate (bool value) { PlaySE_GashaTabClick(); GashaScene.sInstance.GetComponentFromName<ChangeTabManager>("@GashaHomeView", true).ChangeTabs(); });
	}

	/// <summary>
	/// ミッションのアイコンの初期化
	/// </summary>
	public void Mission_Init(List<MissionData> missionList)
	{
		missionData = missionList;

		foreach (var datas in missionData)
		{
			if (datas.r_mission.status == 1)
			{
				// Achieved_Num is not reset here, so calling Mission_Init again adds to the
				// earlier count.
				Achieved_Num++;
			}
		}

		NoticeIconCheck(0);
		GetComponentFromName<Toggle>(name, true).onValueChanged.AddListener(delegate (bool value) { PlaySE_MissionTabClick(); });
	}

	/// <summary>
	/// 種類ごとのお知らせアイコンのチェック
	/// </summary>
	/// <param name="num">正:アチーブが増えた負:減った</param>
	public void NoticeIconCheck(int num)
	{
		// For example, a count of 1 with num -1 becomes 0 and hides the notice icon.
		Achieved_Num += num;
		if (Achieved_Num > 0)
		{
			GetComponentFromName<RectTransform>("@NoticeIcon", true).gameObject.SetActive(true);
		}
		else
		{
			GetComponentFromName<RectTransform>("@NoticeIcon", true).gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// ガシャ画面内でのタブ押下時のサウンド再生
	/// </summary>
	private void PlaySE_GashaTabClick()
	{
		// Stays silent while the gasha scene has not finished initialising, so setup-time toggle
		// changes play no sound.
		if (GashaScene.sInstance != null && !(GashaScene.sInstance.init_end)) { return; }

		if (GetComponentFromName<Toggle>(name, true).isOn)
		{
			// Turning raycastTarget off on the selected tab makes the sound play once per
			// selection. Deselecting turns it back on so the tab can be chosen again.
			if (GetComponentFromName<Image>(name, true).raycastTarget)
			{
				GetComponentFromName<Image>(name, true).raycastTarget = false;
				SEManager.Play("se105");
			}
		}
		else
		{
			GetComponentFromName<Image>(name, true).raycastTarget = true;
		}
	}

	/// <summary>
	/// ミッション画面内でのタブ押下時のサウンド再生
	/// </summary>
	public void PlaySE_MissionTabClick()
	{
		if (MissionScene.sInstance != null && !(MissionScene.sInstance.init_end)) { return; }

		if (GetComponentFromName<Toggle>(name, true).isOn)
		{
			// The mission tab uses its "Background" child image, not the toggle's own image, to
			// track selection.
			if (GetComponentFromName<Image>("Background", true).raycastTarget)
			{
				GetComponentFromName<Image>("Background", true).raycastTarget = false;
				SEManager.Play("se105");
			}
		}
		else
		{
			GetComponentFromName<Image>("Background", true).raycastTarget = true;
		}
	}
}
