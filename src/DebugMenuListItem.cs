/*
 * A row in the debug menu: Init shows the label and wires the row's button so that a tap runs the
 * given callback.
 */
using System;
using UnityEngine.UI;

/// <summary>
/// デバッグメニューのリストアイテムクラス
/// </summary>
public class DebugMenuListItem : UIBase
{
    private Action m_didTap = null;

    #region PublicMethod

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(string text, Action didTap)
    {
        this.m_didTap = didTap;

        this.GetComponentFromName<Text>("@Title", true).text = text;
        // Each Init call adds another listener, so calling Init twice runs the newest callback
        // twice per tap.
        this.GetComponentFromName<Button>(this.name, true).onClick.AddListener(() => this.DidTapItem());
    }

    #endregion

    #region PrivateMethod

    /// <summary>
    /// メニューアイテムをタップした時にコールされます
    /// </summary>
    private void DidTapItem()
    {
        if (this.m_didTap != null) this.m_didTap();
    }

    #endregion
}
