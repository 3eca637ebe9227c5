namespace HERO
{
	// チュートリアル番号(tutorial_no)。TutorialManager は "Tutorial_" + 名前 のコルーチンを実行する
	public enum Tutorial
	{
		/// <summary>
		/// Numbered 1 to 31 by order. Inserting a member shifts later tutorial_no values, and
		/// renaming one changes the coroutine looked up.
		/// </summary>
		AgentQuest = 1,
		AttributeChange,
		Battle,
		CharacterExchange,
		CharacterGet,
		CharacterList,
		Deck,
		EnergyEquip,
		EnergyEvolution,
		EnergyList,
		EnergyPowerUp,
		EnergySell,
		EXBattle,
		First,
		FreeQuest,
		GameOver,
		Gasha1,
		Gasha2,
		Home,
		LevelMax,
		Mission,
		Present,
		Ranking,
		Relation,
		Shop,
		TeamEdit,
		TeamEditMulti,
		Town,
		UserName,
		WeeklyQuest,
		XcrisisQuest,
	}
}
