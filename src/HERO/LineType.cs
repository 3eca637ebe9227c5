namespace HERO
{
	// バトル中の掛け合いの種類。StageSerifManager が種類ごとにセリフのシーン番号を選ぶ
	public enum LineType
	{
		/// <summary>
		/// Implicit values from 0, so adding a member mid-list shifts the later numbers.
		/// </summary>
		Start,
		Help,
		EnemyDefeat,
		SkillDefeat,
		WaveMove,
	}
}
