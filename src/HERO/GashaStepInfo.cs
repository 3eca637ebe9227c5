/*
 * Keeps step states keyed by gasha CN, upserts them from server responses, and decides whether a
 * step's reset time has passed.
 */
using System.Collections.Generic;

namespace HERO
{
	/// <summary>
	/// ガシャステップ
	/// </summary>
	public class GashaStepInfo
	{
		public GashaStepInfo()
		{
		  GashaList = new List<GashaStepData>();
		}

		public List<GashaStepData> GashaList { get; private set; }

		/// <summary>
		/// CNの指定でデータ取得
		/// </summary>
		public GashaStepData GetDataFromCN(int cn)
		{
		  return GashaList.Find(i => i.GashaCN == cn);
		} 

		/// <summary>
		/// ガシャのリセットできる時間を表すGashaDataを渡して
		/// リセット時間内であるかを確認
		/// </summary>
		public bool CheckResetTime(GashaStepData gasha)
		{
			// A null or empty ResetTime never allows a reset; a string DateTime.Parse cannot read
			// throws FormatException.
			if ( !string.IsNullOrEmpty(gasha.ResetTime))
			{
				var date = System.DateTime.Parse(gasha.ResetTime);
				// 予定しているリセット時間より現在の時間が過ぎてたらリセット可能
				if (date < Net.NetworkManager.ServerTime)
				{
					return true;
				}
			}

			// リセット前の場合
			return false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdateFrom(Net.ResDGashaStep res)
		{
			// Matched by gasha_cn, so there is one entry per CN; existing entries are updated in
			// place.
			for (int i = 0; i < res.GashaStepList.Length; i++)
			{
				var temp = GetDataFromCN(res.GashaStepList[i].gasha_cn);
				if (temp != null)
				{
					temp.UpdataFrom(res.GashaStepList[i]);
				}
				else
				{
					GashaList.Add(new GashaStepData(res.GashaStepList[i]));
				}
			}
		}
	}
} // end namespace
