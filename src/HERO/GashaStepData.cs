/*
 * Tracks which step a gasha CN is on, with its next reset time, and resolves the master record for
 * that step.
 */
namespace HERO
{
	/// <summary>
	/// ガシャステップ
	/// </summary>
	public class GashaStepData
	{
		private Net.ResDGashaStep.GashaStep m_resGashaData;
		private Net.Master.MstGasha.Gasha m_mstGashaData;

		public GashaStepData(Net.ResDGashaStep.GashaStep res)
		{
			UpdataFrom(res);
		}

    /// <summary>
    /// ガシャCN
    /// </summary>
    public int GashaCN { get; private set; }

		/// <summary>
		/// ステップNO
		/// </summary>
		public int StepNO { get; private set; }

		/// <summary>
		/// 次ステップリセット時間
		/// </summary>
		public string ResetTime { get; private set; }

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdataFrom(Net.ResDGashaStep.GashaStep res)
		{
			m_resGashaData = res;
			GashaCN = m_resGashaData.gasha_cn;
			StepNO = m_resGashaData.step_no;
			ResetTime = m_resGashaData.reset_time;
			// Init must follow these assignments because its lookup uses StepNO and GashaCN.
			Init();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Init()
		{
			// Looks up the record for this exact step and CN; the fallback below uses a CN-only
			// lookup when no step matches.
			m_mstGashaData = Net.Master.MasterDataManager.Master.m_gasha.GetDataFromStepAndCN(StepNO, GashaCN);
			// データが無い場合は最後の値を表示(ステップをもどすとおかしくなる)
			if (m_mstGashaData == null)
			{
				m_mstGashaData = Net.Master.MasterDataManager.Master.m_gasha.GetDataFromCN(GashaCN);
			}
		}
	}
} // end namespace
