using UnityEngine;
using UnityEngine.UI;
using HERO;

/// <summary>
/// [SE]２．タウン画面 > タウンＴＰＯ > ボスアイコン
/// [978]ウィークイベントアイコン(不要になったため無効化)
/// </summary>
public class TownBtnIconWeek : TownBtnIconBase
{
	/// <summary>
	/// The marker always starts hidden; showing it is left to the display update.
	/// </summary>
	void Start()
	{
		// 表示更新で処理しているのでStartでは無効化しておく
		GetComponentFromName<Image>("@TutorialImage").gameObject.SetActive(false);
	}
}
