using UnityEngine;
using System;
using BradeRel.Unity;


namespace BradeRel.Unity
{
	/// <summary>
	/// Enum拡張クラス
	/// </summary>
	public static class EnumHelper
	{
		/// <summary>
		/// Enumの要素数を取得する
		/// </summary>
		public static int Length<T>(this T e) where T : IComparable, IFormattable, IConvertible
		{
			// The value of e is unused; only its type T is counted.
			return Enum.GetValues(typeof(T)).Length;
		}

	}
}
