/*
 * Holds the player's party setups read from a JSON array. Each team has a type, number, name and
 * main-selection value, plus an equip array with one entry per slot. ApplyToLocal passes the whole
 * object to HERONetwork.UpdateFrom.
 */
using LitJson;

namespace HERO.Net
{
	public class ResDTeam : ResponseBase
	{
		public ResDTeam()
		{ }

        public class Team
        {
            public Team()
            { }
            public int team_id { get; set; }    //テーブルの番号

            public int type { get; set; }           //アナザーか、通常かそれ以外か

            public int team_no { get; set; }    //チーム番号

            public string name { get; set; }    //編成チームの名前

            public int main { get; set; }           //編成チーム選択インデックス

            /// <summary>
            /// One Equip per filled slot; position tells which slot the entry belongs to.
            /// </summary>
            public Equip[] equip { get; set; }
        }


        public class Equip
        {
            public Equip()
            { }
            public int position { get; set; }          //配置

            /// <summary>
            /// Refers to a model by its model_id, the same key that ResDModel.Model records carry.
            /// </summary>
            public int model_id { get; set; }            //DモデルID

            public int attr { get; set; }                     //CパーティＣ属性無理
            /// <summary>
            /// The three skill IDs and the seven equip IDs refer to energy cards by energy_id, the
            /// key of ResDEnergy records, so each slot holds up to ten energy references.
            /// </summary>
            public int skill_energy_id1 { get; set; }                   //ダイブスキル付与エナジーID
            public int skill_energy_id2 { get; set; }                   //ダイブスキル付与エナジーID2
            public int skill_energy_id3 { get; set; }                   //ダイブスキル付与エナジーID3
            public int equip_energy_id1 { get; set; }                   //装備エナジー１
            public int equip_energy_id2 { get; set; }                   //装備エナジー２
            public int equip_energy_id3 { get; set; }                   //装備エナジー3
            public int equip_energy_id4 { get; set; }                   //装備エナジー4
            public int equip_energy_id5 { get; set; }                   //装備エナジー5
            public int equip_energy_id6 { get; set; }                   //装備エナジー6
            public int equip_energy_id7 { get; set; }                   //装備エナジー7
        }

        public Team[] TeamList;

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);
        }

        public override ResponseBase Parse(JsonReader json)
        {
            // Fills TeamList on this instance and returns it.
            TeamList = JsonMapper.ToObject<Team[]>(json);
            return this;
        }
	}
}
