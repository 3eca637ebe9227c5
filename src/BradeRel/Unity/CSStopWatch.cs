using System.Diagnostics;
using UnityEngine;


namespace BradeRel.Unity
{
	/// <summary>
	/// Times one span at a time: each Start discards the previous watch.
	/// </summary>
	public static class CSStopWatch
	{
		public static readonly bool IsEnable = false;
		private static Stopwatch stopWatch;

		[Conditional("_CS_ENABLE_CONSOLE_LOG_")]
		public static void Start(string message = "")
		{
			if(!IsEnable) { return; }

			stopWatch = new Stopwatch();
			stopWatch.Start();
			UnityEngine.Debug.Log("速度計測開始　: " + message);
		}

		[Conditional("_CS_ENABLE_CONSOLE_LOG_")]
		public static void Stop()
		{
			if(!IsEnable) { return; }

			// Requires an earlier Start, since stopWatch is only created there.
			stopWatch.Stop();
			var ms = stopWatch.ElapsedMilliseconds;
			UnityEngine.Debug.Log("速度計測終了 : " + ms + " ミリ秒");
		}
	}
}
