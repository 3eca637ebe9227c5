/*
 * Content wrapper for hero souls that stores only a CN; its count comes from the user's paid or
 * free currency, and its name and detail from static master text shared by every instance.
 */
using UnityEngine;

namespace HERO
{
	/// <summary>
	/// ヒーローのかけら
	/// </summary>
	public class HeroSoulData : HeroContent
	{
		int _contentCN;
		
		public HeroSoulData(int contentCN)
		{
			_contentCN = contentCN;
		}

		// 個数
		public override int Count
		{
			get
			{
				// Only the Paid and Free CNs map to a balance; any other CN counts as 0.
				var temp = (PriceContentCN)ContentCN;
				switch (temp)
				{
				case PriceContentCN.Paid: return Net.HERONetwork.UserData.PayMoneyPaid;
				case PriceContentCN.Free: return Net.HERONetwork.UserData.PayMoney;
				}

				return 0;
			}
		}

		// 名前
		public override string Name
		{
			get { return Net.Master.MstHeroSoul.s_name; }
		}

		// 説明
		public override string Detail
		{
			get { return Net.Master.MstHeroSoul.s_detail; }
		}

		// コンテンツ種別
		public override int ContentType => 10;

		// コンテンツCN
		public override int ContentCN => _contentCN;
	}
} // end namespace
