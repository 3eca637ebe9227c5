/*
 * Wires one tap target. Init stores a callback, and the @TargetButton listener added in Start
 * calls whichever callback is stored at click time, so Init may come before or after Start, and a
 * second call replaces the first. Init does nothing until Awake has registered the instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TargetController : UIBase
{
    private static TargetController instance;
    
    private Action m_didTap;

    public static void Init(Action didTap)
    {
        if (instance == null)
        {
            return;
        }

        instance._Init(didTap);
    }

    private void _Init(Action didTap)
    {
        m_didTap = didTap;
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        var targetButton = GetComponentFromName<Button>("@TargetButton", true);

        targetButton.onClick.AddListener(() =>
        {
            if (m_didTap != null)
            {
                m_didTap();
            }
        });
    }
}
