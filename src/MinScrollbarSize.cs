/*
 * Keeps a scrollbar handle at least minSize long, as a fraction of the track. The size is checked
 * at Start, on each value change of the scrollbar or scroll rect, and in each LateUpdate, which
 * catches size changes that raise neither event.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スクロールバーの最低サイズを設定する
/// </summary>
public class MinScrollbarSize : MonoBehaviour
{
	public ScrollRect scrollRect;
	public Scrollbar scrollbar;
	public float minSize = 0.2f;

	void Start()
	{
		// Without both references, no listeners are added.
		if (scrollRect == null || scrollbar == null)
		{
			return;
		}

		// Scrollbarが変更されたときのイベントを登録
		scrollbar.onValueChanged.AddListener
		(
		    delegate (float value)
			{
				SetScrollbarSize();
			}
		);

		// Scroll Rectが変更されたときのイベントを登録
		scrollRect.onValueChanged.AddListener
		(
		    delegate (Vector2 value)
			{
				SetScrollbarSize();
			}
		);

		// 最初は一回サイズを調整しておく
		SetScrollbarSize();
	}

	void LateUpdate()
	{
		if (scrollbar.size >= minSize)
		{
			return;
		}

		SetScrollbarSize();
	}

	void SetScrollbarSize()
	{
		if (scrollbar.size < minSize)
		{
			scrollbar.size = minSize;
		}
	}
}
