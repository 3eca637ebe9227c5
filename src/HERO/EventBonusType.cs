namespace HERO
{
	// 特攻(イベントボーナス)種別。値+1 が EventSpecial_XX のプレハブ番号
	public enum EventBonusType
	{
		HP = 0,
		SP,
		ATK,
		DEF,
		HIT,
		AVO,
		LUK,
		Point,
		Stage,
		StateAbnormal,
		Max,
		Num = Max,	// 該当なし
	}
}
