/*
 * Wraps the required Button so callers can register plain Action lists under integer indices; a
 * click, or Execute, runs the list for the current index. Each run is gated by
 * ButtonPressIntervalManager: IsDisable is checked first and AddDisableButton is called with
 * m_buttonDisableInterval afterwards. Start, OnEnable and OnDestroy call RemoveDisableButton for
 * this button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// ボタンへのアクセスコストを軽減する
/// </summary>
[RequireComponent (typeof(Button))]
public class ButtonEx : MonoBehaviour {

	private const int DEFAULT_ACTION_INDEX						    = 0;

	// ボタンのインデックスとアクションを保持
	private Dictionary<int, List<Action>> m_actions;
	// 現在のアクションインデックス
	private int	m_currentActionIndex;
	// 保持するボタンリスト
	private Button m_button = null;

	/// ボタンを押せるようになるまでの時間
	[SerializeField] private float	m_buttonDisableInterval	= 0.1f;
	/// 他のボタンに影響を及ぼすかどうか
	[SerializeField] private bool   m_AffectOtherButtons = true;

	private void Awake()
	{
		m_button = GetComponent<Button>();

		m_currentActionIndex = DEFAULT_ACTION_INDEX;
	}

	private void Start()
	{
		if (m_button == null)
		{
			return;	
		}

		// Subscribes once; Awake has already cached the Button.
		m_button.onClick.AddListener(OnTapThis);
		ButtonPressIntervalManager.RemoveDisableButton(this);
	}

	private void OnEnable()
	{
		ButtonPressIntervalManager.RemoveDisableButton(this);
	}

	private void OnDestroy()
	{
		ButtonPressIntervalManager.RemoveDisableButton(this);
	}

	/// <summary>
	/// ボタンの有効・無効を設定
	/// </summary>
	public bool interactable
	{
		get
		{
			if (m_button == null)
			{
				return false;
			}
			else
			{
				return m_button.interactable;
			}
		}

		set
		{
			if (m_button == null)
			{
				return;	
			}
			else
			{
				m_button.interactable = value;
			}
		}
	}

	public void Execute()
	{
		OnTapThis();	
	}

	/// <summary>
	/// ボタンのタッチ時に呼び出される
	/// </summary>
	private void OnTapThis()
	{
		// Until the first AddOnClickAction there is no dictionary, so clicks return before the
		// interval check and start no interval.
		if (m_actions == null)
		{
			return;
		}

		// 無効化されているボタンではアクションを呼び出さない
		if(ButtonPressIntervalManager.IsDisable(this, m_AffectOtherButtons))
		{
			return;
		}

		Debug.LogFormat ("OnTap ButtonEx : {0}", gameObject.name);

		if (m_actions.ContainsKey(m_currentActionIndex))
		{
			// ToArray takes a snapshot, so an action that adds or removes actions on this button
			// does not break the enumeration. An index with no entry runs nothing but still starts
			// the disable interval below.
			foreach (Action action in m_actions[m_currentActionIndex].ToArray())
			{
				if (action != null)
				{
					action();
				}
			}
		}

		ButtonPressIntervalManager.AddDisableButton(this, m_buttonDisableInterval);
	}

	/// <summary>
	/// ボタンのアクションを設定
	/// </summary>
	/// <param name="action">設定するアクション</param>
	/// <param name="index">アクションのインデックス</param>
	public void AddOnClickAction(Action action, int index = DEFAULT_ACTION_INDEX)  
	{
		if (m_actions == null)
		{
			m_actions = new Dictionary<int, List<Action>>();
		}

		if (m_actions.ContainsKey(index) == false)
		{
			// Each index gets its list on first use; the same action may be added more than once
			// and then runs once per entry.
			m_actions.Add(index, new List<Action>());
		}

		m_actions[index].Add(action);
	}

	/// <summary>
	/// ボタンのアクションをすべて削除
	/// </summary>
	/// <param name="index">アクションのインデックス</param>
	public void RemoveAllOnClickAction(int index = DEFAULT_ACTION_INDEX)
	{
		if (m_actions != null && m_actions.ContainsKey(index))
		{
			// The key and its now empty list remain.
			m_actions[index].Clear();
		}
	}

	/// <summary>
	/// ボタンのアクションを削除
	/// </summary>
	/// <param name="action">削除するアクション</param>
	/// <param name="index">アクションのインデックス</param>
	public void RemoveOnClickAction(Action action, int index = DEFAULT_ACTION_INDEX)
	{
		if (m_actions != null && m_actions.ContainsKey(index))
		{
			foreach (Action act in m_actions[index])
			{
				if (act == action)
				{
					// Only the first equal delegate is removed, and the loop must stop right
					// after, because changing the list invalidates the foreach enumerator.
					m_actions[index].Remove(action);
					break;
				}
			}
		}
	}

	/// <summary>
	/// 現在のインデックスを取得
	/// </summary>
	public int CurrentIndex
	{
		get { return m_currentActionIndex; }
		private set { m_currentActionIndex = value; }
	}
}
