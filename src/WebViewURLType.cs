namespace HERO
{
	// WebViewManager.Open で開くページの種類
	public enum WebViewURLType
	{
		/// <summary>
		/// Values are implicit from 0 in order, so inserting an entry renumbers later ones.
		/// </summary>
		TermsOfService,
		PrivacyPolicy,
		Contact,
		OfficialLink,
		Infomation,
		PaymentServicesAct,
		ActOnSpecifiedCommercialTransactions,
		Maintenance,
		SportsFestival,
		Copyright,
	}
}
