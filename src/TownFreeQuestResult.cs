/*
 * Plays the result presentation for a finished dispatch. A result value of 2 picks the
 * great-success animation root and clip; any other value uses the normal-success pair, and the
 * other root is deactivated. The quest detail text, level and rare mark are written onto the
 * screen and into a result list item made under the active root's Description_Set. The Next button
 * inside the active root invokes the callback and then destroys the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;

/// <summary>
/// クエスト結果画面(遠征調査クエスト)
/// </summary>	
public class TownFreeQuestResult : UIBase
{
	//----------------------------------------
	// メンバ変数
	//----------------------------------------
	HERO.ModelData m_characterData = null;
	/// <summary>
	/// Clip name passed to the character animation for a normal success.
	/// </summary>
	private const string ANIMATION_SUCCESS = "Town_FreeQuest_Result_in";

	/// <summary>
	/// Clip name passed for a great success.
	/// </summary>
	private const string ANIMATION_SUCCESS_GREAT = "Town_FreeQuest_Result_in_2";

	//----------------------------------------
	// プロパティ
	//----------------------------------------
	#region
	#endregion

	//----------------------------------------
	// パブリックメソッド
	//----------------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(ResRQuestList.QuestEx questData, ResRQuestResult.QuestResult questResult, System.Action onTapNext){

		m_characterData = HERONetwork.ModelInfo.GetDataFromID(questData.SendModelId);

		string anim_flag  = "anim_success";
		string anim_choice = "anim_GreatSuccess";

		string animation = ANIMATION_SUCCESS;

		bool isGreat = false;

		// anim_flag names the root to show and anim_choice the root to hide; a result of 2 swaps
		// the two names.
		if (questResult.result == 2) {
			anim_flag  = "anim_GreatSuccess";
			anim_choice = "anim_success";

			animation = ANIMATION_SUCCESS_GREAT;

			isGreat = true;
		}

		GetComponentFromName<AgentCharacterAnimation> (anim_flag, true).gameObject.SetActive(true);
		GetComponentFromName<AgentCharacterAnimation> (anim_choice, true).gameObject.SetActive(false);

		// isGreat and the clip name are passed together, so the shown root, its clip and the flag
		// always agree.
		GetComponentFromName<AgentCharacterAnimation> (anim_flag, true).Init (m_characterData, animation, isGreat);

		GetComponentFromName<Text>("@Text_Description", true).text = questData.Detail; //調査メッセージ
		GetComponentFromName<Text>("@EnemyLv", true).text = questData.Level.ToString(); //レーダー反応レベル

		if (!questData.IsRare) {
			GetComponentFromName<Image>("@RARE", true).gameObject.SetActive(false); //レアA非表示
		}
		SEManager.Play("se448");

		// Only the Next button under the shown root gets a listener.
		AppUtil.FindObjectFromName<Button>(gameObject, anim_flag, "@BtnNext", true).onClick.AddListener(delegate() {
			SEManager.Play ("se101");

			if (onTapNext != null) onTapNext();

			// The callback runs before Destroy, while this screen still exists.
			Destroy(gameObject);
		});

		GameObject DispatchCompleteObj = AppUtil.FindObjectFromName<RectTransform>(gameObject, anim_flag, "Description_Set", true).gameObject; 

		GameObject CompleteObj = InstantiatePrefab(DispatchCompleteObj, "listitemFreeQuest_DispatchResult");
		AppUtil.FindObjectFromName<Text>(CompleteObj, "@EnemyLv", true).text = questData.Level.ToString();
		AppUtil.FindObjectFromName<Text>(CompleteObj, "@Text_Description", true).text = questData.Detail;

		// For a non-rare quest the rare mark is hidden in the result list item too, not only on
		// the screen.
		if (!questData.IsRare)
			AppUtil.FindObjectFromName<RectTransform>(CompleteObj, "@RARE", true).gameObject.SetActive(false); //レアA非表示
	}

	/// <summary>
	/// Shows or hides the three top-level elements together; passing true also shows the rare mark
	/// even for a non-rare quest.
	/// </summary>
	void RefreshUI(bool view_flag)
	{
		GetComponentFromName<Text> ("@Text_Description", true).gameObject.SetActive (view_flag); //調査メッセージ
		GetComponentFromName<Text> ("@EnemyLv", true).gameObject.SetActive (view_flag); //レーダー反応レベル
		GetComponentFromName<Image> ("@RARE", true).gameObject.SetActive (view_flag); //レアA非表示
	}
}
