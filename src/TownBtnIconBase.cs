/*
 * Base for town buttons that play a named clip while shown and run a callback on tap, unless a
 * rank limitation component blocks it, in which case that component's popup appears. Init stores
 * the callback and animation flag, applies the animation, hooks the click and calls the
 * LoadIconImage hook, which does nothing unless a subclass overrides it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;

public abstract class TownBtnIconBase : UIBase
{
    [SerializeField]
    public string AnimationName = string.Empty;
    protected Action m_onTapThis;
    protected bool m_isAnimation = false; // 表示時にアニメーションするかどうか

    public virtual void Init(ResRQuestList.QuestEx questData, bool isAnimation, Action onTapThis)
    {
        m_onTapThis = onTapThis;
        m_isAnimation = isAnimation;
        SetAnimation(m_isAnimation);

        GetComponent<ButtonEx>().AddOnClickAction(OnTapThis);

        // アイコン切り替え
        LoadIconImage(questData);
    }

    protected virtual void LoadIconImage(ResRQuestList.QuestEx questData)
    {
    }

    protected virtual void OnTapThis()
    {
        SEManager.Play("se101");

        // 制限をかける
        TownLimitationByRank limitByRank = GetComponent<TownLimitationByRank>();
        if (limitByRank == null || !limitByRank.CurrentLimitation)
        {
            if (m_onTapThis != null)
                m_onTapThis();
        }
        else
        {
            limitByRank.ShowLimitationPopup();
        }
    }

    protected virtual void OnEnable()
    {
        // Reapplies the flag on every activation; before Init it is false, so the clip is stopped.
        SetAnimation(m_isAnimation);
    }

    protected virtual void SetAnimation(bool animation)
    {
        var animationControl = GetComponent<Animation>();
        if (animationControl != null)
        {
            // Playing needs a non-empty clip name and a true flag; otherwise the named clip is
            // stopped.
            if(!string.IsNullOrEmpty(AnimationName)
                && animation != false)
            {
                animationControl.Play(AnimationName);
            }
            else
            {
                animationControl.Stop(AnimationName);
            }
        }

    }
}
