/*
 * Loads the Home scene, first fetching home information. When the stored last login falls on an
 * earlier server date, IEInit also sends a fresh login request with the saved account credentials.
 * IEProc fades out and shows the loading indicator around the scene load.
 */
using System.Collections;

public class SceneLoader_Home : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_Home>(null);
    }

    public override IEnumerator IEInit()
    {
        var lastLoginTime = HERO.Net.HERONetwork.UserData.LastLoginTime;
        // Only the date parts are compared. A last login at 23:50 the day before, checked at 00:10
        // server time, starts a re-login; any time earlier on the same day does not.
        if (lastLoginTime.Date != HERO.Net.NetworkManager.ServerTime.Date)
        {
            // Started without a yield, so the login request runs alongside the home request below
            // instead of finishing first.
            StartCoroutine(IEReqUserLogin());
        }


        //ホーム情報を取得する
        yield return StartCoroutine("ReqCommon", new HERO.Net.ReqHomeInfo());
    }

    /// <summary>
    /// Fills ReqUserLogin from the saved account, with the GUID used as both login_id and
    /// platform_user_id. The completion event records the error flag.
    /// </summary>
    private System.Collections.IEnumerator IEReqUserLogin()
    {
        bool isError = false;
        var api = new HERO.Net.ReqUserLogin();
        api.login_id = HERO.Net.HERONetwork.UserAccount.GUID;
        api.login_passwd = HERO.Net.HERONetwork.UserAccount.PassWord;
        api.ad_id = HERO.Net.HERONetwork.UserAccount.AdId;
        api.client_version = ClientDefine.ClientVersion;
        api.platform_user_id = HERO.Net.HERONetwork.UserAccount.GUID;
        api.OnFinishEvent += (bool bError) =>
        {
            isError = bError;
        };

        HERO.Net.NetworkManager.ConnectBy(api);
        // Polls NetworkManager.IsExec once per frame until no request is running.
        while (HERO.Net.NetworkManager.IsExec)
            yield return null;

        yield return !isError;
    }

    public override IEnumerator IEProc()
    {
        //フェードアウト
        yield return FadeManager.FadeOut(0.3f);

        //ローディング中モードに
        NowLoadingManager.IsEnabled = true;

        //シーン読み込み
        yield return LoadScene("Home", false);

        //ローディング中モード解除
        NowLoadingManager.IsEnabled = false;
    }
}
