/*
 * Keeps a single scene-wide stage HUD and exposes its root, UI camera and state through static
 * members, most of which return null or false, or do nothing, until Awake has registered an
 * instance. Showing the HUD is reference-counted: each IsEnabled = true should be balanced by an
 * IsEnabled = false. The root is shown by scaling it to one and hidden by scaling it to zero, not
 * by deactivating it. BtnInteractable locks or greys the stage controls, and
 * CharacterChangeAnimation runs a coroutine on the instance that waits for an animation to stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System;

public class StageUIManager : UIBase
{
    private static StageUIManager instance;

    public Transform m_rootNode;
    public Camera m_uiCamera;

    public static GameObject BaseNode
    {
        get
        {
            if (instance == null)
            {
                return null;
            }
            return instance.gameObject;
        }
    }

    public static GameObject RootNode
    {
        get
        {
            if (instance == null)
            {
                return null;
            }
            return instance.m_rootNode.gameObject;
        }
    }

    public static Camera UICamera
    {
        get
        {
            if (instance == null)
            {
                return null;
            }
            return instance.m_uiCamera;
        }
    }

    /// <summary>
    /// Counts outstanding enable requests, and the HUD counts as enabled while this is above zero.
    /// For example, two callers set true (count 2) and one sets false (count 1), so the HUD stays
    /// shown.
    /// </summary>
    private int m_enabledCount;
    public static bool IsEnabled
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            return instance.m_enabledCount > 0;
        }
        set
        {
            if (instance == null)
            {
                return;
            }
            if (value)
            {
                instance.m_enabledCount++;
            }
            else
            {
                instance.m_enabledCount--;
            }

            // Visibility is recomputed from the count after every change, so an extra false that
            // drives it below zero keeps the HUD hidden until enough trues bring it back above
            // zero.
            if (IsEnabled)
            {
                Visible = true;
            }
            else
            {
                Visible = false;
            }
        }
    }

    private static readonly Vector3 HideVec = Vector3.zero;
    private static readonly Vector3 ShowVec = Vector3.one;

    /// <summary>
    /// Reads and writes the root's localScale through RootNode with no instance check of its own,
    /// so callers check instance first.
    /// </summary>
    private static bool Visible
    {
        get
        {
            // Only a scale of exactly one reads as visible, and any other scale reads as hidden.
            return RootNode.transform.localScale == ShowVec;
        }
        set
        {
            Vector3 vec = HideVec;
            if (value)
            {
                vec = ShowVec;
            }

            RootNode.transform.localScale = vec;
        }
    }

    public static bool BtnInteractable
    {
        get
        {
            // The getter always reports true, and only the setter has any effect.
            return true;
        }
        set
        {
            if (instance == null)
            {
                return;
            }

            // The special-attack buttons are changed only when disabling, and setting true leaves
            // their interactable state as it was.
            if (!value)
            {
                var charDataUI = instance.GetComponentFromName<UIBase>("StageCharaPlayerNEW", true);
                for (int c = 1; c <= 3; ++c)
                {
                    // Button names use two-digit padding, so c = 1 gives BtnSpAttack_01. A slot
                    // with no such child or no @Button is skipped.
                    var charDataObjSa = charDataUI.GetComponentFromName<RectTransform>(string.Format("BtnSpAttack_{0}", c.ToString("d2")), true);
                    if (charDataObjSa == null)
                    {
                        continue;
                    }

                    var charDataSaButton = AppUtil.FindObjectFromName<MultiImageButton>(charDataObjSa.gameObject, "@Button", true);
                    if (charDataSaButton == null)
                    {
                        continue;
                    }

                    charDataSaButton.interactable = value;
                }
            }

            instance.GetComponentFromName<Button>("Stage_StrategyChange", true).interactable = value;
            instance.GetComponentFromName<Button>("StageBtnStop", true).interactable = value;

            // White when enabled and mid grey (128/255, about 0.5) when disabled. c0 carries the
            // same colour into the per-character loop below.
            Color c0 = new Color(1f, 1f, 1f);

            if (value)
            {
                instance.GetComponentFromName<Image>("AUTO", true).color = c0;
                instance.GetComponentFromName<Image>("FULLAUTO", true).color = c0;
            }
            else
            {
                c0 = new Color(128 / 255f, 128 / 255f, 128 / 255f);
                instance.GetComponentFromName<Image>("AUTO", true).color = c0;
                instance.GetComponentFromName<Image>("FULLAUTO", true).color = c0;
            }

            // Slots 1 to 3 are updated only where a synced character exists and its
            // StageStatusNN_in panel is found, for example StageStatus02_in for i = 2.
            for (int i = 1; i <= 3; i++)
            {
                // main chara is part 1,2,3
                var syncCharacter = StagePlayerCharacter.GetCharacterSyncFromIndex(i);
                if (syncCharacter == null)
                {
                    continue;
                }

                var characterStatusObj = instance.GetComponentFromName<RectTransform>(string.Format("StageStatus{0}_in", i.ToString("d2")), true);
                if (characterStatusObj == null)
                {
                    continue;
                }

                if (value)
                {
                    AppUtil.FindObjectFromName<Image>(characterStatusObj.gameObject, "@SMASHGauge", true).color = c0;
                    AppUtil.FindObjectFromName<Image>(characterStatusObj.gameObject, "SMASHGauge_Max", true).color = c0;
                    // The max-gauge animation is resumed when enabling and stopped when disabling,
                    // together with the colour change.
                    AppUtil.FindObjectFromName<Animation>(characterStatusObj.gameObject, "@SMASHGauge_Max", true).Play();
                    AppUtil.FindObjectFromName<Image>(characterStatusObj.gameObject, "effImageText", true).color = c0;
                }
                else
                {
                    c0 = new Color(128 / 255f, 128 / 255f, 128 / 255f);
                    AppUtil.FindObjectFromName<Image>(characterStatusObj.gameObject, "@SMASHGauge", true).color = c0;
                    AppUtil.FindObjectFromName<Image>(characterStatusObj.gameObject, "SMASHGauge_Max", true).color = c0;
                    AppUtil.FindObjectFromName<Animation>(characterStatusObj.gameObject, "@SMASHGauge_Max", true).Stop();
                    AppUtil.FindObjectFromName<Image>(characterStatusObj.gameObject, "effImageText", true).color = c0;
                }
            }
        }
    }

    void Awake()
    {
        // The first instance wins. A later duplicate destroys only this component and not its
        // GameObject.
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
        // The HUD starts hidden whatever the counter holds, and IsEnabled must be set to true
        // afterwards to show it.
        Visible = false;
    }

    /// <summary>
    /// Runs the coroutine on the registered instance. If the animation has already stopped,
    /// onFinished is called at once, inside StartCoroutine.
    /// </summary>
    public static void CharacterChangeAnimation(Animation anim, Action onFinished)
    {
        instance._CharacterChangeAnimation(anim, onFinished);
    }

    private void _CharacterChangeAnimation(Animation anim, Action onFinished)
    {
        StartCoroutine(IEWaitCharacterChangeAnimation(anim, onFinished));
    }

    private IEnumerator IEWaitCharacterChangeAnimation(Animation anim, Action onFinished)
    {
        // Polls once per frame. If this GameObject is deactivated or destroyed first, the
        // coroutine stops and onFinished is never called.
        while (anim.isPlaying)
        {
            yield return null;
        }

        if (onFinished != null)
        {
            onFinished();
        }
    }
}
