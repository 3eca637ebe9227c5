/// <summary>
/// アイコン表示用のスキル種別 (SkillData.Kind)
/// </summary>
public enum Di_KindType
{
	kind_none = 0,			// なし
	kind_act = 2,			// 必殺技
	kind_leader_act = 3,	// リーダー必殺技
	kind_passive = 4,		// パッシブ
	kind_summon = 5,		// 召喚アクション
}
