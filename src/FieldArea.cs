using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Latches on the first trigger entry by any collider and never resets; IsEnter stays true for the
/// life of the object.
/// </summary>
public class FieldArea : MonoBehaviour
{
    // 侵入フラグ
    bool m_bEnter = false;

    /// <summary>
    /// 侵入プロパティ
    /// </summary>
    public bool IsEnter { get { return m_bEnter; } }

    /// <summary>
    /// 衝突
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        if (m_bEnter) { return; }
        m_bEnter = true;
    }
}
