/*
 * Fetches master tables, stores each one as a 3DES-encrypted file named after its enum number, and
 * loads those files into the shared MasterData cache. Downloads go either through
 * NetworkManager.ConnectBy with a name/version list or straight over WWW from
 * NetworkManager.CurrentMasterURL, in plain or gzip JSON. Every write goes through WriteToFile,
 * which checks and updates the per-table version kept in MasterDataVersion. Loading from file runs
 * inline in a coroutine for all tables, or on a worker thread for one table; the thread field
 * doubles as the busy flag. Awake must run first, because it sets the singleton, storage path,
 * version store and cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.GZip;

namespace HERO.Net.Master
{
    public class MasterDataManager : MonoBehaviour
    {

        /// <summary>
        /// Selects the S3 layout used by DownloadFromS3Server_IE: plain .json at the base URL, or
        /// gzip under a gz/ folder that is decompressed before saving.
        /// </summary>
        public enum MASTER_FROM_S3_TYPE
        {
            // NORMAL
            JSON,
            // Gzip
            GZIP_JSON,
        }

        [SerializeField]
        MASTER_FROM_S3_TYPE masterFromS3Type;

        public static MasterDataManager SharedInstance;
        public MasterData Cache;
        /// <summary>
        /// Static and set in Awake; every cache file path is this directory plus the eight-digit
        /// ID.
        /// </summary>
        private static string storagePath;
        private MasterDataVersion dataVersion;

        /// <summary>
        /// ロード中判定フラグ
        /// </summary>
        public static bool IsLoading
        {
            get
            {
                if (SharedInstance == null)
                    return false;

                // Only the worker thread started by the single-table load sets and clears this
                // field, so the flag does not cover the coroutine loads.
                return SharedInstance.thread != null;
            }
        }

        public static MasterData Master
        {
            get
            {
                if (SharedInstance == null)
                    return null;

                return SharedInstance.Cache;
            }
        }



        /// <summary>
        /// キャッシュの読み込みに専用のスレッド
        /// </summary>
        public Thread thread;

        /// <summary>
        /// Must run before any other method here, since dataVersion, Cache and storagePath are only
        /// set here; SharedInstance points to the last instance that woke.
        /// </summary>
        void Awake()
        {
            SharedInstance = this;
            dataVersion = new MasterDataVersion(ClientDefine.PermanentDirectoryPath + "/00000002.dat");
            Cache = new MasterData();
            storagePath = ClientDefine.CachesDirectoryPath;
        }

        /// <summary>
        /// サーバーからのマスターデータDLを行う
        /// </summary>
        public void DownloadFromServer(Action<bool> onFinishDelegate, params MasterData.ID[] list)
        {
            //ひとつひとつのやり取りでDL数が少ないので、nameとベースバージョン先にする
            var reqMstInfo = new ReqMasterInfo();
            // One entry per requested ID, in list order; a repeated ID produces a repeated entry.
            reqMstInfo.target = new Dictionary<string, string>[list.Length];
            int t = 0;
            foreach (MasterData.ID id in list)
            {
                string memberName = Enum.GetName(typeof(MasterData.ID), id);
                reqMstInfo.target[t] = new Dictionary<string, string>();
                // Drops the m_ prefix, so m_item is requested as item.
                reqMstInfo.target[t]["name"] = memberName.Substring(2);
                reqMstInfo.target[t]["ver"] = dataVersion.GetString(memberName);

                //主に破損等でバージョンの辻褄が合わない時の対処
                if (IsNgVersion(reqMstInfo.target[t]["ver"]))
                {
                    // A stored version such as "1.0" fails IsNgVersion because of the dot, and the
                    // entry is then sent with its name only.
                    reqMstInfo.target[t].Remove("ver");
                }

                t++;
            }

            // The callback is attached to the request, so it runs when NetworkManager finishes the
            // request, not when this method returns.
            reqMstInfo.OnFinishEvent += onFinishDelegate;

            NetworkManager.ConnectBy(reqMstInfo);
        }

        /// <summary>
        /// サーバーからバージョンのみ取得する
        /// </summary>
        public void CheckVersion(Action<bool> onFinishDelegate, params MasterData.ID[] list)
        {
            //ひとつひとつのやり取りでDL数が少ないので、nameとベースバージョン先にする
            var reqInfo = new ReqMasterInfoS3();
            // Builds the same name/ver list as DownloadFromServer but sends it as ReqMasterInfoS3.
            reqInfo.target = new Dictionary<string, string>[list.Length];
            int t = 0;
            foreach (MasterData.ID id in list)
            {
                string memberName = Enum.GetName(typeof(MasterData.ID), id);
                reqInfo.target[t] = new Dictionary<string, string>();
                reqInfo.target[t]["name"] = memberName.Substring(2);
                reqInfo.target[t]["ver"] = dataVersion.GetString(memberName);

                //主に破損等でバージョンの辻褄が合わない時の対処
                if (IsNgVersion(reqInfo.target[t]["ver"]))
                {
                    reqInfo.target[t].Remove("ver");
                }

                t++;
            }

            reqInfo.OnFinishEvent += onFinishDelegate;

            NetworkManager.ConnectBy(reqInfo);
        }

        /// <summary>
        /// サーバーからのマスターデータDLを行う
        /// </summary>
        public void DownloadFromS3Server(Action<bool> onFinishDelegate, params MasterData.ID[] list)
        {
            // Returns at once; the callback runs from the coroutine after every ID has been tried.
            StartCoroutine(DownloadFromS3Server_IE(onFinishDelegate, list));
        }

        IEnumerator DownloadFromS3Server_IE(Action<bool> onFinishDelegate, params MasterData.ID[] list)
        {
            bool isError = false;
            string baseUrl = NetworkManager.CurrentMasterURL;
            Dictionary<string, string> header = new Dictionary<string, string>();
            // IDs are fetched one after another, each waiting for its WWW; a failure sets isError
            // and the loop moves on, so the rest still download and the callback gets true if any
            // one failed.
            foreach (MasterData.ID mstID in list)
            {
                string url = string.Empty;
                switch (masterFromS3Type)
                {
                    case MASTER_FROM_S3_TYPE.JSON:
                        // The format concatenates directly, so baseUrl needs a trailing slash: for
                        // m_item this gives base + "m_item.json", or base + "gz/m_item.json.gz" in
                        // the gzip case.
                        url = string.Format("{0}{1}.json", baseUrl, mstID.ToString());
                        break;
                    case MASTER_FROM_S3_TYPE.GZIP_JSON:
                        url = string.Format("{0}gz/{1}.json.gz", baseUrl, mstID.ToString());
                        break;
                }
                WWW www = new WWW(url, null, header);

                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(string.Format("Error Master Download From S3 [url:{0}]", url));
                    isError = true;
                    continue;
                }
                else
                {
                    string jsonStr = string.Empty;
                    switch (masterFromS3Type)
                    {
                        case MASTER_FROM_S3_TYPE.JSON:
                            jsonStr = www.text;
                            break;
                        case MASTER_FROM_S3_TYPE.GZIP_JSON:
                            byte[] jsonBytes = GZip.Decompress(www.bytes);
                            jsonStr = Encoding.UTF8.GetString(jsonBytes);
                            break;
                    }

                    // 取得できたら保存も行う
                    WriteToFile(mstID.ToString(), jsonStr.ToCharArray());
                }
            }

            if (onFinishDelegate != null)
                onFinishDelegate(isError);
        }

        /// <summary>
        /// バージョン文字列のチェック。
        /// </summary>
        public bool IsNgVersion(string text)
        {
            // Accepts only non-empty strings of digits and lowercase ASCII letters: "3f9a" returns
            // false, while "", "1.0" and "3F" return true.
            if (string.IsNullOrEmpty(text))
                return true;

            foreach (char c in text)
            {
                if ('0' <= c && c <= '9')
                    continue;
                if ('a' <= c && c <= 'z')
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// ファイル上のキャシュシステムを全て使う。
        /// </summary>
        public void LoadToAllCacheFromFile(Action<bool> onFinishDelegate = null)
        {
            // Dummyレスポンス時は読み込まずに終了扱い
            if (NetworkManager.SharedInstance.IsDebugMode && NetworkManager.SharedInstance.UseDummyResponse)
            {
                // With dummy responses in debug mode, the callback gets false (no error) and no
                // file is read.
                if (onFinishDelegate != null)
                    onFinishDelegate(false);

                return;
            }

            // ロード中の時
            if (IsLoading)
                return;

            // A call made while IsLoading is true returns without ever invoking the callback.
            StartCoroutine(LoadChacheFromFileCroutine(onFinishDelegate));
        }

        /// <summary>
        /// All work happens before the only yield, so the whole load runs synchronously inside
        /// StartCoroutine, within the current frame.
        /// </summary>
        IEnumerator LoadChacheFromFileCroutine(System.Action<bool> finish_event)
        {
            bool IsError = false;
            try
            {
                foreach (MasterData.ID ID in Enum.GetValues(typeof(MasterData.ID)))
                {
                    string path = GetFilePath(ID);
                    char[] file = FileUtil.ReadFromJsonFileWith3DES(path, true); // 暗号化されているので、3DESで複合化
                    if (file != null)
                    {
                        try
                        {
                            // A failure in one table is swallowed so the others still load;
                            // IsError therefore only reflects exceptions from building paths or
                            // reading files.
                            Cache.SetValueFromJson(ID, file);
                        }
                        catch { }
                    }
                }
            }
            catch
            {
                IsError = true;
            }
            if (finish_event != null)
                finish_event(IsError);

            yield break;
        }

        /// <summary>
        /// ファイル上のキャシュを使う。このメソッドでファイル上に存在するものはキャッシュに反映される。
        /// キャッシュの反映はすべての準備ができたところで行われる。
        /// </summary>
        public void LoadToCacheFromFile(MasterData.ID id)
        {
            // Loads on the calling thread with no download and no callback; a parse failure leaves
            // the previous table in Cache.
            var path = GetFilePath(id);
            var file = FileUtil.ReadFromJsonFileWith3DES(path, true); // 暗号化されているので、3DESで複合化
            if (file != null)
            {
                try
                {
                    Cache.SetValueFromJson(id, file);
                }
                catch { }
            }
        }

        /// <summary>
        /// ファイル上のキャシュを使う。個別にファイル上のキャシュを使う場合。
        /// 会場に行かない場合もあるようなマスターは必要になった時だけロードするとよいだろう。
        /// </summary>
        public void LoadToCacheFromFile(MasterData.ID ID, Action<bool> onFinishDelegate)
        {
            // Dummyレスポンス時は読み込まずに終了扱い
            if (NetworkManager.SharedInstance.IsDebugMode && NetworkManager.SharedInstance.UseDummyResponse)
            {
                if (onFinishDelegate != null)
                    onFinishDelegate(false);

                return;
            }

            // Downloads first so the stored file and version are current, then parses on a worker
            // thread; a failed download, a missing file or a load already running all report true
            // to the callback.
            DownloadFromServer((isError) =>
             {
                 if (!isError)
                 {
                     if (ExistsLocalFile(ID))
                     {
                         // ロード中でなければ読み込みを開始する
                         if (!IsLoading)
                         {
                             // The callback travels in the argument array and is invoked from the
                             // worker thread, not from Unity's main thread.
                             thread = new Thread(ThreadProc_LoadToCacheFromFile);
                             thread.Start(new object[] { ID, onFinishDelegate });
                             return;
                         }
                         isError = true;
                     }
                     else
                     {
                         isError = true;
                     }
                 }

                 // The callback runs here on the main thread when no thread was started.
                 // Otherwise the thread procedure calls it with its own result.
                 if (onFinishDelegate != null)
                     onFinishDelegate(isError);

             }, ID);
        }

        /// <summary>
        /// マスタをファイルに保存する
        /// </summary>
        public void WriteToFile(string name, char[] json)
        {
            // The version is taken from the JSON's own "ver" field; when dataVersion already holds
            // it as latest, neither the file nor the version record changes.
            string putVersion = new string(NetworkUtil.ExtractObjectDataFromJSON(json, "ver"));
            if (dataVersion.IsLatestEdition(name, putVersion))
                return;

            //NOTE：暗号化する必要は無いが、今後、一部を暗号化する可能性もあるので今のうちから仕込んでおく
            FileUtil.WriteToJsonFileWith3DES(json, GetFilePath((MasterData.ID)MasterData.GetID(name)), true); // 3DESで暗号化して保存
            dataVersion.Update(name, putVersion);
        }

        /// <summary>
        /// 差分マスタをファイルに保存する
        /// </summary>
        public void WriteToFile(string name, char[] json, int offset, int length)
        {
            // Same flow as the overload above, but offset and length are passed to the write,
            // while "ver" is still looked up in the whole array.
            string putVersion = new string(NetworkUtil.ExtractObjectDataFromJSON(json, "ver"));
            if (dataVersion.IsLatestEdition(name, putVersion))
                return;

            //NOTE：暗号化する必要は無いが、今後、一部を暗号化する可能性もあるので今のうちから仕込んでおく
            FileUtil.WriteToJsonFileWith3DES(json, offset, length, GetFilePath((MasterData.ID)MasterData.GetID(name)), true); // 3DESで暗号化して保存
            dataVersion.Update(name, putVersion);
        }

        /// <summary>
        /// マスタデータの保存先を返す。
        /// </summary>
        private string GetFilePath(MasterData.ID ID)
        {
            // Zero-pads the enum number to eight digits, so m_item (2) maps to storagePath +
            // "/00000002".
            return storagePath + "/" + ((int)ID).ToString("D8");
        }

        /// <summary>
        /// 指定のマスタデータがローカルストレージに保存されているか
        /// </summary>
        public bool ExistsLocalFile(MasterData.ID ID)
        {
            return FileUtil.Exists(GetFilePath(ID));
        }

        /// <summary>
        /// このコンポーネントが破棄されるとき
        /// </summary>
        void OnDestroy()
        {
            if (thread != null)
            {
                // Aborts a load still running when the component goes away, and clearing the field
                // resets IsLoading.
                thread.Abort();
                thread = null;
            }
        }

        /// <summary>
        /// キャッシュを読み込むためのスレッドプロシージャ
        /// </summary>
        void ThreadProc_LoadToAllCacheFromFile(object arg)
        {
            // Takes the callback itself as arg, unlike the single-table procedure, which takes an
            // object array.
            bool isError = false;
            try
            {
                foreach (MasterData.ID ID in Enum.GetValues(typeof(MasterData.ID)))
                {
                    string path = GetFilePath(ID);
                    char[] file = FileUtil.ReadFromJsonFileWith3DES(path, true); // 暗号化されているので、3DESで複合化
                    if (file != null)
                    {
                        try
                        {
                            Cache.SetValueFromJson(ID, file);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception)
            {
                isError = true;
            }
            if (arg != null)
                ((Action<bool>)arg)(isError);
            // Cleared after the callback, so IsLoading is still true while the callback runs.
            thread = null;
        }

        /// <summary>
        /// キャッシュを読み込むためのスレッドプロシージャ(個別に保存する時用)
        /// </summary>
        void ThreadProc_LoadToCacheFromFile(object arg)
        {
            var args = ((object[])arg);
            bool isError = false;
            // args[0] is the boxed ID and args[1] the callback, and the path is the one
            // GetFilePath builds; a null read makes SetValueFromJson throw, which is reported as
            // an error.
            char[] file = FileUtil.ReadFromJsonFileWith3DES(storagePath + "/" + ((int)args[0]).ToString("D8"), true); // 暗号化されているので、3DESで複合化
            try
            {
                Cache.SetValueFromJson((MasterData.ID)args[0], file);
            }
            catch (Exception)
            {
                isError = true;
            }
            if (args[1] != null)
                ((Action<bool>)args[1])(isError);
            thread = null;
        }

        /// <summary>
        /// デバッグ用
        /// </summary>
        public void DebugDeleteAllMasterData()
        {
            // Deletes each stored table file, then clears the version records in dataVersion so
            // versions and files stay in step.
            foreach (MasterData.ID ID in Enum.GetValues(typeof(MasterData.ID)))
            {
                if (ExistsLocalFile(ID))
                    File.Delete(GetFilePath(ID));
            }

            dataVersion.DebugRemoveAll();
        }
    }
}
