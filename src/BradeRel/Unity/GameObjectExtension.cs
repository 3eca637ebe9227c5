using UnityEngine;
using System;
using BradeRel.Unity;


namespace BradeRel.Unity
{
	/// <summary>
	///  GameObject拡張クラス
	/// </summary>
	public static class GameObjectExtension
	{
		/// <summary>
		/// 通常の親子付け
		/// </summary>
		public static GameObject AddChild( this GameObject parent, GameObject target )
		{
			// A null parent or target yields null rather than throwing.
			if( parent == null || target == null ) return null;

			return AddChild( parent.transform, target.transform ).gameObject;
		}

		/// <summary>
		/// プレハブ生成して親子付け
		/// </summary>
		public static GameObject CreateChild( this GameObject parent, GameObject prefab )
		{
			if( parent == null || prefab == null ) return null;
			return CreateChild( parent.transform, prefab ).gameObject;
		}

		/// <summary>
		/// プレハブをロードして親子付け
		/// </summary>
		public static GameObject LoadChild( this GameObject parent, string path )
		{
			if( parent == null || string.IsNullOrEmpty( path ) ) return null;

			var child = LoadChild( parent.transform, path );
			// Checked because loading can find nothing and return null.
			return child != null ? child.gameObject : null;
		}

		/// <summary>
		/// コンポーネント持ってるか判定
		/// </summary>
		public static bool HasComponent<T>( this GameObject self ) where T : Component
		{
			return null != self.GetComponent<T>();
		}

		/// <summary>
		/// 通常の親子付け
		/// </summary>
		public static Transform AddChild( this Transform parent, Transform target )
		{
			if( parent == null || target == null ) return null;

			// worldPositionStays false keeps the local position, rotation and scale, so the child
			// follows the parent's transform.
			target.SetParent( parent, false );
			return target;
		}

		/// <summary>
		/// プレハブ生成して親子付け
		/// </summary>
		public static Transform CreateChild( this Transform parent, GameObject prefab )
		{
			if( parent == null || prefab == null ) return null;

			// Instantiated at the root first, then parented by AddChild.
			var instance = UnityEngine.Object.Instantiate<GameObject>( prefab );
			return AddChild( parent, instance.transform );
		}

		/// <summary>
		/// プレハブをロードして親子付け
		/// </summary>
		public static Transform LoadChild( this Transform parent, string path )
		{
			if( parent == null || string.IsNullOrEmpty( path ) ) return null;

			// Returns null when the path loads nothing, since CreateChild rejects a null prefab.
			var prefab = Resources.Load<GameObject>( path );
			return CreateChild( parent, prefab );
		}
	}
}
