/*
 * Generic yes/no popup. Init sets the message and stores the two callbacks. Each button runs its
 * callback, plays a sound and destroys the popup. Subclasses may override all three methods.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using HERO;
using HERO.Net;

public class PopupYN : UIBase
{
    protected System.Action m_didTapYes;
    protected System.Action m_didTapNo;

    public virtual void Init(
        string msg,
        System.Action didTapYes = null,
        System.Action didTapNo = null
    )
    {
        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;
        GetComponentFromName<Text>("@Text", true).text = msg;
        GetComponentFromName<Button>("@YesButton", true).onClick.AddListener( () => { DidTapYes(); });
        GetComponentFromName<Button>("@NoButton", true).onClick.AddListener( () => { DidTapNo(); });
    }

    public virtual void DidTapYes()
    {
        if (m_didTapYes != null)
        {
            // The callback runs before Destroy, so it can open another popup or reactivate hidden
            // UI, as the other popups here do.
            m_didTapYes();
        }

        SEManager.Play("se101");

        Destroy(gameObject);
    }

    public virtual void DidTapNo()
    {
        if (m_didTapNo != null)
        {
            m_didTapNo();
        }

        SEManager.Play("se102");

        Destroy(gameObject);
    }
}
