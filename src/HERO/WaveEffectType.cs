namespace HERO
{
	// ウェーブの属性効果(FieldWave.EffectType の値)。0 は効果なし
	public enum WaveEffectType
	{
		None = 0,
		Burning = 1,
	}
}
