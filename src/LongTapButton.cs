using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 長押しでリスナーを呼ぶ. 押している間に一度だけ呼ぶ.
/// </summary>
public class LongTapButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public float longTapSeconds = 0.5f;

	private UnityEvent m_onLongTap = new UnityEvent();
	private float m_pressingSeconds;
	private bool m_isPressing;

	public void AddListener(UnityAction action)
	{
		m_onLongTap.AddListener(action);
	}

	public void RemoveAllListeners()
	{
		m_onLongTap.RemoveAllListeners();
	}

	private void Update()
	{
		if (!m_isPressing)
		{
			return;
		}
		// Scaled time: while Time.timeScale is 0 the hold never reaches longTapSeconds.
		m_pressingSeconds += Time.deltaTime;
		if (m_pressingSeconds >= longTapSeconds)
		{
			// Cleared before Invoke so the event fires once per press and needs a new pointer down
			// to fire again.
			m_isPressing = false;
			m_onLongTap.Invoke();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		m_isPressing = true;
		m_pressingSeconds = 0f;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Releasing early resets nothing but the flag. The next press restarts the count from 0.
		m_isPressing = false;
	}
}
