/*
 * Keeps one persistent component that owns three local save stores: an asset file list, a set of
 * "new" markers and the user configuration. Each file name is the MD5 hash of a fixed word. Awake
 * allows only a single instance, Start creates the three stores, and the static properties hand
 * them out. The properties return null until SharedInstance exists and Start has run.
 */
using System.IO;
using UnityEngine;

public class LocalSaveDataManager : MonoBehaviour 
{
	public static LocalSaveDataManager SharedInstance = null;

	LocalSaveData m_assetFileListData;
    LocalSaveData_New m_newData;
    LocalSaveData_Config m_configData;

    void Awake()
    {
        if (SharedInstance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        SharedInstance = this;
        DontDestroyOnLoad(this.gameObject);
    }

	void Start()
	{
		// Only the asset list is loaded here; the other two stores call Load in their own
		// constructors.
		m_assetFileListData = new LocalSaveData( ClientDefine.AssetBundleDirectory + MD5.ComputeHash("assetlist") );
		m_assetFileListData.Load ();
        m_newData = new LocalSaveData_New(ClientDefine.CachesDirectoryPath + '/' + MD5.ComputeHash("new"));
        m_configData = new LocalSaveData_Config(ClientDefine.CachesDirectoryPath + '/' + MD5.ComputeHash("config"));
    }

	// Asset file list의 캐싱된 파일을 삭제함
	public void DeleteLocalAssetList()
	{
		// Deletes the cached file, then builds and loads a new store at the same path, so the old
		// in-memory entries are discarded.
		File.Delete (ClientDefine.AssetBundleDirectory + MD5.ComputeHash ("assetlist"));

		m_assetFileListData = new LocalSaveData( ClientDefine.AssetBundleDirectory + MD5.ComputeHash("assetlist") );
		m_assetFileListData.Load ();
	}

    public static LocalSaveData AssetFileListData
	{
		get
		{
			if (SharedInstance == null)
				return null;
			else
				return SharedInstance.m_assetFileListData;
		}
	}

    public static LocalSaveData_New NewData
    {
        get
        {
            if (SharedInstance == null)
                return null;
            else
                return SharedInstance.m_newData;
        }
    }

    public static LocalSaveData_Config ConfigData
    {
        get
        {
            if (SharedInstance == null)
                return null;
            else
                return SharedInstance.m_configData;
        }
    }
}
