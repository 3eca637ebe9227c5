/*
 * Draws the shared debug lines into a UI Text on a panel, rebuilding the string only when a change
 * has flagged it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デバッグテキストオブジェクトクラス
/// </summary>
public class DebugUIText : DebugTextObjBase
{
    [SerializeField]
    private Text s_uiText;

    [SerializeField]
    private Image s_uiPanel;

    #region UnityStaticMethod

    protected void Update()
    {
        if (this.m_debugTextUpdate && this.s_uiText != null)
        {
            string str = string.Empty;
            foreach (KeyValuePair<string, string> value in this.m_debugText)
            {
                // Each value becomes one line with a trailing newline, in the dictionary's
                // enumeration order.
                str += value.Value + "\n";
            }

            this.s_uiText.text = str;
            this.m_debugTextUpdate = false;
        }
    }

    #endregion

    #region PublicMethod

    /// <summary>
    /// サイズ設定
    /// </summary>
    /// <param name="size">Size.</param>
    public override void SetSize(Vector2 size)
    {
        // The Vector2 size becomes the panel's x and y scale, and its z scale becomes 0.
        this.s_uiPanel.transform.localScale = size;
    }

    #endregion
}
