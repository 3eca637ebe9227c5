/*
 * Sends the given name to the server in IEInit, then loads the UserNameEdit scene.
 */
using System.Collections;
using System.Collections.Generic;
using HERO.Net;

/// <summary>
/// UserNameEditシーンローダー
/// </summary>
public class SceneLoader_UserNameEdit : SceneLoader
{
    /// <summary>
    /// シーンに渡す値
    /// </summary>
    public static void Load(string name)
    {
        Dictionary<string, object> sceneData = new Dictionary<string, object>();
        // The name is stored under "Placeholder", the key IEInit reads.
        sceneData["Placeholder"] = name;

        SceneLoader.Load<SceneLoader_UserNameEdit>(sceneData);
    }

    /// <summary>
    /// シーンの初期化
    /// </summary>
    /// <returns>IEnumerator. </returns>
    public override IEnumerator IEInit()
    {
        // The request is sent before the scene loads, with the name passed to Load.
        var api = new ReqUserName();
        api.name = GetString("Placeholder");
        yield return StartCoroutine("ReqCommon", api);
    }

    /// <summary>
    /// シーンの処理
    /// </summary>
    /// <returns>IEnumerator. </returns>
    public override IEnumerator IEProc()
    {
        yield return LoadScene("UserNameEdit", true);
    }
}
