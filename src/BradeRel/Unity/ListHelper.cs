using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace BradeRel.Unity
{
	/// <summary>
	/// List拡張クラス
	/// </summary>
	public static class ListHelper
	{
		/// <summary>
		/// 空か判定
		/// </summary>
		public static bool IsEmpty<Type>( this ICollection<Type> list )
		{
			// A null list throws rather than counting as empty.
			return ( list.Count <= 0 );
		}

		/// <summary>
		/// 最後の要素を取得する
		/// </summary>
		public static Type Last<Type>( this List<Type> list )
		{
			if( list.Count <= 0 ) {
				// An empty list returns default, so for value types a 0 can't be told apart from
				// an empty result.
				return default(Type);
			}
			return list[list.Count-1];
		}

		/// <summary>
		/// キューに積む
		/// </summary>
		public static void Enqueue<Type>( this List<Type> list, Type obj )
		{
			list.Add( obj );
		}

		/// <summary>
		/// キューから取り出す
		/// </summary>
		public static Type Dequeue<Type>( this List<Type> list )
		{
			if( list.Count <= 0 ) {
				return default(Type);
			}
			var result = list[0];
			// RemoveAt(0) shifts every remaining element, so each dequeue costs time in proportion
			// to the count.
			list.RemoveAt( 0 );
			return result;
		}

		/// <summary>
		/// 積む（スタック）
		/// </summary>
		public static void Push<Type>( this List<Type> list, Type obj )
		{
			list.Add( obj );
		}

		/// <summary>
		/// 積まれた物を取り出す（スタック）
		/// </summary>
		public static Type Pop<Type>( this List<Type> list )
		{
			if( list.Count <= 0 ) {
				return default(Type);
			}
			var result = list[list.Count-1];
			list.RemoveAt( list.Count-1 );
			return result;
		}
	}
}
