/*
 * Keeps a table of asset bundle entries, each holding a file name, size and hash. The table is
 * keyed by the top-level keys of a JSON object read from UTF-8 bytes. Load fills the entries, and
 * the byte-array constructor calls it before hashing the raw bytes into Hash. Download state is
 * not stored: on every read, each AssetFileData checks whether its file exists under
 * ClientDefine.AssetBundleDirectory and whether the locally saved hash for its name matches. The
 * list-level totals and the IsDownload flag are built from those per-entry checks.
 */
using System.Collections.Generic;
using System.Text;
using MiniJSON;

/// <summary>
/// アセットバンドルリストクラス
/// ファイル名
/// ファイルサイズ
/// ハッシュ値
/// /// </summary>
public class AssetFileList
{
    /// <summary>
    /// The MD5 of the list bytes once they have loaded; stays null when Load reported failure.
    /// </summary>
    private string m_hash = null;

    public AssetFileList()
    {
        m_dataList = new Dictionary<string, AssetFileData>();
    }

    public AssetFileList(byte[] bytes)
    {
        m_dataList = new Dictionary<string, AssetFileData>();

        // Load returns true on failure, so a failed parse returns here and skips hashing.
        if (Load(bytes))
        {
            return;
        }

        m_hash = MD5.ComputeHash(bytes);
    }

    /// <summary>
    /// ファイルリスト登録
    /// </summary>
    public Dictionary<string, AssetFileData> DataList
    {
        get { return m_dataList; }
    }

    /// <summary>
    /// Returns null for an unknown key instead of throwing as the dictionary indexer would.
    /// </summary>
    public AssetFileData this[string i]
    {
        get
        {
            if (!m_dataList.ContainsKey(i))
            {
                return null;
            }
            return m_dataList[i];
        }
    }

    /// <summary>
    /// ファイルリストハッシュ値
    /// </summary>
    public string Hash
    {
        get { return m_hash; }
    }

    /// <summary>
    /// True only when every entry reports downloaded; an empty list gives true because the loop
    /// never runs.
    /// </summary>
    public bool IsDownload
    {
        get
        {
            foreach (AssetFileData data in DataList.Values)
            {
                if (!data.IsDownload)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// ダウンロードサイズ取得
    /// </summary>
    /// <returns></returns>
    public int GetDownloadSize()
    {
        // Sums the sizes of entries still needing download; for example, entries of 100
        // (downloaded), 200 and 300 give 500.
        int size = 0;
        foreach (AssetFileData data in DataList.Values)
        {
            if (!data.IsDownload)
            {
                size += data.FileSize;
            }
        }

        return size;
    }

    /// <summary>
    /// Counts only undownloaded entries whose FileName contains at least one of the given
    /// substrings. With list {"ui"} and undownloaded names "ui_a" (size 10) and "bg" (size 20), the
    /// result is 10. An empty list matches nothing and gives 0.
    /// </summary>
    public int GetDownloadSize(string[] list)
    {
        int size = 0;
        foreach (AssetFileData data in DataList.Values)
        {
            if (data.IsDownload)
            {
                continue;
            }

            bool ext = false;
            foreach (string s in list)
            {
                if (data.FileName.IndexOf(s) < 0)
                {
                    continue;
                }

                ext = true;
                break;
            }

            if (!ext)
            {
                continue;
            }

            size += data.FileSize;
        }

        return size;
    }

    /// <summary>
    /// zip解凍済みバンドルリスト読み込み
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public bool Load(byte[] bytes)
    {
        // Failure covers null input and text that does not deserialize to a JSON object.
        if (bytes == null)
        {
            return true;
        }

        var text = Encoding.UTF8.GetString(bytes);
        var dic = Json.Deserialize(text) as Dictionary<string, object>;

        if (dic == null)
        {
            return true;
        }

        // Entries are added or overwritten by key, so a second Load merges into the existing table
        // instead of clearing it. A value that is not an object reaches AssetFileData as null.
        foreach (var pair in dic)
        {
            m_dataList[pair.Key] = new AssetFileData(pair.Value as Dictionary<string, object>);
        }

        return false;
    }

    /// <summary>
    /// A missing key gives 0, the same as an entry of size 0.
    /// </summary>
    public int GetFileSize(string key)
    {
        if (!m_dataList.ContainsKey(key))
        {
            return 0;
        }

        return m_dataList[key].FileSize;
    }

    public int GetAllFileSize()
    {
        var fileSize = 0;
        foreach (var pair in m_dataList)
        {
            fileSize += pair.Value.FileSize;
        }

        return fileSize;
    }

    /// <summary>
    /// A missing key gives an empty string rather than null.
    /// </summary>
    public string GetHash(string key)
    {
        if (!m_dataList.ContainsKey(key))
        {
            return string.Empty;
        }

        return m_dataList[key].Hash;
    }


    /// <summary>
    /// ファイルリスト
    /// </summary>
    public Dictionary<string, AssetFileData> m_dataList { get; private set; }
}

/// <summary>
/// ファイルデータ
/// </summary>
public class AssetFileData
{
    public AssetFileData(string fileName, int fileSize, string hash)
    {
        FileName = fileName;
        FileSize = fileSize;
        Hash = hash;
    }

    /// <summary>
    /// Each key is optional: absent keys leave FileName and Hash null and FileSize 0. FileSize goes
    /// through ToString and int.Parse, so a value whose text is not an integer makes the parse
    /// throw.
    /// </summary>
    public AssetFileData(Dictionary<string, object> tbl)
    {
        if (tbl.ContainsKey("FileName"))
        {
            FileName = tbl["FileName"].ToString();
        }
        if (tbl.ContainsKey("FileSize"))
        {
            FileSize = int.Parse(tbl["FileSize"].ToString());
        }
        if (tbl.ContainsKey("Hash"))
        {
            Hash = tbl["Hash"].ToString();
        }
    }

    /// <summary>
    /// ファイル名
    /// </summary>
    public string FileName { get; private set; }

    /// <summary>
    /// ファイルサイズ
    /// </summary>
    public int FileSize { get; private set; }

    /// <summary>
    /// ハッシュ値
    /// </summary>
    public string Hash { get; private set; }

    /// <summary>
    /// ダウンロード済みフラグ
    /// </summary>
    public bool IsDownload
    {
        get
        {
            // Downloaded requires two things: the file exists at AssetBundleDirectory plus
            // FileName, and the hash saved locally under FileName equals this entry's Hash. A
            // changed Hash in a newer list therefore reports the file as not downloaded.
            if (!System.IO.File.Exists(ClientDefine.AssetBundleDirectory + FileName))
            {
                return false;
            }

            if (LocalSaveDataManager.AssetFileListData.GetString(FileName) != Hash)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Writes the same three keys that the dictionary constructor reads, so the result can be fed
    /// back into it.
    /// </summary>
    public Dictionary<string, object> ToJsonObj()
    {
        var tbl = new Dictionary<string, object>();
        tbl["FileName"] = FileName;
        tbl["FileSize"] = FileSize;
        tbl["Hash"] = Hash;
        return tbl;
    }
}
