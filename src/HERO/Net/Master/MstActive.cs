/*
 * Holds the active-level table read from JSON and maps a point total or an id or level to a row.
 * Both point lookups compare each row with the one after it, so rows must be stored in ascending
 * need_active_pt order.
 */
using System.Collections.Generic;

namespace HERO.Net.Master {
	public class MstActive : MasterDataMember {
		public string ver { get; set; }
		public List<Active> data { get; set; }

		public MstActive() {
		}

		public MstActive.Active GetDataFromID( int id ) {
			return this.data.Find( ( MstActive.Active i ) => i.id == id );
		}

		public MstActive.Active GetDataFromLevel( int level ) {
			return this.data.Find( ( MstActive.Active i ) => i.level == level );
		}

		/// <summary>
		/// Returns the row whose range from its need_active_pt up to the next row's need_active_pt
		/// contains active_pt. With thresholds 0, 100 and 300, a total of 150 gives the 100 row.
		/// The last row is returned whenever the loop reaches it without a match, and an empty list
		/// gives null.
		/// </summary>
		public MstActive.Active GetNowActiveDataFromActivePt( int active_pt ) {
			MstActive.Active t = null;
			int count = this.data.Count;
			for (int i = 0; i < count; i++) {
				if (i + 1 >= count) {
					return this.data[i];
				}
				if (this.data[i].need_active_pt <= active_pt && 
					    active_pt < this.data[i + 1].need_active_pt) {
					t = this.data[i];
					break;
				}
			}
			return t;
		}

		/// <summary>
		/// Uses the same walk but returns the row after the matching one, so 150 gives the 300 row.
		/// Reaching the last row returns that row.
		/// </summary>
		public MstActive.Active GetNextActiveDataFromActivePt( int active_pt ) {
			MstActive.Active t = null;
			int count = this.data.Count;
			for (int i = 0; i < count; i++) {
				if (i + 1 >= count) {
					return this.data[i];
				}
				if (this.data[i].need_active_pt <= active_pt && 
					active_pt < this.data[i + 1].need_active_pt) {
					t = this.data[i + 1];
					break;
				}
			}
			return t;
		}

		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			return ( LitJson.JsonMapper.ToObject<MstActive>( json ) );
		}

		public class Active {
			public int id { get; set; }

			public int level { get; set; }

			public int need_active_pt { get; set; }

			public int equip_max { get; set; }

			public Active() 
			{
			}
		}
	}
}
