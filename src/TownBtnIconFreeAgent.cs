using UnityEngine;
using UnityEngine.UI;
using HERO;

/// <summary>
/// [SE]５．タウンＴＰＯ > タウン画面のボタンの画像
/// [398]（エージェントクエスト）クエスト配属一覧画面
/// </summary>
public class TownBtnIconFreeAgent : TownBtnIconBase
{
}
