using System.Collections;
using UnityEngine;

/// <summary>
/// シネマシーン
/// </summary>
public class CinemaScene : UIBase
{
	#region Enum and Field

	// 子要素代入用変数
	public CinemaPlayer m_cinemaPlayer;

	#endregion

	#region System

	/// <summary>
	/// Unity 起動時処理
	/// </summary>
	private IEnumerator Start()
	{
		// ローダーを取得する
		SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Cinema>();

		// ローダーがなければ終了する
		if( loader == null ) { yield break; }

		// シネマのパスを生成
		string cinemaPath = string.Format( "Cinema/Text/{0}.txt", loader.GetString( "CinemaName" ) );

		// シネマのパスからコマンド生成
		m_cinemaPlayer.Play( cinemaPath );

		// 再生終了待ち
		while( m_cinemaPlayer.IsPlaying ) { yield return null; }

		// ロードされたシーンを破棄する
		loader.Unload();
	}
	#endregion
}
