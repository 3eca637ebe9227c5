namespace HERO
{
	// 属性の相性。DamageNumber.AttrBonus: 1 で Weak、2 で Strong の印を出す
	public enum AttributeRelation
	{
		Weak = 1,
		Strong = 2,
	}
}
