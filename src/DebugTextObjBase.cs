/*
 * Base class for debug text displays: callers set or clear text under a key, each key holding one
 * line, and a dirty flag tells the subclass's Update to redraw. Subclasses supply the drawing and
 * SetSize.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// デバッグテキストオブジェクトのベースクラス
/// </summary>
public abstract class DebugTextObjBase : UIBase
{
    [SerializeField]
    protected Transform s_positionTransform;

    protected Dictionary<string, string> m_debugText = new Dictionary<string, string>();

    protected bool m_debugTextUpdate = false;

    #region PublicMethod

    /// <summary>
    /// サイズ設定
    /// </summary>
    /// <param name="size">Size.</param>
    public abstract void SetSize(Vector2 size);

    #endregion

    #region UnityStaticMethod

    protected virtual void Start()
    {
        // Changes made before Start are not drawn until the next change or until Enable is set to
        // true.
        this.m_debugTextUpdate = false;
    }

    #endregion

    #region PublicMethod

    /// <summary>
    /// 有効性設定
    /// </summary>
    public bool Enable
    {
        get
        {
            return this.gameObject.GetActive();
        }
        set
        {
            this.gameObject.SetActive(value);
            // Showing the object forces a redraw of the current lines.
            if (value) this.m_debugTextUpdate = true;
        }
    }

    /// <summary>
    /// テキスト設定
    /// </summary>
    public void SetDebugText(string key, string text)
    {
        // A new key adds a line and an existing key is overwritten; the flag is set even when the
        // text has not changed.
        if (this.m_debugText.ContainsKey(key) == false)
        {
            this.m_debugText.Add(key, string.Empty);
        }
        this.m_debugText[key] = text;
        this.m_debugTextUpdate = true;
    }

    /// <summary>
    /// テキスト削除
    /// </summary>
    public void ClearDebugText(string key)
    {
        // Unknown keys are ignored and cause no redraw.
        if (this.m_debugText.ContainsKey(key))
        {
            this.m_debugText.Remove(key);
            this.m_debugTextUpdate = true;
        }
    }

    /// <summary>
    /// オフセット位置設定
    /// </summary>
    /// <param name="offset">Offset.</param>
    public virtual void SetOffset(Vector3 offset)
    {
        this.s_positionTransform.localPosition = offset;
    }

    #endregion
}
