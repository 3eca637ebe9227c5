using System.Collections.Generic;
using LitJson;

namespace HERO.Net
{
	/// <summary>
	/// Energies the player owns. The same energy_cn can appear on several rows, each with its own
	/// energy_id.
	/// </summary>
	public class ResDEnergy : ResponseBase
	{
		public ResDEnergy()
		{
		}

        public class Energy
        {
            public Energy()
            {}
            public int energy_id { get; set; }      //dbのプライマリーキー

            public int energy_cn { get; set; }      //エナジー番号

            public int level { get; set; }      //エナジーレベル

            public int exp { get; set; }              //エナジー経験値

            public int skill_lv { get; set; }      //スキルレベル

            /// <summary>
            /// 1 means locked and 2 means unlocked.
            /// </summary>
            public int protect { get; set; }      //リロボタン(1:固定化有効、2:固定化無効)

            public string obtain_time { get; set; }      //取得した時刻
        }

        public Energy[] EnergyList;

		/// <summary>
		/// Returns every owned copy of one energy number. The list is empty, never null, when there
		/// is no match or no data.
		/// </summary>
		public List<Energy> GetDEnergys(int energy_cn)
		{
			List<Energy> energys = new List<Energy>();
			if (EnergyList != null)
			{
				for (int i = 0; i < EnergyList.Length; i++)
				{
					if (EnergyList[i].energy_cn == energy_cn)
					{
						energys.Add(EnergyList[i]);
					}

				}
			}

			return energys;
		}
        
        public override void ApplyToLocal()
        {
			// The d_energy_del reply (just stored under that name by ResponseData.Apply) lists cards
			// that are gone: they leave EnergyInfo rather than being added to it.
			if (NetworkManager.RecentResponseCache != null && NetworkManager.RecentResponseCache.d_energy_del == this)
			{
				foreach (var e in EnergyList)
				{
					HERONetwork.EnergyInfo.RemoveEnergyFromID(e.energy_id);
				}
				return;
			}
			HERONetwork.UpdateFrom(this);
        }

		/// <summary>
		/// Takes the rows of a d_energy_del reply (matched by energy_id) out of this list.
		/// </summary>
		public override ResponseBase Remove(ResponseBase external)
		{
			ResDEnergy del = external as ResDEnergy;
			if (EnergyList != null && del != null && del.EnergyList != null)
			{
				EnergyList = System.Array.FindAll(EnergyList, e => System.Array.FindIndex(del.EnergyList, d => d.energy_id == e.energy_id) < 0);
			}
			return this;
		}

		public override ResponseBase Parse(JsonReader json)
        {
            EnergyList = JsonMapper.ToObject<Energy[]>(json);
            return this;
        }
	}
}
