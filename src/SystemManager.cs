/*
 * Holds shared system prefabs and the connecting indicator, reachable through the static
 * SharedInstance that Awake sets.
 */
using UnityEngine;
using HERO;


/// <summary>
/// システム用オブジェクトを予備するプリファブの置き場になるクラス
/// </summary>
public class SystemManager : MonoBehaviour
{
	public static SystemManager SharedInstance;

	public GameObject ConnectingRoot;
	public GameObject SystemCamera;

	public GameObject CommonIcon;
	public GameObject CommonCard;
	public GameObject WeaponIconLong;
	public GameObject AmuletIconLong;
	public GameObject NetsukeIconCircle;
	
	/// <summary>SystemManager</summary>
	public static GameObject Root
	{
		get
		{
			if (SharedInstance == null)
			{
				return null;
			}

			return SharedInstance.gameObject;
		}
	}

	/// <summary>通信中かどうか</summary>
	public static bool IsConnecting
	{
		set
		{
			if (SharedInstance == null)
			{
				return;
			}

			//通信中表示の有効無効を切り替える
			if (SharedInstance.ConnectingRoot.GetActive() != value)
			{
				// IsConnecting can only be written; it switches ConnectingRoot only when its state
				// differs, and does nothing before an instance has registered.
				SharedInstance.ConnectingRoot.SetActive(value);
			}
		}
	}

	
	void Awake()
	{
		SharedInstance = this;
	}
}
