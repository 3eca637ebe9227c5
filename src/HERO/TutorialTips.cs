namespace HERO
{
	// ヘルプから見直せるチュートリアル。名前は TutorialManager.TipsPlay に渡すコマンド
	public enum TutorialTips
	{
		/// <summary>
		/// Values start at 0 and the order differs from Tutorial, so the two must not be cast into
		/// each other.
		/// </summary>
		First,
		Home,
		Town,
		AgentQuest,
		FreeQuest,
		WeeklyQuest,
		XcrisisQuest,
		EXBattle,
		Deck,
		TeamEdit,
		TeamEditMulti,
		CharacterList,
		CharacterGet,
		CharacterExchange,
		AttributeChange,
		Relation,
		LevelMax,
		EnergyList,
		EnergyEquip,
		EnergyPowerUp,
		EnergyEvolution,
		EnergySell,
		Gasha1,
		Gasha2,
		Shop,
		Present,
		Mission,
		Ranking,
		GameOver,
	}
}
