/*
 * Loads the Option scene with no fade, only the loading indicator. Load passes an empty
 * dictionary, while LoadAssembleConfig adds an isAssemble flag and a callback. IEInit makes no
 * request.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_Option : SceneLoader
{
    public static void Load()
    {
        var data = new Dictionary<string, object>();

        Load<SceneLoader_Option>(data);
    }

	public static void LoadAssembleConfig(System.Action callback = null)
	{
		var data = new Dictionary<string, object>();
		data["isAssemble"] = true;
		// callback is stored as given, including the null default.
		data["callback"] = callback;

		Load<SceneLoader_Option>(data);
	}

	public override IEnumerator IEInit()
	{
		yield break;
	}

    public override IEnumerator IEProc()
    {
        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("Option", true);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
