/*
 * Immutable record of one event bonus: its type, rate and level plus the energy, character and
 * model CNs, all fixed by the public constructor.
 */
namespace HERO
{
	/// <summary>
	/// イベントボーナス
	/// </summary>
	public class EventBonusData
	{
		EventBonusData() {} // 通常はコンストラクタ使うな。ライト版作って何してんだ、と思う素人の意見

		public EventBonusData(EventBonusType type, int enegyCN, int bonusRate, int level, int charaCN, int modelCN)
		{
			BonusType	 = type;
			EnergyCN     = enegyCN;
			BonusRate    = bonusRate;
			Level        = level;
			CharaCN      = charaCN;
			ModelCN      = modelCN;
		}
		
		public EventBonusType BonusType { get; private set; }
		public int EnergyCN { get; private set; }
		public int BonusRate { get; private set; }
		public int Level { get; private set; }
		public int CharaCN { get; private set; }
		public int ModelCN { get; private set; }
	}

} // end namespace
