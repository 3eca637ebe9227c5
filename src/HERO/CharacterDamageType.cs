namespace HERO
{
	// 被ダメージの吹き飛び方。StageCharacter.Damage が種類ごとにモーションと吹き飛び量を選ぶ
	public enum CharacterDamageType
	{
		/// <summary>
		/// Values are implicit from 0, so inserting a member renumbers every later one.
		/// </summary>
		Blow01,
		Blow02,
		Blow03,
		Blow04,
	}
}
