/*
 * Shows a character's attribute icon and highlights matchups against its current target. Init
 * stores the character and attribute and sets the icon texture. Update then compares the target's
 * attribute with this one each frame through AttributeManager, and shows either the "@Weak" or the
 * "@Strong" object but never both.
 */
using HERO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 属性アイコンの制御.
/// </summary>
public class StagePlayerAttributeIcon : UIBase
{
    /// <summary>
    /// 属性の有利不利のアイコンの状態を更新する.
    /// </summary>
    /// <param name="characterSync"></param>
    /// <param name="attr"></param>
    public void Init(SyncData_Character characterSync, int attr)
    {
        //	登録.
        m_characterSync = characterSync;
        m_attr = attr;

        // The icon image is looked up by this GameObject's own name.
        GetComponentFromName<RawImage>(name).texture = AttributeManager.GetTexture(attr);
    }

    private void Update()
    {
        //	登録されていなかったらおかしい
        if (m_characterSync == null)
        {
            // Before Init, Update does nothing, and the Weak/Strong objects keep whatever state
            // they had.
            return;
        }

        //	ステージのキャラがいなかったらおかしい
        if (m_characterSync.StageCharacter == null)
        {
            return;
        }

        bool isWeak = false;
        bool isStrong = false;

        //	相手がいなかったら
        int targetAttr = 0;
        // With no current target, 0 is passed to AttributeManager as the target attribute.
        if (m_characterSync.StageCharacter.IsDuringTarget == false)
        {
        }
        else
        {
            targetAttr = m_characterSync.StageCharacter.TargetCharacterSync.Attr;
        }

        //	弱点属性
        if (AttributeManager.IsWeak(targetAttr, m_attr) == true)
        {
            // Weak is checked first, so a pair that matched both would show only as weak.
            isWeak = true;
        }
        //	有効属性
        else if (AttributeManager.IsStrong(targetAttr, m_attr) == true)
        {
            isStrong = true;
        }

        //	切り替え
        GetComponentFromName<Animation>("@Weak").gameObject.SetActive(isWeak);
        // Both flags are written every frame, so a cleared target or changed matchup switches the
        // highlights off in the next Update.
        GetComponentFromName<Animation>("@Strong").gameObject.SetActive(isStrong);
    }

    /// <summary>
    /// 対象キャラクター.
    /// </summary>
    private SyncData_Character m_characterSync;

    /// <summary>
    /// 属性.
    /// </summary>
    private int m_attr;
}
