/*
 * Confirms a finished follow by showing the user's model icon and a message with their name. The
 * single button plays the cancel sound, runs the optional callback, then destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

using HERO;
using HERO.Net;

using Random = UnityEngine.Random;

/// <summary>
/// フォロー完了 ポップアップ
/// </summary>
public class PopupFollowReceived : UIBase
{
	/// <summary>
	/// These hold copies of Init's arguments; the code shown reads only the name and model number.
	/// </summary>
	private string m_user_id;
	private string m_user_name;
	private int m_user_rank;
	private int m_model_cn;
	
	
	public void Init(string user_id, string user_name, int user_rank, int model_cn, System.Action didTapOk = null)
	{
		m_user_id = user_id;
		m_user_name = user_name;
		m_user_rank = user_rank;
		m_model_cn = model_cn;
		//モデルのアイコンを表示
		var modelData = new ModelData(m_model_cn,1);

		var iconObj = GetComponentFromName<RectTransform>("CommonChara_in").gameObject;
		var icon = InstantiatePrefab(iconObj, "CommonChara").GetComponent<CommonCharacterIcon>();
		icon.Init(modelData);
		icon.IsName = true;

		GetComponentFromName<Text>("@message").text = string.Format("{0}さんを\nフォローしました。",m_user_name);
	

		GetComponentFromName<Button>("@NoButton").onClick.AddListener(() => {

			//キャンセル音
			SEManager.Play(AppDefine.SE_ID.PUSH_NO);

			// The callback runs before Destroy. Callers use it to close their own popup or remove
			// a list row.
			if (didTapOk != null) {
				didTapOk();
			}

			Destroy(this.gameObject);
		});
	}
}
