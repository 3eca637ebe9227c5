/*
 * Holds campaign rows read from JSON and finds the one running now for a quest type and a campaign
 * type.
 */
using System;
using System.Collections.Generic;

namespace HERO.Net.Master {
	public class MstCampaign : MasterDataMember {
		public string ver { get; set; }
		public List<Campaign> data { get; set; }

		public MstCampaign() {
		}

		/// <summary>
		/// Start is inclusive and end is exclusive against NetworkManager.ServerTime, and the first
		/// match in list order wins. Both time strings are parsed with DateTime.Parse on every row
		/// checked, so an unparsable one throws.
		/// </summary>
		public MstCampaign.Campaign GetOpenCampaignFromQuestType( int quest_type, int campaign_type ) {
			return this.data.Find( ( MstCampaign.Campaign x ) =>
				DateTime.Parse( x.start_time ) <= NetworkManager.ServerTime && DateTime.Parse( x.end_time ) > NetworkManager.ServerTime && x.target == quest_type && x.type == campaign_type );
		}

		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			return ( LitJson.JsonMapper.ToObject<MstCampaign>( json ) );
		}

		public class Campaign {
			public int id { get; set; }

			public int campaign_cn { get; set; }

			public int type { get; set; }

			public int rate { get; set; }

			public int target { get; set; }

			public string start_time { get; set; }

			public string end_time { get; set; }

			public Campaign() 
			{
			}
		}
	}
}
