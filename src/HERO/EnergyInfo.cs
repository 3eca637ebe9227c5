/*
 * Holds the owned energy list and keeps it in step with server responses, matching entries by
 * their unique energy ID.
 */
using System.Collections.Generic;

namespace HERO
{
	public class EnergyInfo
	{
		public EnergyInfo()
		{
			EnergyList = new List<EnergyData>();
		}

		public List<EnergyData> EnergyList { get; private set; } // 精霊封印で使う。リストは回すだけなので、直接アクセスさせてしまう

		/// <summary>
		/// 封精石データの取得(引数は共通のCN)
		/// </summary>
		public EnergyData GetDataFromCN(int cn)
		{
			// Several owned energies can share a CN; Find returns the first match, or null.
			return EnergyList.Find(i => i.EnergyCN == cn);
		}

		/// <summary>
		/// 封精石データの取得(引数は固有のID)
		/// </summary>
		public EnergyData GetDataFromID(int id)
		{
			return EnergyList.Find(i => i.EnergyID == id);
		}

		public void RemoveEnergyFromID(int id)
		{
			var temp = GetDataFromID(id);
      EnergyList.Remove(temp);
		}

		/// <summary>
		/// Upserts by energy_id: an existing entry is refreshed in place so references held
		/// elsewhere stay current, unknown IDs are appended, and entries absent from the response
		/// are left as they are.
		/// </summary>
		public void UpdateFrom(Net.ResDEnergy res)
		{
			foreach (var energy in res.EnergyList)
			{
				var temp = GetDataFromID(energy.energy_id);
				if (temp != null)
				{
					temp.UpdateFrom(energy);
				}
				else
				{
					EnergyList.Add(new EnergyData(energy));
				}
			}
		}
    
		/// <summary>
		/// 既存封精石データの比較
		/// </summary>
		private static int CompareGetTime(EnergyData data1, EnergyData data2)
		{
			return data2.GetTime.CompareTo(data1.GetTime);
		}
	}
}
