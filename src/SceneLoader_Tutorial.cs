using System.Collections;
using System.Collections.Generic;

/// <summary>
/// チュートリアルのシーンロード
/// </summary>
public class SceneLoader_Tutorial : SceneLoader
{
	/// <summary>
	/// シーンに渡す値
	/// </summary>
	/// <param name="tutorial"></param>
    public static SceneLoader_Tutorial Load(string tutorial)
	{
		// Unlike the other loaders here, this returns the loader instance.
		Dictionary<string, object>	sceneData	= new Dictionary<string, object>();
		sceneData["Tutorial"]	= tutorial;

		return SceneLoader.Load<SceneLoader_Tutorial>(sceneData);
	}

	/// <summary>
	/// シーンの初期化
	/// </summary>
	/// <returns>IEnumerator. </returns>
	public override IEnumerator IEInit()
	{
		yield break;
	}
	/// <summary>
	/// シーンの処理
	/// </summary>
	/// <returns>IEnumerator. </returns>
	public override IEnumerator IEProc()
	{
		// No fade runs before loading, unlike the Town and TeamEdit loaders.
		NowLoadingManager.IsEnabled	= true;

		yield return LoadScene("Tutorial", true);

		NowLoadingManager.IsEnabled	= false;
	}
}
