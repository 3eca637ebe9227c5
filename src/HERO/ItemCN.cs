namespace HERO
{
	// 個別に参照するアイテムの CN (マスタ m_item の item_cn)
	public enum ItemCN
	{
		StaminaRecovery_Low = (int)ItemData.Kind.AP_Level1,
		StaminaRecovery_Normal = (int)ItemData.Kind.AP_Level2,
		StaminaRecovery_Hi = (int)ItemData.Kind.AP_Full,
		Xenergy = (int)ItemData.Kind.XCrisisItemLimitOne,
	}
}
