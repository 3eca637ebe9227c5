using UnityEngine;

namespace HERO
{
	/// <summary>
	/// シーン上に一つだけ置くコンポーネントの基底. GetInstance は最初の参照時にシーンから探す.
	/// </summary>
	public abstract class ASingleton<T> : MonoBehaviour where T : ASingleton<T>
	{
		private static T s_instance;

		public static T GetInstance
		{
			get
			{
				// Searched again while null, including after the cached object has been destroyed.
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
				}
				return s_instance;
			}
		}
	}
}
