/*
 * Tracks the tactic shown for an allied character. Assigning Strategy stores a changed value and
 * plays this object's Animation. The displayed text changes only when ApplyStrategyName is called,
 * which writes the current tactic's name into the Text on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクターの戦略.
/// </summary>
public class StageMultiPlayerStrategy : UIBase
{
    /// <summary>
    /// 現在の戦術.
    /// </summary>
    private StageCharacter.Tactics m_currentTactics;

    /// <summary>
    /// アニメーション.
    /// </summary>
    private Animation m_animationObj;

    /// <summary>
    /// テキスト表示.
    /// </summary>
    private Text m_textObj;

    private void Awake()
    {
        // The Animation and Text are looked up on this same object and may be null; each use
        // checks for that.
        m_animationObj = this.GetComponent<Animation>();
        m_textObj = this.GetComponent<Text>();
    }

    /// <summary>
    /// 戦略.
    /// </summary>
    public StageCharacter.Tactics Strategy
    {
        set
        {
            //	同じだったらやらない.
            if (m_currentTactics == value)
            {
                // Repeated assignment of the same tactic does nothing, so the animation plays only
                // on changes. Assigning the enum's default value first also counts as unchanged.
                return;
            }
            
            //	アニメーション.
            if (m_animationObj != null)
            {
                m_animationObj.Play();
            }

            // Storing the value does not update the text; ApplyStrategyName has to run for that.
            this.m_currentTactics = value;
        }
    }

    /// <summary>
    /// 戦術名を適用する.
    /// </summary>
    public void ApplyStrategyName()
    {
        Debug.Log("ApplyStrategyName :" + this.m_currentTactics.ToString());

        if (this.m_textObj != null)
        {
            this.m_textObj.text = StageCharacter.GetTacticsName(this.m_currentTactics);
        }
    }
}
