/*
 * Holds energy card definitions, per-rarity level rows and groups read from JSON, and answers
 * lookups across the three lists. Parse links each Energy to the group that shares its
 * energy_group_cn. An Energy's Name and IconPath come from that group, so an Energy built any
 * other way shows empty strings until SetEnergyGroup is called. Skill lookups run from groups to
 * energies, level lookups filter energy_level by energy_cn or rarity, and evolution lookups follow
 * evo_energy_cn from one Energy to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HERO.Net.Master {
	public class MstEnergy : MasterDataMember {
		public string ver { get; set; }

		public MstEnergy.Data data { get; set; }

		public MstEnergy() {
		}

		public MstEnergy.Energy GetDataFromCN( int cn ) {
			return this.data.energy.Find( ( MstEnergy.Energy i ) => i.energy_cn == cn );
		}

		/// <summary>
		/// lv defaults to 1. Returns the first row that matches both keys, or null.
		/// </summary>
		public MstEnergy.EnergyLevel GetLevelDataFromCN( int cn, int lv = 1 ) {
			return this.data.energy_level.Find( ( MstEnergy.EnergyLevel i ) => i.energy_cn == cn && i.level == lv );
		}

		public List<MstEnergy.EnergyLevel> GetAllLevelDataFromCN( int cn ) {
			return this.data.energy_level.FindAll( ( MstEnergy.EnergyLevel i ) => i.energy_cn == cn );
		}

		public MstEnergy.EnergyLevel GetLevelDataFromRarity( int rarity, int lv = 1 ) {
			return this.data.energy_level.Find( ( MstEnergy.EnergyLevel i ) => i.rarity == rarity && i.level == lv );
		}

		public List<MstEnergy.EnergyLevel> GetAllLevelDataFromRarity( int rarity ) {
			return this.data.energy_level.FindAll( ( MstEnergy.EnergyLevel i ) => i.rarity == rarity );
		}

		public MstEnergy.EnergyGroup GetGroupDataFromGroupCN( int cn ) {
			return this.data.energy_group.Find( ( MstEnergy.EnergyGroup i ) => i.energy_group_cn == cn );
		}

		/// <summary>
		/// cn must exist in energy, because the row found is dereferenced directly; an unknown cn
		/// throws NullReferenceException instead of returning null.
		/// </summary>
		public MstEnergy.EnergyGroup GetGroupDataFromEnergyCN( int cn ) {
			int CN = this.GetDataFromCN( cn ).energy_group_cn;
			return this.data.energy_group.Find( ( MstEnergy.EnergyGroup i ) => i.energy_group_cn == CN );
		}

		/// <summary>
		/// Returns a fractional level for exp, assuming the rarity's rows are in ascending
		/// need_exp. Example: level 3 needs 100 and level 4 needs 200; exp 150 gives 0.5 + 3 = 3.5.
		/// Exp 0 gives level 1.0; returns 0 when exp is below the first row or the rarity has no rows.
		/// </summary>
		public float GetExpRateFromExp( int exp, int rarity ) {
			MstEnergy.EnergyLevel before = null;
			MstEnergy.EnergyLevel next = null;

			// next ends on the first row with need_exp above exp (as MstUser does for ranks); if
			// none is, both before and next end on the last row.
			foreach (MstEnergy.EnergyLevel current in this.GetAllLevelDataFromRarity( rarity )) {
				next = current;
				if (exp < current.need_exp) {
					break;
				}

				before = next;
			}

			if (before == null) {
				return 0;
			}

			if (next == null) {
				return 0;
			}

			// Reached when before and next are the same row, meaning exp is at or past the last
			// row's need_exp. Returning that level avoids dividing by zero: with a last row of
			// level 10 at 5000, exp 9000 gives 10.0.
			if (next.need_exp == before.need_exp) {
				return (float)next.level;
			}

			// Adds to before's level the fraction of the way from before's threshold to next's
			// threshold. The fraction stays below 1 because exp is below next.need_exp.
			return (float)(exp - before.need_exp) / (float)(next.need_exp - before.need_exp) + (float)before.level;
		}

		/// <summary>
		/// Follows evo_energy_cn from cn until a lookup finds no row, and returns the last row
		/// reached; it returns null only when cn itself is unknown. For a chain 101, 102, 103 where
		/// 103's evo_energy_cn matches nothing, any of the three gives 103.
		/// </summary>
		public MstEnergy.Energy GetLastEvoDataFromCN( int cn ) {
			MstEnergy.Energy data = this.GetDataFromCN( cn );

			if (data == null) {
				return null;
			}

			while (true) {
				MstEnergy.Energy data2 = this.GetDataFromCN( data.evo_energy_cn );
				if (data2 == null) {
					break;
				}

				data = data2;

			}

			return data;
		}

		/// <summary>
		/// Collects every Energy whose group has this skill_cn, group by group in energy_group
		/// order. A skill with no match gives an empty list, never null.
		/// </summary>
		public List<MstEnergy.Energy> GetEnergyListFromSkillCN( int skillCN ) {
			var retData = new List<MstEnergy.Energy>();

			var groups = this.data.energy_group.FindAll((x) => x.skill_cn == skillCN);

			if (groups == null || groups.Count <= 0) {
				return retData;
			}

			groups.Distinct();

			foreach (var energyGroup in groups) {
				var datas = this.data.energy.FindAll((x) => x.energy_group_cn == energyGroup.energy_group_cn);

				if (datas == null || datas.Count <= 0) {
					continue;
				}

				retData.AddRange(datas);
			}

			retData.Distinct();

			return retData;
		}

		/// <summary>
		/// Takes the attribute of the first energy found for the skill, converting the ObscuredInt
		/// to int and then to EnergyAttr. Returns None when the skill has no energy.
		/// </summary>
		public EnergyAttr GetAttrFromSkillCN( int skillCN ) {
			var data = this.GetEnergyListFromSkillCN(skillCN);

			if (data == null || data.Count <= 0) {
				return EnergyAttr.None;
			}

			return (EnergyAttr)(int)data[0].attr;
		}

		/// <summary>
		/// Linking runs once per parse on the freshly mapped object. Both energy and energy_group
		/// must be present in the JSON, since they are iterated and searched without null checks.
		/// </summary>
		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			MstEnergy mstData = ( LitJson.JsonMapper.ToObject<MstEnergy>( json ) );

			foreach ( var energy in mstData.data.energy) {
				var energyGroup = mstData.data.energy_group.Find((x)=>x.energy_group_cn == energy.energy_group_cn);

				energy.SetEnergyGroup(energyGroup);
			}

			return mstData;
		}

		public class Energy : MstContentBase {
			private EnergyGroup energyGroup;

			/// <summary>
			/// Energy sets no count limit of its own: LimitCount is int.MaxValue, whereas Item
			/// takes its limit from limit_num.
			/// </summary>
			public override int LimitCount {
				get {
					return int.MaxValue;
				}
			}

			public override string Name {
				get {
					if(energyGroup == null) {
						return string.Empty;
					}

					return energyGroup.name;
				}
			}

			public override string Unit {
				get {
					return "枚";
				}
			}

			public override string IconPath {
				get {
					if(energyGroup == null) {
						return string.Empty;
					}

					// Builds the path from the group's icon_path, so an icon_path of e01 becomes
					// UI/icon/Card/e01.png.
					return string.Format("UI/icon/Card/{0}.png", energyGroup.icon_path);  
				}
			}

			public void SetEnergyGroup(EnergyGroup _energyGroup) {
				this.energyGroup = _energyGroup;
			}

			/// <summary>
			/// ContentType and ContentCN identify the row to MstContentBase users as type 50, keyed
			/// by energy_cn; Item uses 30.
			/// </summary>
			public override int ContentType {
				get {
					return 50;
				}
			}

			public override int ContentCN {
				get {
					return energy_cn;
				}
			}

			public int id { get; set; }

			public int energy_cn { get; set; }

			public int energy_init_cn { get; set; }

			public int energy_group_cn { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt attr { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt sp_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt sp_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt atk_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt atk_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt def_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt def_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt avo_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt avo_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hit_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hit_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt luk_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt luk_max { get; set; }

			public int bef_energy_cn { get; set; }

			public int evo_energy_cn { get; set; }

			public int evo_price_cn { get; set; }

			public Energy() {
			}
		}

		public class Data {
			public List<MstEnergy.Energy> energy { get; set; }

			public List<MstEnergy.EnergyLevel> energy_level { get; set; }

			public List<MstEnergy.EnergyGroup> energy_group { get; set; }

			public Data() {
			}
		}

		/// <summary>
		/// GetExpRateFromExp reads the rows for one rarity in list order and expects need_exp to
		/// rise with level.
		/// </summary>
		public class EnergyLevel {
			public int id { get; set; }

			public int rarity { get; set; }

			public int level { get; set; }

			public int need_exp { get; set; }

			public int material_exp { get; set; }

			public int pow_price_cn { get; set; }

			public int sales_cn { get; set; }

			public int energy_cn { get; set; }

			public int hp { get; set; }

			public int sp { get; set; }

			public int atk { get; set; }

			public int def { get; set; }

			public int hit { get; set; }

			public int avo { get; set; }

			public int luk { get; set; }

			public EnergyLevel() {
			}
		}

		public class EnergyGroup {
			public int id { get; set; }

			public int energy_group_cn { get; set; }

			public string name { get; set; }

			public string icon_path { get; set; }

			public string card_path { get; set; }

			public int layout { get; set; }

			public int rarity { get; set; }

			public int position { get; set; }

			public int char_cn { get; set; }

			public int skill_cn { get; set; }

			public int type { get; set; }

			public int sales_cn { get; set; }

			public EnergyGroup() {
			}
		}
	}
}
