/*
 * Holds character rows read from JSON, with a lookup by char_cn and named values for the position
 * field.
 */
using System;
using System.Collections.Generic;

namespace HERO.Net.Master {
	public class MstChar : MasterDataMember {
		public string ver { get; set; }
		public List<Char> data { get; set; }

		public MstChar() {
		}

		// 陣営 (Char.position)
		public static class Position {
			public const int HEROS = 1;		// ヒーロー
			public const int VILLAIN = 2;	// ヴィラン
		}

		/// <summary>
		/// char_cn is an ObscuredInt, so it is cast to int before the comparison. Returns the first
		/// match, or null.
		/// </summary>
		public MstChar.Char GetDataFromCharCN( int char_cn ) {
			return this.data.Find( ( MstChar.Char i ) => (int)i.char_cn == char_cn );
		}

		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			return ( LitJson.JsonMapper.ToObject<MstChar>( json ) );
		}

		/// <summary>
		/// Numeric fields use ObscuredInt from the CodeStage anti-cheat library, which keeps values
		/// in an altered form in memory. They must be converted to int when read, as
		/// GetDataFromCharCN does with char_cn.
		/// </summary>
		public class Char {
			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt id { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt char_cn { get; set; }

			public string char_name { get; set; }

			public string hero_name { get; set; }

			public string voice { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt type { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt position { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt personality { get; set; }

			public string fail_text { get; set; }

			public string good_test { get; set; }

			public string great_text { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt skill_cn { get; set; }

			public Char() {
			}
		}
	}
}
