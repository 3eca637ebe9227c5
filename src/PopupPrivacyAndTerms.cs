/*
 * Asks the user to agree to the terms. Two buttons open the terms and the privacy policy in a web
 * view and leave the popup open. OK and Cancel each play their sound, run their optional callback,
 * then destroy the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;

// PopupPrivacyAndTerms
public class PopupPrivacyAndTerms : UIBase
{
    //＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
    
    private System.Action m_didTapOk;

    
    private System.Action m_didTapNO;


	/// <summary>
	/// 初期化.
	/// </summary>
    public void Init(System.Action didTapOk = null,  System.Action didTapNO = null)
    {

        // These are stored for DidTapOK and DidTapNO, which null-check them, so either may be left
        // out.
        m_didTapOk = didTapOk;
        m_didTapNO = didTapNO;


		// [利用規約]ボタン: 利用規約を表示。
		GetComponentFromName<Button>("@TermsOfServiceButton").onClick.AddListener(() => {
			SEManager.Play(AppDefine.SE_ID.PUSH_YES);
			WebViewManager.Open(WebViewURLType.TermsOfService, null );
		});

		// [プライバシーポリシー]ボタン: プライバシーポリシーを表示。
		GetComponentFromName<Button>("@PrivacyPolicyButton").onClick.AddListener(() => {
			SEManager.Play(AppDefine.SE_ID.PUSH_YES);
			WebViewManager.Open(WebViewURLType.PrivacyPolicy, null );
		});;

		// [はい]ボタン: 同意処理
		GetComponentFromName<Button>("@OkButton").onClick.AddListener(DidTapOK);
		
		// [キャンセル]ボタン: ポップアップを消す
		GetComponentFromName<Button>("@CancelButton").onClick.AddListener(DidTapNO);


		
    }
    

    //＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝


    /// <summary>
    /// はいボタン
    /// </summary>
    public void DidTapOK()
    {
		// 決定音
		SEManager.Play(AppDefine.SE_ID.PUSH_YES);
		// 指定外部処理
		if (m_didTapOk != null)
		{
			// The callback runs before the popup is destroyed.
			m_didTapOk();
		}
		// 自分自身を破棄
		Destroy(this.gameObject);
	
    }


    public void DidTapNO()
    {
		// キャンセル音
		SEManager.Play(AppDefine.SE_ID.PUSH_NO);
		// 指定外部処理
		if (m_didTapNO != null)
		{
			// Cancel mirrors OK but plays the cancel sound and runs the cancel callback.
			m_didTapNO();
		}
		// 自分自身を破棄
		Destroy(this.gameObject);
	
    }
}
