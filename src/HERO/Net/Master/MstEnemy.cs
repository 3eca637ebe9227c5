/*
 * Holds enemy definitions and team compositions read from JSON under one data object. A team is
 * not one record: each EnemyTeam row places one enemy_cn in a team_cn, and a team is the set of
 * rows that share a team_cn. GetBossFromTeamCN joins the two lists by picking the team's boss row
 * and resolving its enemy_cn through GetDataFromCN.
 */
using System.Collections.Generic;

namespace HERO.Net.Master {
	public class MstEnemy : MasterDataMember {
		public string ver { get; set; }

		public MstEnemy.Data data { get; set; }

		public MstEnemy() {
		}

		public MstEnemy.Enemy GetDataFromCN( int cn ) {
			return this.data.enemy.Find( ( MstEnemy.Enemy i ) => i.enemy_cn == cn );
		}

		/// <summary>
		/// Returns every row of the team in list order; an unknown cn gives an empty list rather
		/// than null.
		/// </summary>
		public List<MstEnemy.EnemyTeam> GetTeamListFromCN( int cn ) {
			return this.data.enemy_team.FindAll( ( MstEnemy.EnemyTeam i ) => i.team_cn == cn );
		}

		/// <summary>
		/// Returns null when the team has no row with a nonzero boss flag, or when that row's
		/// enemy_cn has no Enemy entry.
		/// </summary>
		public MstEnemy.Enemy GetBossFromTeamCN( int cn ) {
			List<MstEnemy.EnemyTeam> team = this.GetTeamListFromCN( cn );

			if (team == null) {
				return null;
			}

			// Only the first boss row counts, so a team with two boss rows yields the earlier one.
			MstEnemy.EnemyTeam t = team.Find( ( MstEnemy.EnemyTeam i ) => i.boss != 0 );
			if (t == null) {
				return null;
			}

			return this.GetDataFromCN( t.enemy_cn );
		}

		public override MasterDataMember Parse( LitJson.JsonReader json ) {
			return ( LitJson.JsonMapper.ToObject<MstEnemy>( json ) );
		}

		/// <summary>
		/// JsonMapper fills both lists from the JSON's data object, and every lookup above reads
		/// them without null checks.
		/// </summary>
		public class Data {
			public List<MstEnemy.Enemy> enemy { get; set; }

			public List<MstEnemy.EnemyTeam> enemy_team { get; set; }

			public Data() {
			}
		}

		public class Enemy {
			public int id { get; set; }

			public int enemy_cn { get; set; }

			public string name { get; set; }

			public string icon_path { get; set; }

			public string model_path { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt attr { get; set; }

			public int atk_skill_cn1 { get; set; }

			public int atk_skill_cn2 { get; set; }

			public int atk_skill_cn3 { get; set; }

			public int atk_skill_cn4 { get; set; }

			public int atk_skill_cn5 { get; set; }

			public int atk_skill_cn6 { get; set; }

			public int sp_skill_cn1 { get; set; }

			public int sp_skill_cn2 { get; set; }

			public int sp_skill_cn3 { get; set; }

			public int passive_skill_cn1 { get; set; }

			public int passive_skill_cn2 { get; set; }

			public int passive_skill_cn3 { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hp_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt sp_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt sp_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt atk_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt atk_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt def_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt def_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt avo_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt avo_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hit_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hit_min { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt luk_max { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt luk_min { get; set; }

			public Enemy() {
			}
		}

		/// <summary>
		/// One row per enemy entry in a team. GetBossFromTeamCN reads boss only as zero versus
		/// nonzero, and wave and num are not read in this class.
		/// </summary>
		public class EnemyTeam {
			public int id { get; set; }

			public int team_cn { get; set; }

			public int wave { get; set; }

			public int boss { get; set; }

			public int enemy_cn { get; set; }

			public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt num { get; set; }

			public EnemyTeam() {
			}
		}
	}
}
