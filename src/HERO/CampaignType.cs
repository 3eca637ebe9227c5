namespace HERO
{
	// キャンペーン種別 (MstCampaign.Campaign.type)
	public enum CampaignType
	{
		/// <summary>
		/// MasterDataDefineLabel.CampaignType.EXP is cast from RankExp, so both stay 1.
		/// </summary>
		RankExp = 1,
		Coin = 2,
		Relation = 3,
	}
}
