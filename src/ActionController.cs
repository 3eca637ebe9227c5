/*
 * Turns pointer events on a child object named "@Input" into a virtual joystick and tap and swipe
 * flags, which other code reads through static members of one shared instance. Start registers the
 * handlers on that object's EventTrigger. BeginDrag records the start position and time, Drag
 * tracks the current position, and EndDrag flags a swipe when the drag lasted under 0.2 seconds.
 * Axis scales the offset from start to current position by Radius and caps its length at 1, and
 * GetAxis turns such a vector into a world direction relative to the stage camera. LateUpdate
 * shows and orients the stick images while a drag is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

///////////////////////////////////////////////////////////////////////////////////
//
//	ActionController
//	最上位UIコントロール
//
///////////////////////////////////////////////////////////////////////////////
public class ActionController : UIBase
{
	// タッチデバイス用コントロールクラス
	static ActionController m_instance = null;
	EventTrigger m_trigger = null;
	Vector3 m_startPosition = Vector3.zero;
	Vector3 m_dragPosition = Vector3.zero;
	// ドラッグ中か
	bool m_bDrag = false;
	// クリック時か
	bool m_bClick = false;
	// スワイプしたか
	bool m_bSwipe = false;
	float m_dragTime = 0; // ドラッグ中経過時間
	Vector2 m_swipeAxis = Vector2.zero; // スワイプ方向

	// コントローラーの半径
	public float Radius = 64.0f;
	Transform m_axis = null;

	/// <summary>
	/// Any assignment, true or false, clears the tap flag, so a caller consumes a tap by assigning
	/// to it. Every static accessor returns a neutral value when no instance exists.
	/// </summary>
	public static bool IsTap { get { if (m_instance == null) { return false; } return m_instance.m_bClick; } set { if (m_instance == null) { return; } m_instance.m_bClick = false; } }
	public static bool IsDrag { get { if (m_instance == null) { return false; } return m_instance.m_bDrag; } }
	public static bool IsSwipe { get { if (m_instance == null) { return false; } return m_instance.m_bSwipe; } set { if (m_instance == null) { return; } m_instance.m_bSwipe = value; } }
	public static Vector2 Axis
	{
		get
		{
			if (m_instance == null) { return Vector2.zero; }
			if (!m_instance.m_bDrag) { return Vector2.zero; }

			// Example: with Radius 64, a drag 32 px right and 96 px up gives (0.5, 1.5). Its
			// length is about 1.58, so it is normalized to about (0.32, 0.95).
			float fx = (m_instance.m_dragPosition.x - m_instance.m_startPosition.x) / m_instance.Radius;
			float fy = (m_instance.m_dragPosition.y - m_instance.m_startPosition.y) / m_instance.Radius;
			Vector2 v = new Vector2(fx, fy);

			if (v.magnitude > 1.0f)
			{
				v.Normalize();
			}
			return v;
		}
	}
	public static Vector2 SwipeAxis { get { if (m_instance == null) { return Vector2.zero; } return m_instance.m_swipeAxis; } }
	// ドラッグ中断
	public static void Pause()
	{
		if (m_instance == null) { return; }
		m_instance.m_bDrag = false;
	}
	// リセット
	public static void Reset()
	{
		IsTap = false;
		IsSwipe = false;
	}
	// 制御方向計算
	public static Vector3 GetAxis(Transform target, Vector2 axis)
	{
		// The helper transform faces along the camera's right crossed with the target's up. Stick
		// x then follows the camera's right, and stick y points away from the camera in the
		// target's horizontal plane.
		m_instance.m_axis.rotation = Quaternion.LookRotation(Vector3.Cross(StageCameraManager.Transform.right, target.up), target.up);

		// Stick x and y become the local x and z of that frame.
		return m_instance.m_axis.TransformVector(new Vector3(axis.x, 0.0f, axis.y));
	}
	// Awake 起動時処理
	private void Awake()
	{
		// Only the first instance becomes the shared one. Any later one destroys this component,
		// not its GameObject.
		if (m_instance == null)
		{
			m_instance = this;
		}
		else
		{
			Destroy(this);
		}
	}
	// Start 開始時処理
	void Start()
	{
		// イベントトリガー
		m_trigger = GetComponentFromName<EventTrigger>("@Input");
		// Registration must come after the lookup above, because AddEventTrigger writes into
		// m_trigger's list of entries.
		AddEventTrigger(EventTriggerType.Drag, OnDrag);
		AddEventTrigger(EventTriggerType.EndDrag, OnEndDrag);
		AddEventTrigger(EventTriggerType.BeginDrag, OnBeginDrag);
		AddEventTrigger(EventTriggerType.PointerDown, OnPointerDown);
		AddEventTrigger(EventTriggerType.PointerClick, OnPointerClick);

		// 制御軸生成
		GameObject obj = new GameObject("axis");
		// This child transform serves only as the reusable rotation frame for GetAxis, so GetAxis
		// relies on Start having created it.
		m_axis = obj.transform;
		m_axis.SetParent(transform, false);
	}

	// イベントトリガーコールバックの追加
	void AddEventTrigger(EventTriggerType type, Action<PointerEventData> didEvent)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = type;
		// The cast relies on the trigger passing PointerEventData, which the pointer event types
		// registered in Start do.
		entry.callback.AddListener((data) => { didEvent((PointerEventData)data); });
		m_trigger.triggers.Add(entry);
	}

	// イベントトリガー用ビギンドラッグ
	public void OnBeginDrag(PointerEventData data)
	{
		m_bDrag = true;
		m_startPosition = data.position;
		// Real time is used so that swipe timing is not affected by Time.timeScale.
		m_dragTime = Time.realtimeSinceStartup;
	}

	// イベントトリガー用ドラッグ中
	public void OnDrag(PointerEventData data)
	{
		m_dragPosition = data.position;
	}

	// イベントトリガー用エンドドラッグ
	public void OnEndDrag(PointerEventData data)
	{
		// ドラッグ時間で
		if (Time.realtimeSinceStartup - m_dragTime < 0.2f)
		{
			// スワイプと判定する
			m_bSwipe = true;
			// Axis is read before m_bDrag is cleared below, because Axis returns zero once
			// dragging stops. A release within 0.2 s therefore stores the direction of that quick
			// flick.
			m_swipeAxis = Axis;
		}

		// ドラッグ中断
		m_bDrag = false;
	}

	// イベントトリガー用ポインターダウン
	public void OnPointerDown(PointerEventData data)
	{
		// ドラッグ中断
		m_bDrag = false;
	}

	// イベントトリガー用クリック
	public void OnPointerClick(PointerEventData data)
	{
		// A click that arrives while a drag is still flagged is not counted as a tap.
		if (m_bDrag)
		{
			return;
		}

		m_bClick = true;
	}

	// LateUpdate 更新後処理
	void LateUpdate()
	{
		// The base image is visible only during a drag. All three images are looked up by name
		// every frame.
		GetComponentFromName<Image>("@BaseImage").gameObject.SetActive(m_bDrag);
		if (m_bDrag)
		{
			// コントローラー位置をタッチした場所にする
			GetComponentFromName<Image>("@BaseImage").transform.position = m_startPosition;

			Vector2 v = Axis;
			// Atan2(x, y) measures the angle from straight up, and the sign is flipped for z
			// rotation. For example, v = (1, 0) gives Euler z = -90, which turns the stick to
			// point right.
			GetComponentFromName<Image>("@StickImage").transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg);
			// The stretch along y grows from 0.3 at rest to 1.0 at full deflection. For example,
			// an axis length of 0.5 gives 0.65.
			GetComponentFromName<Image>("@StickImage").transform.localScale = new Vector3(1.0f, 0.3f + 0.7f * v.magnitude, 1.0f);
		}
	}
}
