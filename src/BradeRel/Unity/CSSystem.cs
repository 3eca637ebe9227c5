using System;


namespace BradeRel.Unity
{
	/// <summary>
	/// システム関連
	/// </summary>
	public static class CSSystem
	{
		/// <summary>
		/// 現在の UNIX 時間(秒)
		/// </summary>
		public static long GetUnixTimeNow()
		{
			return (long)( DateTime.UtcNow - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalSeconds;
		}
	}
}
