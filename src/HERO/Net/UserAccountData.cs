/*
 * Keeps the device's login credentials (GUID, password, transfer code), a device code and an
 * advertising ID, each mirrored in ObscuredPrefs under its own key so it survives restarts. The
 * constructor loads every stored value, creates the device code once, and starts an asynchronous
 * advertising-ID request whose completion is reported through isLoadAdId. The Apply methods write
 * memory and prefs together, while EndemicCode is read from prefs on every access.
 */
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text.RegularExpressions;

namespace HERO.Net
{
    /// <summary>
    /// ユーザーアカウント情報クラス
    /// </summary>
    public class UserAccountData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="url">URL</param>
        public UserAccountData(string url)
        {
            // A stored AdId equal to the same constant assigned as the default below is cleared,
            // so the AdId read further down comes back empty and a new request is made on this
            // launch.
            if (ObscuredPrefs.GetString("AdId") == "00000000-0000-0000-0000-000000000000")
            {
                ObscuredPrefs.SetString("AdId", string.Empty);
            }

            // EndemicCodeを生成(固有ID)
            EndemicCode = ObscuredPrefs.GetString("EndemicCode");
            // The setter ignores the value, so this check sees the getter's result: when a
            // non-empty AdId is already stored, no device code is generated.
            if (string.IsNullOrEmpty(EndemicCode) == true)
            {
                // The new code is a SHA1 hash of a random GUID string, written only to prefs;
                // every later read goes through the getter.
                ObscuredPrefs.SetString("EndemicCode", NetworkUtil.GetHashWithSHA1(System.Guid.NewGuid().ToString()));
            }

            // GUID
            GUID = ObscuredPrefs.GetString("GUID");

            // PassWord
            PassWord = ObscuredPrefs.GetString("PassWord");

            // TRSCode
            TRSCode = ObscuredPrefs.GetString("TRSCode");

            // 広告ID(取得済みなら保持しているのを使用)
            AdId = ObscuredPrefs.GetString("AdId");
            if (string.IsNullOrEmpty(AdId) == true)
            {
                // Cleared here and set back to true on each exit path of the callback, and below
                // when the request cannot start; callers check it before relying on AdId.
                this.isLoadAdId = false;
                AdId = "00000000-0000-0000-0000-000000000000";
                bool isProgress = Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
                {
                    // トラッキング制限あり
                    if (trackingEnabled == false)
                    {
                        this.isLoadAdId = true;
                        return;
                    }

                    // エラー発生
                    if (string.IsNullOrEmpty(error) == false)
                    {
                        this.isLoadAdId = true;
                        return;
                    }

                    if (error != string.Empty)
                    {
                        Debug.LogError(error);
                    }

                    Debug.Log("[UserAccountInfo] AdId: " + AdId);
                    // Only reached when tracking is enabled and no error came back; the received
                    // ID replaces the default in memory and is persisted, so later launches skip
                    // the request.
                    AdId = advertisingId;
                    ObscuredPrefs.SetString("AdId", AdId);
                    this.isLoadAdId = true;
                    return;
                });

                // A false return is treated as finished at once, leaving AdId at the default
                // assigned above.
                if (isProgress == false)
                {
                    this.isLoadAdId = true;
                }
            }
            else
            {
                // 広告ID設定済みなので読み込み済みとする
                this.isLoadAdId = true;
            }
        }
        
        /// <summary>
        /// 固有ID取得 
        /// AdIDがあったらそちらを優先して使用
        /// </summary>
        public string EndemicCode
        {
            // Prefers a stored non-empty AdId over the device code and reads prefs each time, so
            // an AdId saved by the callback takes effect without reassigning this property.
            get
            {
                // AdIDがある場合はそちらを使用
                string adId = ObscuredPrefs.GetString("AdId");
                if (string.IsNullOrEmpty(adId) == false)
                {
                    return ObscuredPrefs.GetString("AdId");
                }

                // なければ従来のものを利用
                return ObscuredPrefs.GetString("EndemicCode");
            }

            set
            {
            }
        }

        /// <summary>
        /// GUID取得
        /// </summary>
        public string GUID { get; private set; }

        /// <summary>
        /// パスワード取得
        /// </summary>
        public string PassWord { get; private set; }

        /// <summary>
        /// トランスファーコード取得
        /// </summary>
        public string TRSCode { get; private set; }

        /// <summary>
        /// 広告ID取得が完了したか
        /// (操作を行う前にはtrueであること)
        /// </summary>
        public bool isLoadAdId { get; private set; }

        /// <summary>
        /// 広告ID取得
        /// ※場合によって空の可能性あり
        /// </summary>
        public string AdId { get; private set; }

        /// <summary>
        /// ユーザーID取得
        /// </summary>
        public int UserID
        {
            get
            {
                // Takes the digits between an underscore and a hyphen; the leading \S+ is greedy,
                // so with several such groups the last one wins, e.g. "ab_12-cd" gives 12. A GUID
                // without the pattern makes int.Parse throw FormatException.
                Regex regex = new Regex(@"\S+_(?<user_id>\d+)-\S+");
                Match match = regex.Match(GUID);
                return int.Parse(match.Groups["user_id"].Value);
            }

        }

        /// <summary>
        /// ユーザーアカウント情報準備状況取得
        /// </summary>
        public bool Exists
        {
            get { return string.IsNullOrEmpty(GUID) == false && string.IsNullOrEmpty(PassWord) == false; }
        }

        /// <summary>
        /// GUIDを設定する
        /// </summary>
        /// <param name="guid">GUID</param>
        public void ApplyGUID(string guid)
        {
            GUID = guid;
            ObscuredPrefs.SetString("GUID", GUID);
        }

        /// <summary>
        /// ユーザーIDを設定する
        /// </summary>
        /// <param name="userID">ユーザーID</param>
        public void ApplyUserID(string userID)
        {
            // Only persists the value; no property of this class reads it back.
            ObscuredPrefs.SetString("UserID", userID.ToString());
        }

        /// <summary>
        /// パスワードを設定する
        /// </summary>
        /// <param name="password">パスワード</param>
        public void ApplyPassWord(string password)
        {
            PassWord = password;
            ObscuredPrefs.SetString("PassWord", PassWord);
        }

        /// <summary>
        /// トランスファーコードを設定する
        /// </summary>
        /// <param name="trsCode">トランスファーコード</param>
        public void ApplyTRSCode(string trsCode)
        {
            TRSCode = trsCode;
            ObscuredPrefs.SetString("TRSCode", TRSCode);
        }
    }
}
