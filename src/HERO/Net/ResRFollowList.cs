/*
 * Parses a JSON array of follow entries into FollowListes and looks entries up by user id. Parse
 * fills and returns this same instance, so parsing again replaces the previous array.
 */
using LitJson;

namespace HERO.Net
{
    public class ResRFollowList : ResponseBase
    {
        public class FollowList
        {
            public FollowList()
            { }

            /// <summary>
            /// Nullable, so a JSON null for follow_id or status can be held; only these two
            /// properties carry NetworkUtil.ArrowNullAttribute.
            /// </summary>
            [NetworkUtil.ArrowNullAttribute]
            public int? follow_id { get; set; }
            /// <summary>結果が命令ステータスあり時のみ)</summary>
            [NetworkUtil.ArrowNullAttribute]
            public int? status { get; set; }
            /// <summary>ユーザーID</summary>
            public string user_id { get; set; }
            /// <summary>ユーザー名称</summary>
            public string name { get; set; }
            /// <summary>提督ランク</summary>
            public int rank { get; set; }
            /// <summary>最終ログイン日時</summary>
            public string login_time { get; set; }
            /// <summary>フォロー状況変更日時</summary>
            public string status_time { get; set; }
            /// <summary>モデルNo</summary>
            public int model_cn { get; set; }
        }

        // -- プロトコル定義 ↓ --
        
        public FollowList[] FollowListes;

        // -- プロトコル定義 ↑ --

        // -- メソッド --

        public ResRFollowList()
        { }

        /// <summary>
        /// Returns the first entry whose user_id equals the argument by string value, or null when
        /// none matches or the array is empty.
        /// </summary>
        public FollowList GetFollowDataFromUserID(string user_id)
        {
            foreach(var follow in FollowListes)
            {
                if (follow.user_id != user_id) { continue; }
                return follow;
            }

            return null;
        }

        public override ResponseBase Parse(JsonReader json)
        {
            FollowListes = JsonMapper.ToObject<FollowList[]>(json);
            return this;
        }
    }
}
