/*
 * Shows a message with one OK button; a tap plays the confirm sound, runs the optional callback
 * and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ＯＫだけのポップアップ
/// </summary>
public class PopupOK : UIBase
{
	protected System.Action m_didTapOk;

	public virtual void Init(string msg, System.Action didTapOk = null)
	{
		m_didTapOk = didTapOk;

		// ボディートキスト
		GetComponentFromName<Text>("@Text").text = msg;

		// OKボタン
		ButtonEx btn = GetComponentFromName<ButtonEx>("@OkButton",false);
		// Uses ButtonEx when @OkButton has one; otherwise it uses the plain Button's onClick.
		if(btn != null)	btn.AddOnClickAction(DidTapOk);
		else GetComponentFromName<Button>("@OkButton").onClick.AddListener(DidTapOk);
	}

	public virtual void DidTapOk()
	{
		// 決定音
		SEManager.Play(AppDefine.SE_ID.PUSH_YES);
		// 指定外部処理
		if (m_didTapOk != null)
		{
			m_didTapOk();
		}
		// 自分自身を破棄
		Destroy(this.gameObject);
	}


}
