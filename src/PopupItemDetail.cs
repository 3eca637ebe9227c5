/*
 * Item detail popup that, as shown, only stores the optional callback passed to Init.
 */
using HERO.Net.Master;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム詳細ポップアップ
/// </summary>
public class PopupItemDetail : UIBase
{
	private HERO.ItemData m_itemData;
	private Action callback;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(HERO.ItemData item, Action action = null)
	{
		callback = action;
	}
}
