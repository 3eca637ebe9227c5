/*
 * Loads the Gasha scene after a gasha-info request. Three entry points fill different keys in the
 * data dictionary: Load stores only shop_call, LoadFromBanner stores only tab, and LoadFromShop
 * stores both. IEProc fades out and shows the loading indicator around the scene load.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_Gasha : SceneLoader
{
    /// <summary>
    /// shop_call is -1 when the caller passes nothing, so the key is always set by this entry
    /// point.
    /// </summary>
    public static void Load(int shop_call = -1)
    {
        var data = new Dictionary<string, object>();

        data["shop_call"] = shop_call;

        Load<SceneLoader_Gasha>(data);
    }

    /// <summary>
    /// Stores only tab, so no shop_call key exists for loads started here.
    /// </summary>
    public static void LoadFromBanner(int tab = 0)
    {
        var data = new Dictionary<string, object>();

        data["tab"] = tab;
        Load<SceneLoader_Gasha>(data);
    }

    /// <summary>
    /// cn is stored under shop_call, the same key that Load fills.
    /// </summary>
    public static void LoadFromShop(int tab, int cn)
    {
        var data = new Dictionary<string, object>();

        data["tab"] = tab;
        data["shop_call"] = cn;
        Load<SceneLoader_Gasha>(data);
    }

    public override IEnumerator IEInit()
    {
        //ガシャ情報を取得する
        yield return StartCoroutine("ReqCommon", new HERO.Net.ReqGashaInfo());
    }

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("Gasha", false);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
