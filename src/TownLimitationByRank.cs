/*
 * Greys out a button while the player's rank has not unlocked the listed feature types, and
 * explains the unlock rank on demand. Start takes the button's own colors once and builds a
 * limited palette from its disabled color; the check then runs in Start and on each later enable.
 * Each check asks HERO.QuestData whether the types are limited, stores the answer in
 * CurrentLimitation, swaps the colors and turns Animation components off or on. Nothing here
 * blocks the click itself. CurrentLimitation is exposed for other code, and ShowLimitationPopup
 * reports the highest unlock rank among the types.
 */
using System.Collections.Generic;
using System.Linq;
using HERO.Net.Master;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランクによる制限用
/// </summary>
public class TownLimitationByRank : UIBase
{
	//======================================
	// [SerializeField] private 変数
	//======================================

	/// <summary>
	/// 制限対象のボタン押下に課す制限のタイプ(複数登録可能)
	/// </summary>
	/// <remarks>
	/// 制限対象のボタンは[Button]コンポーネントと同じオブジェクトに登録しておく
	/// 制限時は１つでも満たしていなければ制限、全て満たしていれば制限なしのボタンとして扱われる
	/// </remarks>
	[SerializeField]
	private List<MstQuestRank.Type> s_limitationType = new List<MstQuestRank.Type>();	

	//======================================
	// private 変数
	//======================================

	/// <summary>
	/// 初期化済み
	/// </summary>
	private bool m_initialized;

	/// <summary>
	/// デフォルトのボタンカラー
	/// </summary>
	private ColorBlock m_defaultColors;

	/// <summary>
	/// 制限時のボタンカラー
	/// </summary>
	private ColorBlock m_limitationByRankColors;

	//======================================
	// MonoBehaviour コールバック
	//======================================

	/// <summary>
	/// [MonoBehaviour] 開始
	/// </summary>
	private void Start()
	{
		Button button = GetComponent<Button>();
		if (button != null)
		{
			m_defaultColors			= button.colors;
			m_limitationByRankColors = button.colors;
			// Normal and highlighted states both take the disabled color, so the button looks the
			// same whether or not the pointer is over it.
			m_limitationByRankColors.normalColor = m_limitationByRankColors.disabledColor;
			m_limitationByRankColors.highlightedColor = m_limitationByRankColors.disabledColor;
			// The pressed color is the disabled color at half brightness with alpha 1; a disabled
			// color of (0.8, 0.8, 0.8) gives (0.4, 0.4, 0.4).
			m_limitationByRankColors.pressedColor = new Color(m_limitationByRankColors.disabledColor.r / 2F, m_limitationByRankColors.disabledColor.g / 2F, m_limitationByRankColors.disabledColor.b / 2F);

			// Without a Button this flag stays false, every check returns early, and
			// CurrentLimitation stays false.
			m_initialized = true;
		}

		CheckLimitationByRank();
	}

	/// <summary>
	/// [MonoBehaviour] アクティベート時
	/// </summary>
	private void OnEnable()
	{
		// On first activation OnEnable runs before Start, so that call returns early on the flag
		// and the first real check is the one in Start.
		CheckLimitationByRank();
	}

	//======================================
	// private 関数
	//======================================
	/// <summary>
	/// 制限チェック
	/// </summary>
	private void CheckLimitationByRank()
	{
		if (!m_initialized) { return; }

		Button button = GetComponent<Button>();
		if (button != null)
		{
			// Recomputed on each check, so a rank gained while the object was inactive applies the
			// next time it is enabled.
			CurrentLimitation = HERO.QuestData.IsLimitationQuestByRank(s_limitationType);
			if (CurrentLimitation)
			{
				button.colors = m_limitationByRankColors;
				SetEnableComponent<Animation>(false, true);	// 制限時は[Animation]が有効の場合は無効化する
		    }
			else
			{
				button.colors = m_defaultColors;
				SetEnableComponent<Animation>(true, true);	// 制限なしは[Animation]が無効の場合は有効化する
			}
		}
	}

	//======================================
	// public プロパティ
	//======================================

	/// <summary>
	/// 現在の制限有無
	/// </summary>
	public bool CurrentLimitation { get; private set; } = false;

	//======================================
	// public 関数
	//======================================

	/// <summary>
	/// 開放条件ポップアップ表示
	/// </summary>
	/// <param name="name"> 表示用名 </param>
	/// <param name="didTapOk"> タップされた時のコールバック </param>
	public void ShowLimitationPopup(string name = null, System.Action didTapOk = null )
	{
		// With no types listed, no popup appears and didTapOk is never invoked.
		if (s_limitationType == null || !s_limitationType.Any()) { return; }

		string openName = name;
		if (string.IsNullOrEmpty(openName))
		{
			// Without a name, the name of the first listed type is used.
			openName = MstQuestRank.GetTypeName(s_limitationType[0]);
		}

		// 一番大きな開放条件のランクを取得
		Dictionary<MstQuestRank.Type, int>	limitationReleaseRank	= HERO.QuestData.GetLimitationReleaseRank(s_limitationType);
		// Stays 0 when no release ranks come back, and the message then names rank 0.
		int maxReleaseRank	= 0;
		if( limitationReleaseRank != null && limitationReleaseRank.Any() )
		{
			// With release ranks of 5 and 12 for two types, the popup names rank 12.
			maxReleaseRank = limitationReleaseRank.Max(x => x.Value);
		}

		// ポップアップ表示
		var popupOK = PopupManager.Create<PopupOK>();
		popupOK.Init( string.Format("{0}は\nランク{1}から開放されます。", openName, maxReleaseRank), didTapOk );
	}
}
