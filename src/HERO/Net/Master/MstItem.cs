/*
 * Holds item rows read from JSON, with a lookup by item_cn. Each row is exposed to shared content
 * code through MstContentBase.
 */
using System.Collections.Generic;

namespace HERO.Net.Master {
	public class MstItem : MasterDataMember {
		public string ver { get; set; }

		public List<Item> data { get; set; }

		public MstItem() {
		}

		public MstItem.Item GetDataFromCN( int cn ) {
			return this.data.Find( ( MstItem.Item i ) => i.item_cn == cn );
		}

		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			return ( LitJson.JsonMapper.ToObject<MstItem>( json ) );
		}

		/// <summary>
		/// The content members map onto row fields: LimitCount comes from limit_num, Name and Unit
		/// from name and unit, and ContentCN from item_cn. ContentType is fixed at 30.
		/// </summary>
		public class Item : MstContentBase {
			public override int LimitCount {
				get {
					return this.limit_num;
				}
			}

			public override string Name {
				get {
					return this.name;
				}
			}

			public override string Unit {
				get {
					return this.unit;
				}
			}

			/// <summary>
			/// Uses item_cn itself as the file name, so item_cn 12 becomes
			/// UI/icon/item_icon/12.png.
			/// </summary>
			public override string IconPath {
				get {
					return string.Format( "UI/icon/item_icon/{0}.png", item_cn );  
				}
			}

			public override int ContentType {
				get {
					return 30;
				}
			}

			public override int ContentCN {
				get {
					return item_cn;
				}
			}

			public int id { get; set; }

			public int item_cn { get; set; }

			public string name { get; set; }

			public string detail { get; set; }

			public string unit { get; set; }

			public int limit_num { get; set; }

			public int type { get; set; }

			public int effect_cn { get; set; }

			public int effect_type { get; set; }

			public int effect_val { get; set; }

			public int seles_cn { get; set; }

			public Item() {
			}
		}
	}
}
