namespace HERO.Net
{
	//ネットワーク共通定義
    public class NetworkDefine
    {
        public const string SaveDataPathForUserAccount = "/00000001.dat";
        public const string SaveDataPathForMasterDataVer = "/00000002.dat";
        public const string HashKeySuffix = "HASH_KEY_SUFFIX";

        /// <summary>API共通の"state"の値。"state"は成否を知らせ、エラー時に"Exception"を作るか判断する。"ErrorCD"はエラーの種別のみ。</summary>
        public enum APIState
        {
            /// <summary>
            /// Only 1 counts as success; an error code gives the kind of error only.
            /// </summary>
            SUCCESS = 1, ERROR = -1
        }

        /// <summary>
        /// This build reports itself as Android (2); iOS would be 1.
        /// </summary>
        public static readonly int PlatformID = 2; //1:iOS	2:Android
        public static readonly string DeviceType = "Android";

        /// <summary>コンテンツID(クエストの quest_type)</summary>
        public enum ContentID
        {
            MAIN_QUEST       = 10,  // メインクエスト
            FREE_BATTLE      = 20,  // おつかい
            FREE_AGENT       = 21,  // 伝言
            WEEKLY_RECOMMEND = 30,  // 週替りALL
            WEEKLY_SP        = 31,  // 週替り冒険の書
            WEEKLY_EQUIP     = 32,  // 週替り道具袋
            WEEKLY_PHANTOM   = 33,  // 週替り幻の種
            EX_GET           = 40,  // EX クリスタルのかけら
            EX_COIN          = 41,  // EX ゴールドコイン
            EVENT_QUEST      = 50,  // イベント
            RAID             = 100, // レイド
        }

        public const float REQUEST_TIME_OUT_SECONDES = 60.0f;
	    /// <summary>
	    /// Number of retries allowed after the first attempt; at least 1.
	    /// </summary>
	    public const int REQUEST_RETORY_COUNT = 1;//リトライ回数（1〜）

        //アカウント停止色
        public enum AccountLock {
	        NONE,//なし
	        INFINITY,//無制限
	        LIMIT,//制限
        }

        
	    public enum ClosingAction {
		    /// <summary>
		    /// NONE applies the last request; DISP shows an error and does not apply it.
		    /// </summary>
		    NONE    = 0,//最後のリクエストを適用してOK
		    DISP	= 1,//通信エラー表示の行いOK ※最後のリクエスト適用しない（もちろん画面反映しない）
		    PROGRESS= 2,//プログレスが終了したタイミングでOK
		    CANCEL  = 3,//キャンセル
		    RETRY   = 4,//リトライ
		    TITLE   = 5,//タイトルに戻る
		    OPENURL = 6,//指定したURLを開く
		    PURCHASE= 7,//購入直行
		    SHOP    = 8,//ショップを開く
		    HOME    = 9,//ホームに戻る
	    }
    }   
}
