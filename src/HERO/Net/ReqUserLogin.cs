/*
 * Login request carrying login id, password, client version, platform user id and ad id. It
 * answers true to IsIgnoreSession and, before the response is applied, stamps the local user's
 * last login time from NetworkManager.ServerTime.
 */
using System.Collections;

namespace HERO.Net
{
    public class ReqUserLogin : ReqBase
    {
        public ReqUserLogin()
        { }

        public override string ApiName()
        {
            return LoginApiName();
        }
        /// <summary>
        /// Static, so the login path can be read without an instance; ApiName returns this value,
        /// which keeps the two in step.
        /// </summary>
        public static string LoginApiName()
        {
            return "User/login";
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public string login_id { get; set; }
        public string login_passwd { get; set; }
        public int client_version { get; set; }
        public string platform_user_id { get; set; }
        public string ad_id { get; set; }

        public override bool IsValid()
        {
            if (false == base.IsValid())
            {
                return false;
            }

            return true;
        }

        public override IEnumerator OnPreApplyResponseDataToLocal(NetworkResponse res)
        {
            // 最終ログイン日時の更新 → ローカルデータにはサーバー時刻を保存しているみたい
            HERONetwork.UserData.LastLoginTime = NetworkManager.ServerTime;

            return base.OnPreApplyResponseDataToLocal(res);
        }
    }
}
