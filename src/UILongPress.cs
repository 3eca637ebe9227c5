/*
 * Repeats a callback while the pointer is held on this object. A press starts a timer, Update
 * fires the event once the first interval passes and then after each later interval, and release
 * or disabling the component stops it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    bool sf_CallEventFirstPress = false;
    [SerializeField]
    float sf_FirstInterval = 0.2f;
    [SerializeField]
    float sf_OtherInterval = 0.2f;

    public bool Pressed { get; private set; }
    public bool IsEnabled { get; set; }

    float m_nextTime;
    System.Action m_action;

    UnityEvent onLongPress = new UnityEvent();

    void Awake()
    {
        onLongPress.RemoveAllListeners();
        // The listener forwards to the action only when a Button on the same object exists and is
        // interactable, so a held non-interactable button, or an object without a Button, fires
        // nothing.
        onLongPress.AddListener(() =>
        {
            Button button = GetComponent<Button>();
            if (button != null && button.interactable)
            {
                this.DidLongTap();
            }
        });

        IsEnabled = true;
    }

    void Update()
    {
        // Uses unscaled real time, so repeats continue while Time.timeScale is zero. With a press
        // at 1.0s and both intervals at 0.2, calls come at about 1.2s, 1.4s and 1.6s, and stop on
        // release.
        if (IsEnabled && Pressed && m_nextTime < Time.realtimeSinceStartup)
        {
            onLongPress.Invoke();
            m_nextTime = Time.realtimeSinceStartup + sf_OtherInterval;
        }
    }

    public void OnDisable()
    {
        Pressed = false;
    }

    public void Init(System.Action action)
    {
        this.m_action = action;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Pressed = true;

        // This immediate call ignores IsEnabled, unlike the repeats in Update.
        if (sf_CallEventFirstPress)
        {
            onLongPress.Invoke();
        }

        m_nextTime = Time.realtimeSinceStartup + sf_FirstInterval;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Pressed = false;
    }

    void DidLongTap()
    {
        if (m_action != null)
        {
            m_action();
        }
    }
}
