/*
 * Holds the home-screen summary: money counts, unread present and mission counts, quest counters
 * and the ticker messages. Parse returns a new mapped object rather than filling this one.
 */
using LitJson;

namespace HERO.Net
{
	public class ResRHome : ResponseBase
	{
		public ResRHome()
		{}

        public class QuestFree
        {
            public QuestFree()
            {}
            /// <summary>
            /// Per the server note, a 0 here or in finished means the home screen should show a
            /// waiting indicator and idle.
            /// </summary>
            public int sending	{ get; set; }        //お使い開始可能数（0のときはぐるぐるを返却してアイドリング）

            public int finished { get; set; }        //お使い終了数（0のときはぐるぐるを返却してアイドリング）
        }

        public class Ticker
        {
            public Ticker()
            {}
            public int ticker_cn		{ get; set; }        //テロップ番号

            public int priority		{ get; set; }        //優先順位

            public string message		{ get; set; }        //メッセージ


        }


        public int v_money				{ get; set; }        //所持スタミナ

        public int g_money				{ get; set; }        //所持金宇宙マネー

        public int present_num		    { get; set; }        //獲得済みプレゼント数

        public int mission_clear_num	{ get; set; }        //ミッション達成＆未受取数

        public QuestFree quest_free		{ get; set; }        //無償クエスト受け取り可能数

        /// <summary>
        /// Null when the reply has no ticker key; ticker rows are not sorted by priority here.
        /// </summary>
        public Ticker[] ticker			{ get; set; }        //お知らせテロップリスト

        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResRHome>(json);
        }
	}
}
