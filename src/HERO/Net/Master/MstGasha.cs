/*
 * Holds gacha definitions, lot contents and bonus rows read from JSON as three lists. They are
 * looked up by id, by gasha_cn, by step together with gasha_cn, or by lot or bonus key. Step
 * gachas share a gasha_cn across rows and are told apart by step_no.
 */
using System.Collections.Generic;
using static HERO.Net.NetworkUtil;

namespace HERO.Net.Master {
	public class MstGasha : MasterDataMember {
		public string ver { get; set; }

		public MstGasha.Data data { get; set; }

		public MstGasha() {
		}

		public MstGasha.Gasha GetDataFromID( int id ) {
			return this.data.gasha.Find( ( MstGasha.Gasha i ) => i.id == id );
		}

		public MstGasha.Gasha GetDataFromCN( int gasha_cn ) {
			return this.data.gasha.Find( ( MstGasha.Gasha i ) => i.gasha_cn == gasha_cn );
		}

		/// <summary>
		/// Returns only rows with pickup equal to 1, so rows in the same lot with other pickup
		/// values are left out.
		/// </summary>
		public List<MstGasha.GashaLot> GetLotDataFromCN( int gashaLot_cn ) {
			return this.data.gasha_lot.FindAll( ( MstGasha.GashaLot i ) => i.lot_cn == gashaLot_cn && i.pickup == 1 );
		}

		/// <summary>
		/// step_no is nullable, so rows without a step never match. With two rows sharing gasha_cn
		/// 500 at steps 1 and 2, stepNo 2 picks the second.
		/// </summary>
		public MstGasha.Gasha GetDataFromStepAndCN(int stepNo, int gashaCN) {
			return this.data.gasha.Find((MstGasha.Gasha i) => i.step_no == stepNo && i.gasha_cn == gashaCN);
		}

		/// <summary>
		/// Returns every bonus row for the key; the list may be empty but is never null.
		/// </summary>
		public List<GashaBonus> GetDataFromBonusCN(int bonus_cn) {
			return this.data.gasha_bonus.FindAll((GashaBonus i) => i.gasha_bonus_cn == bonus_cn);
		}

		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			return ( LitJson.JsonMapper.ToObject<MstGasha>( json ) );
		}

		public class Data {
			public List<MstGasha.Gasha> gasha { get; set; }

			public List<MstGasha.GashaLot> gasha_lot { get; set; }

			public List<MstGasha.GashaBonus> gasha_bonus { get; set; }

			public Data() {
			}
		}

		public class Gasha {
			
			public int id { get; set; }

			public int gasha_cn { get; set; }

			public int tab { get; set; }

			public int type { get; set; }

			public int target { get; set; }

			public string name { get; set; }

			public string detail { get; set; }

			public string banner { get; set; }

			public string image_path { get; set; }

			/// <summary>
			/// start_time and end_time carry ArrowNull from NetworkUtil, unlike the other fields
			/// here.
			/// </summary>
			[ArrowNull]
			public string start_time { get; set; }

			[ArrowNull]
			public string end_time { get; set; }

			public int draw { get; set; }

			public int lot_cn { get; set; }

			public int vouch_draw { get; set; }

			public int vouch_lot_cn { get; set; }

			public int price_cn { get; set; }

			public int discount_price_cn { get; set; }

			public int promotion { get; set; }

			/// <summary>
			/// limit_draw, step_no, step_type and gasha_bonus_cn are nullable and can hold null.
			/// </summary>
			public int? limit_draw { get; set; }

			public int display_order { get; set; }

			public int category { get; set; }

			public int? step_no { get; set; }

			public int? step_type { get; set; }

			public string step_reset_time { get; set; }

			public int? gasha_bonus_cn { get; set; }

			public int disable_auto_scroll { get; set; }

			public int discount_rate { get; set; }

			public Gasha() {
			}
		}

		public class GashaLot {
			public int id { get; set; }

			public int lot_cn { get; set; }

			public int pickup { get; set; }

			public string image_path { get; set; }

			public int content_type { get; set; }

			public int content_cn { get; set; }

			public int num { get; set; }

			public GashaLot() {
			}
		}

		public class GashaBonus {
			public int id { get; set; }

			public int gasha_bonus_cn { get; set; }

			public int content_type { get; set; }

			public int content_cn { get; set; }

			public int num { get; set; }

			public GashaBonus() {
			}
		}
	}
}
