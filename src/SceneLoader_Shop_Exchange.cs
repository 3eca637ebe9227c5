/*
 * Loads the Shop_Exchange scene after a ReqShopInfo request. The general Load stores the page tab,
 * exchange tab and back-scene choice as ints. The gasha overload stores the gasha's CN and tab and
 * forces the Charge tab with Gasha as the back scene. IEProc fades out and shows the loading
 * indicator around the scene load.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_Shop_Exchange : SceneLoader
{
    /// <summary>
    /// Keys for the scene data. The two backGasha keys are filled only by the gasha overload.
    /// </summary>
    public static readonly string sceneParamName_sceneTabType = "sceneTabType";
    public static readonly string sceneParamName_exchangeTabType = "exchangeTabType";
    public static readonly string sceneParamName_backSceneType = "backSceneType";

    public static readonly string sceneParamName_backGashaTab = "backGashaTab";
    public static readonly string sceneParamName_backGashaCN = "backGashaCN";

    /// <summary>
    /// Stored as its int value; None is 0, so a load with no arguments stores 0 for every key.
    /// </summary>
    public enum BackSceneType
    {
        None = 0,
        Gasha = 1,
        Ranking = 2,
        Home = 3,
    }

    public static void Load(
        Shop_ExchangeScene.ShopExchangeSceneTabType sceneTabType = Shop_ExchangeScene.ShopExchangeSceneTabType.None, 
        PageManagerExchange.ExchangePageTabType exchangeTabType = PageManagerExchange.ExchangePageTabType.None,
        SceneLoader_Shop_Exchange.BackSceneType backSceneType = SceneLoader_Shop_Exchange.BackSceneType.None)
    {
        var data = new Dictionary<string, object>();

        // Enums are cast to int before storage, so readers must cast back from int.
        data[sceneParamName_sceneTabType] = (int)sceneTabType;
        data[sceneParamName_exchangeTabType] = (int)exchangeTabType;
        data[sceneParamName_backSceneType] = (int)backSceneType;

        Load<SceneLoader_Shop_Exchange>(data);
    }

    /// <summary>
    /// Stores no exchangeTabType key, unlike the general Load, and reads gasha_cn and tab straight
    /// from data.
    /// </summary>
    public static void Load(HERO.Net.Master.MstGasha.Gasha data)
    {
        var param = new Dictionary<string, object>();

        param[sceneParamName_backGashaCN] = data.gasha_cn;
        param[sceneParamName_backGashaTab] = data.tab;

        // 常にチャージタブ.
        param[sceneParamName_sceneTabType] = (int)Shop_ExchangeScene.ShopExchangeSceneTabType.Charge;

        // ガシャから来た場合は常にガシャに戻す.
        param[sceneParamName_backSceneType] = (int)SceneLoader_Shop_Exchange.BackSceneType.Gasha;

        Load<SceneLoader_Shop_Exchange>(param);
    }

    public override IEnumerator IEInit()
    {
        //ショップ情報を取得する
        yield return StartCoroutine("ReqCommon", new HERO.Net.ReqShopInfo());
    }

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("Shop_Exchange", false);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
