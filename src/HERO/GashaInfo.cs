/*
 * Keeps the list of gasha draw states and updates it by gasha_id from each server response.
 */
using System.Collections.Generic;

namespace HERO
{
	/// <summary>
	/// ガシャ
	/// </summary>
	public class GashaInfo
	{
		/// <summary>
		/// The constructor replaces this list with another empty one, so the list starts empty
		/// either way.
		/// </summary>
		public List<GashaData> GashaList = new List<GashaData>();

		public GashaInfo()
		{
			GashaList = new List<GashaData>();
		}

		/// <summary>
		/// データを共通IDで取得
		/// </summary>
		public GashaData GetDataFromID(int id)
		{
			return GashaList.Find(i => id == i.GashaID);
		}

		/// <summary>
		/// 通信からの情報で更新
		/// </summary>
		public void UpdateFrom(Net.ResDGasha res)
		{
			// Existing entries are refreshed in place, new IDs are appended, and entries missing
			// from the response stay.
			for (int i = 0; i < res.GashaList.Length; i++)
			{
				var temp = GetDataFromID(res.GashaList[i].gasha_id);
				if (temp != null)
				{
					temp.UpdataFrom(res.GashaList[i]);
				}
				else
				{
					GashaList.Add(new GashaData(res.GashaList[i]));
				}
			}
		}
	}
} // end namespace
