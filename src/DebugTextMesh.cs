/*
 * Draws the shared debug lines into a 3D TextMesh over a scaled quad, rebuilding the text only on
 * frames after a change has flagged it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// デバッグテキストオブジェクトクラス
/// </summary>
public class DebugTextMesh : DebugTextObjBase
{
    [SerializeField]
    private TextMesh s_textMesh;

    [SerializeField]
    private Transform s_quadTransform;

    #region UnityStaticMethod

    protected void Update()
    {
        if (this.m_debugTextUpdate && this.s_textMesh != null)
        {
            string str = string.Empty;
            foreach (KeyValuePair<string, string> value in this.m_debugText)
            {
                // Each value becomes its own line, in the dictionary's enumeration order; for
                // example, the values "60" and "ok" give "60\nok\n".
                str += value.Value + "\n";
            }

            this.s_textMesh.text = str;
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
        this.s_quadTransform.localScale = size;
        // The text is placed at half the size; for example, size (4, 2) puts it at (2, 1, 0.001).
        this.s_textMesh.transform.localPosition = new Vector3(size.x * 0.5f, size.y * 0.5f, 0.001f);
    }

    #endregion
}
