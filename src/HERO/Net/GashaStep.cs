namespace HERO.Net
{
	// ステップアップガシャの step_type(最後のステップを越えた時の動き)
	public enum GashaStep
	{
		AlwaysLastStep = 1,	// 最後のステップのまま
		Loop = 2,			// ステップ1に戻る
	}
}
