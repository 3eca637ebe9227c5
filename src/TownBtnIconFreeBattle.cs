using UnityEngine;
using UnityEngine.UI;
using HERO;

/// <summary>
/// [SE]５．タウンＴＰＯ > タウン画面のボタンの画像
/// [398]フリークエスト一覧画面
/// </summary>
public class TownBtnIconFreeBattle : TownBtnIconBase
{
}
