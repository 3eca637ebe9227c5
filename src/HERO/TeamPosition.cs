namespace HERO
{
	// 編成内の位置(teamIndex)。1 がリーダー、2・3 がサイドキック
	public enum TeamPosition
	{
		PositionStart = 1,
		SideKick1 = 2,
		SideKick2 = 3,
	}
}
