/*
 * Starts the team-edit scene. It has three static entry points that pack the team number, position
 * and edit type into scene data with different extra flags. IEInit does nothing. IEProc fades out
 * and loads TeamEdit, with a second LoadScene argument when isFromQuest is set.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  チーム編集のシーンロード
/// </summary>
public class SceneLoader_TeamEdit : SceneLoader
{
	/// <summary>
	/// シーンに渡す値
	/// </summary>
	/// <param name="teamNo"></param>
	/// <param name="position"></param>
	public static void Load(int teamNo = 1, int position = 1, int editType = 1)
	{
		// Each value defaults to 1 when the caller leaves it out.
		Dictionary<string, object>	sceneData	= new Dictionary<string, object>();
		sceneData["teamNo"]	= teamNo;
		sceneData["position"]	= position;
		sceneData["editType"]	= editType;

		SceneLoader.Load<SceneLoader_TeamEdit>(sceneData);
	}

	/// <summary>
	/// シーンの初期化
	/// </summary>
	/// <returns>IEnumerator. </returns>
	public override IEnumerator IEInit()
	{
		// No server request is needed before the scene loads.
		yield break;
	}
	/// <summary>
	/// シーンの処理
	/// </summary>
	/// <returns>IEnumerator. </returns>
	public override IEnumerator IEProc()
	{
		yield return FadeManager.FadeOut();
		
		NowLoadingManager.IsEnabled	= true;

        // Only LoadFromQuest sets isFromQuest, which selects the two-argument LoadScene call.
        if (GetBool("isFromQuest"))
        {
            yield return LoadScene("TeamEdit", true);
        }
        else
        {
            yield return LoadScene("TeamEdit");
        }

        NowLoadingManager.IsEnabled	= false;
	}

	/// <summary>
	/// シーンに渡す値
	/// </summary>
	/// <param name="teamNo"></param>
	/// <param name="position"></param>

	public static void LoadFromQuest(int teamNo, int position, int editType, bool isFromQuest, System.Action callback = null)
	{
		// Adds the quest flag and an optional callback, stored under "call_back" and possibly
		// null.
		Dictionary<string, object>	sceneData	= new Dictionary<string, object>();
		sceneData["teamNo"]	= teamNo;
		sceneData["position"]	= position;
		sceneData["editType"]	= editType;
		sceneData["isFromQuest"]	= isFromQuest;
        sceneData["call_back"]   = callback;

		SceneLoader.Load<SceneLoader_TeamEdit>(sceneData);
	}

	/// <summary>
	/// シーンに渡す値
	/// </summary>
	/// <param name="teamNo"></param>
	/// <param name="position"></param>
	public static void LoadFromCharacterList(int teamNo = 1, int position = 1, int editType = 1)
	{
		// The isCharacterList flag is what sets this entry apart from Load.
		Dictionary<string, object>	sceneData	= new Dictionary<string, object>();
		sceneData["teamNo"]	= teamNo;
		sceneData["position"]	= position;
		sceneData["editType"]	= editType;
		sceneData["isCharacterList"]	= true;

		SceneLoader.Load<SceneLoader_TeamEdit>(sceneData);
	}
}
