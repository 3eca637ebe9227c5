/*
 * Holds the reply that looks up the old account for an ID takeover: a result code plus the old
 * user ID and password.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    // ID引継ぎのターゲットユーザーID取得
    //
    // POST/getTakeoverTargetID
    public class ResRGetTakeoverTargetID : ResponseBase
    {
        public ResRGetTakeoverTargetID() { }

        /// <summary>
        /// Per the server note, 0 means the lookup succeeded with no user found.
        /// </summary>
        public int result { get; set; }                          // 0:「ユーザーなし成功」
        public string user_id_old { get; set; }                  // 「ターゲットユーザーID」
        public string login_password_old { get; set; }              // 「ターゲットパスワード」

        public override ResponseBase Parse(LitJson.JsonReader json) {
            return LitJson.JsonMapper.ToObject<ResRGetTakeoverTargetID>(json);
        }
    }
}
