namespace HERO
{
	// ダメージ数字の種類。DamageNumberManager: 0～2 が敵の通常・弱点・耐性、3～5 がプレイヤー側
	public enum DamageNumberType
	{
		/// <summary>
		/// Each player value is the matching enemy value plus 3, for example Strong 1 and 4.
		/// </summary>
		ReceiveEnemy = 0,
		ReceiveStrongEnemy = 1,
		ReceiveWeakEnemy = 2,
		ReceivePlayer = 3,
		ReceiveStrongPlayer = 4,
		ReceiveWeakPlayer = 5,
	}
}
