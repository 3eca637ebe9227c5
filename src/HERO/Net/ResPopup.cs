/*
 * Maps the popup reply: LIST holds entries with a type, icon, timing, title, message, error code
 * and buttons. Each button carries a name, a link URL and an action number. Parse returns a new
 * mapped object rather than filling this one.
 */
using HERO.Net;

namespace HERO.Net
{
    // ポップアップ表示情報
    //
    // POST /popup
    // 端末から送信されるユーザ情報に基づき、
    // ゲームサーバで管理しているポップアップ情報と照合し、
    // ポップアップ情報を返却します。
    public class ResPopup :ResponseBase
    {
        public class Info
        {
            public int TYPE { get; set; }         // ポップ表示タイプ 1:お知らせ、2:警告、3:エラー
            public int ICON { get; set; }         // アイコンID金：1、白：2、黄：3、赤：4
            public int TIMING { get; set; }       // 表示タイミング起動時：1、リクエスト更新時：2
            public string TITLE { get; set; }     // タイトル
            public string MESSAGE { get; set; }   // 本文
            public Button[] BUTTON { get; set; }  // 選択ボタン情報
            public string ERROR_CD { get; set; }  // エラーコード
        }
        public class Button
        {
            public string NAME { get; set; }      // ボタン名
            public string URL { get; set; }       // リンク先 URL
            /// <summary>
            /// A plain number; nothing here converts it to an enum, so the caller interprets it.
            /// </summary>
            public int ACTION { get; set; }       // アクション
        }
        
        public ResPopup() { }

        /// <summary>
        /// Null when the reply has no LIST key.
        /// </summary>
        public Info[] LIST { get; set; }

        public override ResponseBase Parse(LitJson.JsonReader json) {
            return LitJson.JsonMapper.ToObject<ResPopup>(json);
        }
    }
}
