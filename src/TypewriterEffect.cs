/*
 * Reveals the string set through Text one character at a time on the Text component of the same
 * object. It advances m_textSpeed characters per second, driven by elapsed time in LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テキストをタイプライター風に表示するクラス
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
    /// Text
    private Text m_uiText;

    /// 現在のtext表示の経過時間
    private float m_currentTime;

    /// 対象のテキスト
    private string m_currentText;

    /// text表示スピード
    public float m_textSpeed = 15F;

    /// <summary>
    /// 対象のテキスト
    /// </summary>
    public string Text
    {
        // Setting a new string resets the timer, so the reveal starts again from the first
        // character.
        set { m_currentText = value; m_currentTime = 0.0F; }
    }

    /// <summary>
    /// 生成
    /// </summary>
    void Awake()
    {
        m_uiText = GetComponent<Text>();
    }

    /// <summary>
    /// 更新
    /// </summary>
    void LateUpdate()
    {
        if( m_uiText == null ) { return; }

        // With a null or empty string, the label keeps whatever it last showed.
        if( string.IsNullOrEmpty( m_currentText ) ) { return; }

        //表示文字数計算
        m_currentTime += Time.deltaTime * m_textSpeed;

        //タイプ設定
        int length = Mathf.Min( (int)m_currentTime, m_currentText.Length );
        // For example, at speed 15 after 0.5 seconds, m_currentTime is 7.5 and 7 characters are
        // shown; the length is capped at the full string.
        m_uiText.text = m_currentText.Substring( 0, length );
    }
}
