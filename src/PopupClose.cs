/*
 * Shows a message with one close button; a tap plays the confirm sound, runs the optional
 * callback, then destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// とじるだけのポップアップ
/// </summary>
public class PopupClose : UIBase
{
	protected System.Action m_didTapClose;

	public virtual void Init(string msg, System.Action didTapClose = null)
	{
		m_didTapClose = didTapClose;

		// ボディートキスト
		GetComponentFromName<Text>("@Text").text = msg;

		// とじるボタン
		GetComponentFromName<Button>("@CloseButton").onClick.AddListener(DidTapClose);
	}


	public virtual void DidTapClose()
	{
		SEManager.Play(AppDefine.SE_ID.PUSH_YES);
		
		// 指定外部処理
		if (m_didTapClose != null)
		{
			// The callback runs before Destroy, and Unity destroys the object at the end of the
			// frame, so the callback can still use this popup.
			m_didTapClose();
		}
		// 自分自身を破棄
		Destroy(this.gameObject);
	}
}
