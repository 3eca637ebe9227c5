namespace HERO
{
	public static class CONFIG
	{
		// オートモード(ConfigData.AutoMode。保存されていなければ 0)
		public enum AUTOMODE
		{
			/// <summary>
			/// Stored values outside 0 to 2 cast to an unnamed mode.
			/// </summary>
			MANUAL = 0,
			AUTO = 1,
			FULLAUTO = 2,
		}
	}
}
