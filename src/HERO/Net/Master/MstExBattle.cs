/*
 * Holds extra-battle quest rows and their bonus energy rows read from JSON. Rows are selected by
 * quest keys or by whether they are open at NetworkManager.ServerTime. Time windows are stored as
 * strings and parsed with DateTime.Parse on every check, start inclusive and end exclusive, so a
 * row with an unparsable time throws during any time-based search that reaches it. Each Find
 * returns the first match in list order, or null.
 */
using System;
using System.Collections.Generic;

namespace HERO.Net.Master {
	public class MstExBattle : MasterDataMember {
		public string ver { get; set; }

		public MstExBattle.Data data { get; set; }

		public MstExBattle() {
		}

		public MstExBattle.ExBattle GetDataFromQuestCN( int quest_cn ) {
			return this.data.ex_battle.Find( ( MstExBattle.ExBattle i ) => i.quest_cn == quest_cn );
		}

		public MstExBattle.ExBattle GetDataFromTypeAndCN( int quest_type, int quest_cn ) {
			return this.data.ex_battle.Find( ( MstExBattle.ExBattle i ) => i.quest_type == quest_type && i.quest_cn == quest_cn );
		}

		public MstExBattle.ExBattle GetDataOpeningExBattleLocationCN( int location_cn ) {
			return this.data.ex_battle.Find( ( MstExBattle.ExBattle i ) => DateTime.Parse( i.start_time ) <= NetworkManager.ServerTime && DateTime.Parse( i.end_time ) > NetworkManager.ServerTime && i.location_cn == location_cn );
		}

		public MstExBattle.ExBattle GetDataOpeningExBattleQuestType( int quest_type ) {
			return this.data.ex_battle.Find( ( MstExBattle.ExBattle i ) => DateTime.Parse( i.start_time ) <= NetworkManager.ServerTime && DateTime.Parse( i.end_time ) > NetworkManager.ServerTime && i.quest_type == quest_type );
		}

		/// <summary>
		/// Matches a type 41 row that has started and whose trade_end_time is still ahead, ignoring
		/// end_time. The null check comes before parsing, so rows without a trade end are skipped
		/// rather than thrown on.
		/// </summary>
		public MstExBattle.ExBattle GetDataRankingFromTradeEnd() {
			return this.data.ex_battle.Find( (MstExBattle.ExBattle i) => 
			                                DateTime.Parse(i.start_time) <= NetworkManager.ServerTime && 
			                                i.trade_end_time != null &&
			                                DateTime.Parse(i.trade_end_time) > NetworkManager.ServerTime && 
			                                i.quest_type == 41);
		}

		public MstExBattle.ExBattle GetDataOpeningExBattleTypeAndCN( int quest_type, int location_cn ) {
			return this.data.ex_battle.Find( ( MstExBattle.ExBattle i ) => DateTime.Parse( i.start_time ) <= NetworkManager.ServerTime && DateTime.Parse( i.end_time ) > NetworkManager.ServerTime && i.location_cn == location_cn && i.quest_type == quest_type );
		}

		/// <summary>
		/// Scans every row, skips those not yet started, and keeps the one with the latest
		/// start_time. Ties keep the earlier row, since only a strictly later start replaces it.
		/// Returns null when no row has started.
		/// </summary>
		public MstExBattle.ExBattle GetLatestData() {

			MstExBattle.ExBattle latest = null;

			for (int i = 0; i < this.data.ex_battle.Count; i++) {

				var startTime = DateTime.Parse(this.data.ex_battle[i].start_time); 

				if(startTime > NetworkManager.ServerTime) {
					continue;
				}

				if(latest == null) {
					latest = this.data.ex_battle[i];
					continue;
				}

				var latestTime = DateTime.Parse(latest.start_time); 

				if(startTime > latestTime) {
					latest = this.data.ex_battle[i];
				}
			}

			return latest;
		}

		/// <summary>
		/// Keeps each bonus row whose quest_cn appears in questList, comparing quest_cn only. The
		/// cost grows with the product of the two list sizes.
		/// </summary>
		public List<MstExBattle.ExBattleEnergy>  GetPointBonusEnergyFromQuestCN( List<ResRQuestList.QuestEx> questList ) {
			return this.data.ex_battle_energy.FindAll( ( MstExBattle.ExBattleEnergy x ) =>
				{
					var match = questList.Find( ( ResRQuestList.QuestEx a ) => a.quest_cn == x.quest_cn  );
					return match != null;
				}
			);
		}

		/// <summary>
		/// A row whose ranking_cn is null never matches.
		/// </summary>
		public MstExBattle.ExBattle GetDataFromRankingCN( int rankingCN ) {
			return this.data.ex_battle.Find( ( MstExBattle.ExBattle x ) => x.ranking_cn == rankingCN && x.ranking_cn.HasValue );
		}

		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			return ( LitJson.JsonMapper.ToObject<MstExBattle>( json ) );
		}

		public class Data {
			public List<MstExBattle.ExBattle> ex_battle { get; set; }

			public List<MstExBattle.ExBattleEnergy> ex_battle_energy { get; set; }

			public Data() {
			}
		}

		/// <summary>
		/// Adds asset, image, trade-end and ranking fields to the quest fields of its base.
		/// ranking_cn is nullable, and trade_end_time may be null.
		/// </summary>
		public class ExBattle : MstQuestDataBase {
			public string asset_path { get; set; }

			public string image_path { get; set; }

			public string trade_end_time { get; set; }

			public int? ranking_cn { get; set; }

			public int ranking_pt { get; set; }

			public int ranking_pt_item_cn { get; set; }

			public ExBattle() {
			}
		}

		public class ExBattleEnergy {
			public int id { get; set; }

			public int quest_type { get; set; }

			public int quest_cn { get; set; }

			public int energy_cn { get; set; }

			public int bonus_rate { get; set; }

			public ExBattleEnergy() {
			}
		}
	}
}
