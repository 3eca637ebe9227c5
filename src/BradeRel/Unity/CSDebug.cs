using UnityEngine;
using System;
using System.Diagnostics;

namespace BradeRel.Unity
{
	public static class CSDebug
	{
		/// <summary>
		/// 例外エラーが発生した時に呼ばれるイベント
		/// </summary>
		public static Action<string, string> DidUncatchedExceptionEvent;

		/// <summary>
		/// 何か良く分からないのでキャッシュしておく
		/// </summary>
		static UnityEngine.Application.LogCallback alf;


		/// <summary>
		/// While this is false, Init and Assert return at once, so no log callback is registered
		/// and no assert throws.
		/// </summary>
		public static readonly bool IsEnable = false;

		public static void Init()
		{
			if(!IsEnable) { return; }

			// The delegate is cached so every registration passes the same instance.
			if( alf == null ) {
				alf = LogCallbackDelegate;
			}
			UnityEngine.Application.RegisterLogCallback(alf);
		}

		/// <summary>
		/// Calls to this and the Log methods are dropped at compile time unless
		/// _CS_ENABLE_CONSOLE_LOG_ is defined.
		/// </summary>
		[Conditional("_CS_ENABLE_CONSOLE_LOG_")]
		public static void Assert(bool condition, string message = null)
		{
			if(!IsEnable) { return; }

			if( condition == false ) {
				if( DidAssertEvent != null ) {
					DidAssertEvent(message);
				}else{
					throw new Exception("ASSERT!! : " + message);
				}
			}
		}

		/// <summary>
		/// アサート時に呼ばれるイベント
		/// このイベントを登録した時スロー処理を上書きするため注意
		/// </summary>
		public static Action<string> DidAssertEvent = (message) => { throw new Exception("ASSERT!! : " + message); };



		[Conditional("_CS_ENABLE_CONSOLE_LOG_")]
		public static void Log(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		[Conditional("_CS_ENABLE_CONSOLE_LOG_")]
		public static void LogWarning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		[Conditional("_CS_ENABLE_CONSOLE_LOG_")]
		public static void LogError(string message)
		{
			UnityEngine.Debug.LogError(message);
		}


		static void LogCallbackDelegate(string _logString, string _stackTrace, LogType _type)
		{
			// Only uncaught exceptions are forwarded; other log types are ignored.
			if(_type == LogType.Exception) {
				if( DidUncatchedExceptionEvent != null ) {
					DidUncatchedExceptionEvent(_logString, _stackTrace);
				}
			}
		}
	}
}
