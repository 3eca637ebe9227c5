/*
 * Turns pointer events on the "@Input" EventTrigger into tap, drag and swipe state that other code
 * polls through static members. Awake keeps the first instance as a singleton; Start registers the
 * handlers and creates a child "axis" transform used by GetAxis. A drag records its start position
 * on begin, tracks the position during the drag, and on end stores the delta as the swipe axis and
 * calls DoSlide. A horizontal swipe wider than swipeMagnitude becomes a slide on the gasha pick-up
 * panel. The static accessors return false or zero while no instance exists.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SlideJudgeManager : UIBase
{
	/// <summary> 自分のポインタ </summary>
	private static SlideJudgeManager m_instance;
	/// <summary> トリガー </summary>
	private EventTrigger m_trigger;
	/// <summary> ドラッグ開始 </summary>
	private Vector3 m_startPosition;
	/// <summary> ドラッグ位置 </summary>
	private Vector3 m_dragPosition;
	/// <summary> ドラッグフラグ </summary>
	private bool m_bDrag;
	/// <summary> クリックしたかの情報 </summary>
	private bool m_bClick;
	/// <summary> スワイプしたか </summary>
	private bool m_bSwipe;
	/// <summary> ドラッグしていた時間 </summary>
	private float m_dragTime;
	/// <summary> スワイプ時の向き </summary>
	private Vector2 m_swipeAxis;
	/// <summary> 座標軸 </summary> 
	private Transform m_axis;
	[SerializeField] // スワイプの判定(値が低いとスワイプの判定になりやすい)
	private float swipeMagnitude = 60.0f;

	public float Radius = 64.0f;

	/// <summary>
	/// クリックしたか
	/// </summary>
	public static bool IsTap
	{
		get
		{
			if (m_instance == null) return false;
			return m_instance.m_bClick;
		}
		set
		{
			if (m_instance == null) return;
			// Any assigned value clears the flag; the setter never raises it, so only
			// OnPointerClick can set a tap.
			m_instance.m_bClick = false;
		}
	}

	/// <summary>
	/// ドラッグ中？
	/// </summary>
	public static bool IsDrag
	{
		get
		{
			if (m_instance == null) return false;
			return m_instance.m_bDrag;
		}
	}

	/// <summary>
	/// スワイプしたか
	/// </summary>
	public static bool IsSwipe
	{
		get
		{
			if (m_instance == null) return false;
			return m_instance.m_bSwipe;
		}
		set
		{
			if (m_instance == null) return;
			m_instance.m_bSwipe = value;
		}
	}

	/// <summary>
	/// 軸の取得
	/// </summary>
	public static Vector2 Axis
	{
		get
		{
			if (m_instance == null) return Vector2.zero;
			// The delta runs from the drag start to the last OnDrag position. For example, a start
			// of (100,200) and a drag at (40,210) give (-60,10).
			var x = m_instance.m_dragPosition.x - m_instance.m_startPosition.x;
			var y = m_instance.m_dragPosition.y - m_instance.m_startPosition.y;
			Vector2 axis = new Vector2(x, y);
			return axis;
		}
	}

	/// <summary>
	/// スワイプ時の軸の取得
	/// </summary>
	public static Vector2 SwipeAxis
	{
		get
		{
			if (m_instance == null) return Vector2.zero;
			return m_instance.m_swipeAxis;
		}
	}

	/// <summary>
	/// ポーズする(一時停止)
	/// </summary>
	public static void Pause()
	{
		if (m_instance == null) return;
		m_instance.m_bDrag = false;
	}

	/// <summary>
	/// 入力状態のリセットをする
	/// </summary>
	public static void Reset()
	{
		IsTap = false;
		IsSwipe = false;
	}

	/// <summary>
	/// 回す向きの取得
	/// </summary>
	public static Vector3 GetAxis(Transform target, Vector2 axis)
	{
		// Needs an instance whose Start has run, since m_axis is created there. The frame's up is
		// the target's up and its forward is perpendicular to the camera's right, so axis.x and
		// axis.y map onto the plane normal to target.up.
		m_instance.m_axis.rotation = Quaternion.LookRotation(Vector3.Cross(StageCameraManager.Transform.right, target.up), target.up);

		return m_instance.m_axis.TransformVector(new Vector3(axis.x, 0, axis.y));
	}

	#region クラスメソッド(UnityEvents)

	/// <summary>
	/// 起動開始処理
	/// </summary>
	private void Awake()
	{
		if (m_instance != null)
		{
			// Only this component is destroyed; the GameObject and its other components stay.
			Destroy(this);
			return;
		}
		m_instance = this;
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	private void Start()
	{
		m_trigger = GetComponentFromName<EventTrigger>("@Input", true);
		AddEventTrigger(EventTriggerType.Drag, OnDrag);
		AddEventTrigger(EventTriggerType.EndDrag, OnEndDrag);
		AddEventTrigger(EventTriggerType.BeginDrag, OnBeginDrag);
		AddEventTrigger(EventTriggerType.PointerDown, OnPointerDown);
		AddEventTrigger(EventTriggerType.PointerClick, OnPointerClick);
		var gameObject = new GameObject("axis");
		m_axis = gameObject.transform;
		m_axis.SetParent(transform, false);
		return;
	}

	/// <summary>
	/// Eventの追加
	/// </summary>
	private void AddEventTrigger(EventTriggerType type, Action<PointerEventData> didEvent)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = type;
		// The EventTrigger passes BaseEventData, which is cast to PointerEventData for the
		// handlers.
		entry.callback.AddListener((data) => { didEvent.Invoke((PointerEventData)data); });
		m_trigger.triggers.Add(entry);
		return;
	}

	/// <summary>
	/// ドラッグの開始の処理
	/// </summary>
	public void OnBeginDrag(PointerEventData data)
	{
		m_bDrag = true;
		m_startPosition = data.position;
		m_dragTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// ドラッグの更新処理
	/// </summary>
	public void OnDrag(PointerEventData data)
	{
		m_dragPosition = data.position;
	}

	/// <summary>
	/// ドラッグの終了処理
	/// </summary>
	public void OnEndDrag(PointerEventData data)
	{
		m_bSwipe = true;
		m_swipeAxis = Axis;
		DoSlide();
		m_bDrag = false;
	}

	public void OnPointerDown(PointerEventData data)
	{
		// Pressing clears the drag flag, so a press that ends without dragging can register as a
		// tap in OnPointerClick.
		m_bDrag = false;
	}

	public void OnPointerClick(PointerEventData data)
	{
		if (m_bDrag)
		{
			return;
		}
		m_bClick = true;
	}

	/// <summary>
	/// スワイプ処理
	/// </summary>
	private void DoSlide()
	{
		// Only the horizontal component counts. With the default 60, x = -45 is ignored, while x =
		// 80 triggers LeftSlideButton, so a rightward swipe slides left.
		if (Math.Abs(m_swipeAxis.x) < swipeMagnitude)
		{
			return;
		}
		if (0 < m_swipeAxis.x)
		{
			GetComponentFromName<PickUpImageManager>("@GashaMainPanel", true).LeftSlideButton_OnClick();
		}
		else if (m_swipeAxis.x < 0)
		{
			GetComponentFromName<PickUpImageManager>("@GashaMainPanel", true).RightSlideButton_OnClick();
		}
		// Tap and swipe flags are cleared only after a slide; a swipe below the threshold leaves
		// IsSwipe true for pollers.
		Reset();
	}
	#endregion
}
