using UnityEngine;

/// <summary>
/// シネママネージャー
/// </summary>
public class CinemaManager : MonoBehaviour
{
    /// <summary>
    /// 共有インスタンス
    /// </summary>
    public static CinemaManager SharedInstance = null;

    /// <summary>
    /// シネマプレイヤー
    /// </summary>
    public GameObject	CinemaPlayer;

	/// <summary>
	/// デバッグ実行
	/// </summary>
    private void Start()
	{
		// Without an assigned prefab nothing plays, so this object can sit in a scene unused.
		if (CinemaPlayer == null)
		{
			return;
		}
		GameObject cloneObj = Instantiate(CinemaPlayer);
		CinemaPlayer cinemaPlayer = cloneObj.GetComponent<CinemaPlayer>();

		// コンテナ配下に設定.
		cinemaPlayer.transform.SetParent(this.transform, false);

		// 再生.
		cinemaPlayer.Play("Sample/_Sample");
    }
}
