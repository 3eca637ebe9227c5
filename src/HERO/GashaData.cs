/*
 * Holds one gasha's draw state from the server (ID, last draw time, draw count) and caches the
 * master gasha record found by that ID.
 */
namespace HERO
{
	/// <summary>
	/// ガシャドロー数
	/// </summary>
	public class GashaData
	{
		private Net.ResDGasha.Gasha m_resGashaData;
		private Net.Master.MstGasha.Gasha m_mstGashaData;

		public GashaData(Net.ResDGasha.Gasha res)
		{
			UpdataFrom(res);
		}

		/// <summary>
		/// Setters are public, so callers can change these values; the next UpdataFrom overwrites
		/// all three.
		/// </summary>
		public int GashaID { get; set; }
		public string DrawTime { get; set; }
		public int DrawCount { get; set; }

		public int Draw
		{
			get
			{
				// 0 when the ID has no master record.
				if (m_mstGashaData == null)
				{
					return 0;
				}
				return m_mstGashaData.draw;
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdataFrom(Net.ResDGasha.Gasha res)
		{
			m_resGashaData = res;
			GashaID = m_resGashaData.gasha_id;
			DrawTime = m_resGashaData.draw_time;
			DrawCount = m_resGashaData.draw_cnt;
			// Runs last because the master lookup reads the GashaID just set.
			Init();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Init()
		{
			m_mstGashaData = Net.Master.MasterDataManager.Master.m_gasha.GetDataFromID(GashaID);
		}
	}
} // end namespace
