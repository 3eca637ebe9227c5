using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using HERO.Net;

public class AssetBundleManager : MonoBehaviour
{
	//インスタンス
	public static AssetBundleManager SharedInstance;

	//ファイルリスト
	private AssetFileList m_fileList;

	//リクエストリスト
	private List<LoadData> m_loadList;
	public bool IsLoadLocalAssetBundle;

	//同時ダウンロード数
	private int m_loadingCount;

	//キャッシュ
	private AssetBundleLRUCache m_cache;

	//ダウンロード中断
	private bool m_bDownloadPause;

	//ダウンロードフラグ
	private bool m_bDownload;

	//ダウンロードエラー
	private bool m_bDownloadError;
	private bool m_bDiskFullError;

	//エラーフラグ
	private ErrorCode m_errorCode = ErrorCode.None;

	//ハッシュリストセーブフラグ
	private bool m_bHashList;

	//ハッシュリストのセーブ多重化防止遅延
	private float m_delayHashList;

	//マニフェスト
	private AssetBundleManifest m_manifest;

	//アンロード除外リスト
	private Dictionary<string, bool> m_ignoreUnloadAssetBundle = new Dictionary<string, bool>();
	
	//アセットバンドル転送先ディレクトリ
	public string AssetBundleURL
	{
		get
		{
			return NetworkManager.CurrentAssetURL + "AssetBundles/" + ClientDefine.PlatformDirectoryName + "/";
		}
	}

	//ダウンロード関連
	public static bool IsDownloadPause {
		get {
			if (SharedInstance == null) {
				return false;
			}
			return SharedInstance.m_bDownloadPause;
		}
		set {
			if (SharedInstance == null) {
				return;
			}
			SharedInstance.m_bDownloadPause = value;
		}
	}
	public static bool IsDownload {
		get {
			if (SharedInstance == null) {
				return false;
			}
			return SharedInstance.m_fileList.IsDownload;
		}
	}

	//ロード中か調べる（Priority == Low 除く）
	public static bool IsLoading
	{
		get
		{
			if (SharedInstance == null) {
				return true;
			}

			foreach (LoadData data in SharedInstance.m_loadList) {
				if (data.Priority == Priority.Low) {
					continue;
				}
				if (data.IsWaiting) {
					return true;
				}
				if (data.IsLoading) {
					return true;
				}
			}
			return false;
		}
	}

	//ロード中か調べる
	public static bool IsLoadingAll
	{
		get
		{
			if (SharedInstance == null) {
				return true;
			}
			foreach (LoadData data in SharedInstance.m_loadList) {
				if (data.IsWaiting) {
					return true;
				}
				if (data.IsLoading) {
					return true;
				}
			}
			return false;
		}
	}

	//ダウンロードエラー
	public static bool IsDownloadError {
		get {
			if (SharedInstance == null) {
				return false;
			}
			return SharedInstance.m_bDownloadError;
		}
		set {
			if (SharedInstance == null) {
				return;
			}
			SharedInstance.m_bDownloadError = value;
		}
	}

	//アセットの存在判定
	public static bool IsAssetExists( string file)
	{
		if (SharedInstance == null) {
			return false;
		}
		if (SharedInstance.m_fileList == null) {
			return false;
		}
		return ( SharedInstance.m_fileList.DataList.ContainsKey(file));
	}

	//名前部分一致検索
	public static List<string> GetAssetListFromName(string name)
	{
		if (SharedInstance == null) {
			return null;
		}
		List<string> list = new List<string>();

		foreach (LoadData data in SharedInstance.m_loadList) {
			if (data.Path.IndexOf(name) < 0) {
				continue;
			}
			list.Add(data.Path);
		}
		list.Sort(string.Compare);

		return list;
	}

	//ディレクトリからAsset情報をリストアップ
	//※名前部分一致ではなく、ディレクトリ完全一致検索
	public static List<string> GetAssetList(string dir)
	{
		if (SharedInstance == null) {
			return null;
		}
		List<string> list = new List<string>();

		foreach (LoadData data in SharedInstance.m_loadList) {
			if (data.Path.IndexOf(dir) != 0) {
				continue;
			}
			string file = System.IO.Path.GetFileNameWithoutExtension( data.Path );
			list.Add( file );
		}
		list.Sort(string.Compare);

		return list;
	}

	//アセットバンドルのアンロード
	public static void UnloadAllAssetBundles(bool unloadAllObjects) {
		if (SharedInstance == null) {
			return;
		}
		SharedInstance.UnloadAllAssetBundlesEX(unloadAllObjects);
	}
	private void UnloadAllAssetBundlesEX(bool unloadAllObjects) {
		AssetBundle[] bundles = AssetBundle.GetAllLoadedAssetBundles();
		foreach (AssetBundle bundle in bundles) {
			if (string.IsNullOrEmpty(bundle.name)) {
				continue;
			}
			//アンロードする
			string assetBundleName = GetPathFromName(bundle.name);
			if (string.IsNullOrEmpty(assetBundleName)) {

			} else if (IsIgnoreUnloadAssetBundle(assetBundleName)) {//アンロード対象から外す指定を受けているかを確認する
				continue;
			}
			bundle.Unload(unloadAllObjects);
		}
	}

	//アンロード対象から外すか
	public static void IgnoreUnloadAssetBundle(string path, bool ignore = true) {
		if (SharedInstance == null) {
			return;
		}
		SharedInstance._IgnoreUnloadAssetBundle(path, ignore);
	}
	private void _IgnoreUnloadAssetBundle(string path, bool ignore) {
		m_ignoreUnloadAssetBundle[path] = ignore;
	}
	public static bool IsIgnoreUnloadAssetBundle(string path) {
		if (SharedInstance == null) {
			return false;
		}
		return SharedInstance._IsIgnoreUnloadAssetBundle(path);
	}
	private bool _IsIgnoreUnloadAssetBundle(string path) {
		if (m_ignoreUnloadAssetBundle.ContainsKey(path) == false) {
			return false;
		}
		return (m_ignoreUnloadAssetBundle[path] == true);
	}

	//アセットバンドル名からファイル名を返す
	public static string GetPathFromName(string name)
	{
		foreach (LoadData data in SharedInstance.m_loadList) {
			if ( data.FileName != name) {
				continue;
			}
			return data.Path;
		}
		return null;
	}

	//ロード中のアセットバンドル名を返す
	public static string[] GetLoadingFiles()
	{
		List<LoadData> loadList = SharedInstance.m_loadList.FindAll(i => i.State == LoadState.Loading);
		string[] files = new string[loadList.Count];
		for (int i = 0; i < loadList.Count; i++) {
			files[i] = loadList[i].FileName;
		}
		return files;
	}
	
	//初期化
	private void Awake()
	{
		if (SharedInstance != null) {
			Destroy( gameObject );
			return;
		}
		SharedInstance = this;
		DontDestroyOnLoad(gameObject);

		//キャッシュ
		m_cache = new AssetBundleLRUCache( 50 );

		//リクエストリスト
		m_loadList = new List<LoadData>();
	}

	//処理（ダウンロード）
	private IEnumerator Start()
	{
		while ( true ) {
			//描画終わるまで待機
			yield return null;
			
			//ダウンロードを中断する状態なら廻る
			if (m_bDownloadPause) {
				continue;
			}

			//エラー通知
			if ( m_bDownloadError ) {
				bool bWait = true;

				if (m_bDiskFullError) {
					PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init(Localization.Get("AppError_LackOfLocalStorage"), delegate() {
						//initialLoadに戻す
						SceneLoader_Reboot.Load();
					});
				} else {
					PopupManager.Create<PopupYN>("PopupSystemErrorYN").Init("ダウンロードエラーが発生しました。\nタイトルへ戻りますか？",
						delegate () {
							//initialLoadに戻す
							SceneLoader_Reboot.Load();
						}, delegate () {
							bWait = false;
					});
				}
				while ( bWait ) {
						yield return null;
				}

				foreach ( LoadData data in m_loadList.FindAll(i => i.IsLoading)) {
					data.State = LoadState.Waiting;
				}
				m_bDownloadError = false;
			}
			//ハッシュリストセーブ
			UpdateHashList();

			//ダウンロードリストが展開されていない
			if (m_loadList == null) {
				continue;
			}
			//ダウンロード命令がでてない
			if (!m_bDownload) {
				continue;
			}

			//ロード実行
			int   downloadSize       = 0;
			int   downloadSizeLimit  = 4 * 1024 * 1024;
			int   downloadCount      = 0;
			int   downloadCountLimit = 32;

			List<LoadData> downloadListHig = new List<LoadData>();
			List<LoadData> downloadListLow = new List<LoadData>();

			foreach ( LoadData data in m_loadList ) {
				if ( downloadSize > downloadSizeLimit ) {
					break;
				}
				if ( downloadCount > downloadCountLimit ) {
					break;
				}
				if ( data.IsLoading ) {
					downloadCount++;
					downloadSize += data.FileSize;
					continue;
				} else if ( data.IsWaiting ) {					
					if ( data.Priority == Priority.Low ) {
						//後回し
						downloadListLow.Add(data);
					} else {
						downloadListHig.Add(data);
					}
				}
			}

			//High
			foreach ( LoadData data in downloadListHig ) {
				if ( downloadSize > downloadSizeLimit ) {
					break;
				}
				if ( downloadCount > downloadCountLimit ) {
					break;
				}
				if ( data.IsWaiting ) {
					data.LoadStart();
					StartCoroutine( LoadExec(data) );
				} else {
					continue;
				}
				downloadCount++;
				downloadSize += data.FileSize;
			}

			//low
			foreach ( LoadData data in downloadListLow ) {
				if ( downloadSize > downloadSizeLimit ) {
					break;
				}
				if ( downloadCount > downloadCountLimit ) {
					break;
				}
				if ( data.IsWaiting ) {
					data.LoadStart();
					StartCoroutine( LoadExec(data) );
				} else {
					continue;
				}
				downloadCount++;
				downloadSize += data.FileSize;
			}

			if ( downloadCount <= 0 ) {
				m_bDownload = false;
			}
		}
	}
					   
	//リクエスト（ダウンロード）
	//パスが省略された場合は全ファイルを対象とする
	public static void LoadRequest(string path = null, Priority priority = Priority.High)
	{
		SharedInstance.LoadRequestEX(path, priority);
	}

	//全ファイルをDownloadLowだらけでリクエスト
	public static void LoadRequestAll()
	{
		SharedInstance.LoadRequestEX(null, Priority.Low);
		SharedInstance.m_bDownloadError = false;
		SharedInstance.m_bDiskFullError = false;
	}


	//リクエスト（ダウンロード）
	//パスが省略された場合は全ファイルを対象とする
	public void LoadRequestEX(string path, Priority priority)
	{
		foreach (LoadData data in m_loadList) {
			if (path != null) {
				if (data.Path.IndexOf(path) != 0) {
					continue;
				}
			}
			data.LoadRequest(priority);
		}
		m_bDownload = true;
	}

	//ゲット（同期）
	public static Object GetAssetSync(string path, bool isCache = false)
	{
		if (SharedInstance == null) {
			return null;
		}
		Object ret = null;
		SharedInstance._GetAssetSync(path, (asset, isError) => {
			if (isError) {
				return;
			}
			ret = asset;
		} );
		return ret;
	}

	//ゲット（同期）
	public static void GetAssetSync(string path, System.Action<Object, bool> didLoad, bool isCache = false)
	{
		if (SharedInstance == null) {
			didLoad(null, true);
			return;
		}
		SharedInstance._GetAssetSync(path, didLoad, isCache);
	}
	private void _GetAssetSync(string path, System.Action<Object, bool> didLoad, bool isCache = false)
	{
		//リストから対象のアセットバンドル情報を取り出す
		LoadData data = m_loadList.Find(i => i.Path == path);
		if (data == null) {
			if (didLoad != null) {
				didLoad(null, true);
			}
			return;
		}
		//キャッシュが存在すればそれを返す
		Object asset = m_cache.Get(path);
		if (asset != null) {
			if (didLoad != null) {
				didLoad(asset, false);
			}
			return;
		}
		//データが揃っていなければそのまま返す
		if (!data.IsComplete) {
			if (didLoad != null) {
				didLoad(null, true);
			}
			return;
		}
		//依存関係のあるファイルを先にロードする
		LoadSyncDependencies(data.FileName);

		//すでにロード済みの場合（Sceneで既にロードしている場合）、それを使う
		AssetBundle assetBundle = GetLoadAssetBundle(data.FileName);
		if (assetBundle == null) {
#if UNITY_EDITOR
			string edtorPath = ClientDefine.AssetBundleDirectory + data.FileName;
			if (System.IO.File.Exists(edtorPath) == false) {
				Debug.LogError(string.Format("[AssetNotFound] {0}", edtorPath));
			}
#endif
			//初回起動時
			assetBundle = AssetBundle.LoadFromFile(ClientDefine.AssetBundleDirectory + data.FileName);
		}
#if UNITY_EDITOR
		if (assetBundle == null) {
			Debug.LogError(string.Format("[AssetNotFound] {0}", path));
		}
#endif
		if (assetBundle == null) {
			if (didLoad != null) {
				didLoad(null, true);
			}
			return;
		}
		Object o = assetBundle.LoadAsset<Object>(assetBundle.GetAllAssetNames()[0]);
		//コールバック
		if (didLoad != null) {
			didLoad(o, false);
		}
		//キャッシュさせる
		if (isCache) {
			m_cache.Add(path, o);
		}
		assetBundle.Unload(false);
	}

	//ゲット（非同期）
	public static Coroutine GetAssetAsync(string path, System.Action<Object, bool> didLoad, bool isCache = false)
	{
		if (SharedInstance == null) {
			didLoad(null, true);
			return null;
		}
		return SharedInstance.StartCoroutine(SharedInstance.GetAssetAsyncEX(path, didLoad, isCache));
	}
	//ゲット（非同期・ローカルなら Resources から）
	public static Coroutine GetAssetAsync(string path, System.Action<Object, bool> didLoad, bool isLocal, bool isCache = false)
	{
		if (isLocal) {
			Object asset = Resources.Load(path);
			didLoad(asset, asset == null);
			return null;
		}
		return GetAssetAsync(path, didLoad, isCache);
	}
	//ゲット（非同期・型指定）
	public static Coroutine GetAssetAsync<T>(string path, System.Action<T, bool> didLoad, bool isCache = false) where T : Object
	{
		return GetAssetAsync(path, (Object obj, bool err) => didLoad(obj as T, err), isCache);
	}
	private IEnumerator GetAssetAsyncEX(string path, System.Action<Object, bool> didLoad, bool isCache)
	{
		//リストから対象のアセットバンドル情報を取り出す
		LoadData data = m_loadList.Find(i => i.Path == path);
		if (data == null) {
			if (didLoad != null) {
				didLoad(null, true);
			}
			yield break;
		}
		//未ロードならば追加でロード
		if ( data.IsNone ) {
			LoadRequest(path);
		}
		//ロードが終了するまで待機
		while ( data.IsLock || !data.IsComplete ) {
			yield return null;
		}

		//キャッシュが存在すればそれを返す
		Object asset = m_cache.Get(path);
		if (asset != null) {
			if (didLoad != null) {
				didLoad(asset, false);
			}
			yield break;
		}
		//排他的に使用
		data.IsLock = true;

		//依存関係のあるファイルを先にロードする
		yield return StartCoroutine(LoadAsyncDependencies(data.FileName));

		AssetBundle assetBundle = GetLoadAssetBundle(data.FileName);
		if (assetBundle == null) {
			AssetBundleCreateRequest req = AssetBundle.LoadFromFileAsync(ClientDefine.AssetBundleDirectory + data.FileName);
			while (!req.isDone) {
				yield return null;
			}
			assetBundle = req.assetBundle;

			//ロードした直後、強制パージが入った場合のための保障
			if (assetBundle == null) {
				assetBundle = GetLoadAssetBundle(data.FileName);
			}
		}

		if (assetBundle == null) {
			data.IsLock = false;
			yield break;
		}

		AssetBundleRequest request = assetBundle.LoadAllAssetsAsync();
		while (!request.isDone) {
			yield return null;
		}

		//ロードした直後、強制パージが入った場合、コールバックを通過しないように。
		if (assetBundle == null) {
			data.IsLock = false;
			yield break;
		}

		//コールバック
		if (didLoad != null) {
			didLoad(request.asset, false);
		}
		//キャッシュさせる
		if (isCache) {
			m_cache.Add(path, request.asset);
		}
		assetBundle.Unload(false);
		data.IsLock = false;
		yield break;
	}

	//アセットをロード（同期処理で待機する、ダウンロードはしない）
	public static Coroutine LoadAsset(string path)
	{
		return SharedInstance.StartCoroutine(SharedInstance.LoadAssetEX(path));
	}
	private IEnumerator LoadAssetEX(string path)
	{
		//リストから対象のアセットバンドル情報を取り出す
		LoadData data = m_loadList.Find(i => i.Path == path);

		//未ロードならば追加でロード
		if (data.IsNone) {
			LoadRequest(path);
		}
		//ロードが終了するまで待機
		while ( data.IsLock || !data.IsComplete ) {
			yield return null;
		}

			AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(ClientDefine.AssetBundleDirectory + data.FileName);
#if UNITY_EDITOR
			if (bundleLoadRequest == null) {
				Debug.LogError(string.Format("[AssetNotFound] {0}", path));
			}
#endif
			yield return bundleLoadRequest;
	}

	//シーンのロード
	//isAdditive：falseで既存ののシーンを削除
	public static Coroutine LoadLevelAsync(string path, bool isAdditive = true, System.Action<bool> didEnd = null)
	{
		return SharedInstance.StartCoroutine(SharedInstance.LoadLevelAsyncEX(path, isAdditive, didEnd));
	}
	private IEnumerator LoadLevelAsyncEX(string path, bool isAdditive = true, System.Action<bool> didEnd = null)
	{
		string sceneName = string.Empty + path;
		AssetBundle sceneBundle = null;
		{//ファイル取得
			string scenePath = string.Format("{0}.unity", path);
			LoadData data = m_loadList.Find(i => i.Path == scenePath);
			if (data == null) {
				if (didEnd != null) {
					didEnd(true);
				}
				yield break;
			}

			//未ロードならば追加でロード
			if ( data.IsNone ) {
				LoadRequest(path);
			}
			//ロードが終了するまで待機
			while ( data.IsLock || !data.IsComplete ) {
				yield return null;
			}
			//依存関係のあるファイルを先にロードする
			yield return StartCoroutine(LoadAsyncDependencies(data.FileName));

			sceneBundle = GetLoadAssetBundle(data.FileName);
			if (sceneBundle == null) {
				AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(ClientDefine.AssetBundleDirectory + data.FileName);
#if UNITY_EDITOR
				if (bundleLoadRequest == null) {
					Debug.LogError(string.Format("[AssetNotFound] {0}", path));
				}
#endif
				yield return bundleLoadRequest;
				sceneBundle = bundleLoadRequest.assetBundle;
			}
		}
		//シーン名を取得
		if (sceneBundle != null) {
			sceneName = System.IO.Path.GetFileNameWithoutExtension(sceneBundle.GetAllScenePaths()[0]);
		}

		//シーンをロード

		if (sceneBundle == null) {
			if (didEnd != null) {
				didEnd(true);
			}
			yield break;
		}

		if (isAdditive) {
			AsyncOperation m_Operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			yield return m_Operation;
		} else {
			AsyncOperation m_Operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
			yield return m_Operation;
		}
		
		if (sceneBundle != null) {
			sceneBundle.Unload(false);
		}
		if (didEnd != null) {
			didEnd(false);
		}
	}

	//アプリのデータ情報によるダウンロード予定データを調べる
	public static int GetDownloadSizeForecast()
	{
		return SharedInstance.GetDownloadSizeForecastEX();
	}
	public int GetDownloadSizeForecastEX()
	{
		if (m_fileList == null) {
			return 0;
		}
		return m_fileList.GetDownloadSize();
	}

	//指定ファイルのダウンロード予定データを調べる
	public static int GetDownloadSizeForecast(string[] list)
	{
		return SharedInstance.GetDownloadSizeForecastEX(list);
	}
	public int GetDownloadSizeForecastEX(string[] list)
	{
		int sum = 0;

		foreach (LoadData data in m_loadList) {
			if (data.IsComplete) {
				continue;
			}
			
			//指定ファイルによる絞込み
			bool match = false;
			foreach ( string keyword in list) {
				if (data.Path.IndexOf(keyword) != 0) {
					continue;
				}
				match = true;
				break;
			}
			if ( !match ) {
				continue;
			}
			sum += data.FileSize;
		}
		return sum;
	}

	//全ファイルのダウンロード残りデータを調べる
	public static int GetDownloadSize()
	{
		return SharedInstance.GetDownloadSizeEX();
	}
	public int GetDownloadSizeEX()
	{
		float size = 0;
		foreach (LoadData data in m_loadList) {
			if (data.IsLoading) {
				size += ( data.FileSize - ( data.FileSize * data.Progress ));
			} else if (data.IsWaiting) {
				size += data.FileSize;
			}
		}
		return (int)size;
	}

	//ハッシュリストのセーブ
	private void UpdateHashList()
	{
		if ( !m_bHashList ) {
			return;
		}
		if ( m_delayHashList > 0 ) {
			m_delayHashList -= Time.deltaTime;
			return;
		}
		try {
			LocalSaveDataManager.AssetFileListData.Save();
		} catch ( System.Exception ) {
			PopupManager.Create<PopupOK>("PopupSystemErrorOK").Init(Localization.Get("AppError_LackOfLocalStorage"), delegate() {
				//initialLoadに戻す
				SceneLoader_Reboot.Load();
			});
		}
		m_bHashList = false;
		m_delayHashList = 15.0f;
	}

	//データロード
	private IEnumerator LoadExec( LoadData data )
	{
		bool bLoading = true;
		StartCoroutine(DownloadFile(AssetBundleURL + data.FileName, (www) => {
			bLoading = false;
			if (www == null) {
				m_bDownloadError = true;
				m_errorCode = ErrorCode.DownloadFile;
				data.State = LoadState.Waiting;
			} else if (www.error != null) {
				m_bDownloadError = true;
				m_errorCode = ErrorCode.DownloadFile;
				data.State = LoadState.Waiting;
			} else {
				//空データを取ってくる可能性あり
				if ( www.downloadHandler.data == null || www.downloadHandler.data.Length <= 0 ) {
					m_bDownloadError = true;
					m_errorCode = ErrorCode.DownloadFile;
					data.State = LoadState.Waiting;
				} else if ( !IsInsideAssetBundleDirectory(data.FileName) || MD5.ComputeHash(www.downloadHandler.data) != data.Hash ) {
					//ファイル名またはハッシュが不正
					m_bDownloadError = true;
					m_errorCode = ErrorCode.DownloadFile;
					data.State = LoadState.Waiting;
				} else {
					data.State = LoadState.Complete;

					//アセットバンドルキャッシュ
					try {
						System.IO.File.WriteAllBytes(ClientDefine.AssetBundleDirectory + data.FileName, www.downloadHandler.data);
					} catch ( System.Exception ) {
						m_bDownloadError = true;
						m_errorCode      = ErrorCode.CacheFile;

						//iOS -> Disk Full エラーが発生した場合 
						//System.IO.IOException: 容量が足りません。
						m_bDiskFullError = true;

						return;
					}
					//アセットチェック用ハッシュ
					LocalSaveDataManager.AssetFileListData.Set(data.FileName, MD5.ComputeHash(www.downloadHandler.data));
					m_bHashList = true;
				}
			}
		}, (progress) => {
			data.Progress = progress;
		} ));

		while ( bLoading ) {
			yield return null;
		}
		yield break;
	}

	//保存先がアセットバンドルディレクトリ内に収まるか調べる
	private static bool IsInsideAssetBundleDirectory(string fileName)
	{
		if (string.IsNullOrEmpty(fileName)) {
			return false;
		}
		try {
			string dir = ClientDefine.AssetBundleDirectory;
			string baseDir = System.IO.Path.GetFullPath(string.IsNullOrEmpty(dir) ? "." : dir)
				.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			string fullPath = System.IO.Path.GetFullPath(dir + fileName);
			return fullPath.StartsWith(baseDir, System.StringComparison.Ordinal);
		} catch (System.Exception) {
			return false;
		}
	}

	//アセットバンドルマネージャー初期化向けリスト転送指示
	public static void FileListDownload(System.Action<bool> didLoad)
	{
		SharedInstance.FileListDownloadEX(didLoad);
	}
	public void FileListDownloadEX(System.Action<bool> didLoad)
	{
		StartCoroutine(DownloadFile(AssetBundleURL + "filelist", (www) => {
			if (www == null) {
				didLoad(true);				
			} else if (!www.isDone) {
				didLoad(true);
			} else if (!string.IsNullOrEmpty(www.error)) {
				didLoad(true);
			} else if (www.downloadHandler.data == null || www.downloadHandler.data.Length <= 0) {
				didLoad(true);
			} else {
				m_fileList = new AssetFileList(www.downloadHandler.data);

				//ロードリスト再生成
				m_loadList = new List<LoadData>();
				foreach ( KeyValuePair<string, AssetFileData> pair in m_fileList.DataList) {
					//データ生成
					LoadData data = new LoadData(pair.Key, pair.Value);
					//リストに追加
					m_loadList.Add(data);
				}

				didLoad(false);
			}
		}));
	}

	//マニフェストファイルをダウンロード
	public static Coroutine ManifestDownload()
	{
		return SharedInstance.StartCoroutine("IEManifestDownload");
	}
	private IEnumerator IEManifestDownload()
	{
		string path = ClientDefine.PlatformDirectoryName;
		while (true) {
			bool bError = false;
			yield return StartCoroutine(DownloadFile(AssetBundleURL + path, (www) => {
				if (www == null) {
					bError = true;
				} else 	if (!www.isDone) {
					bError = true;
				} else if (!string.IsNullOrEmpty(www.error)) {
					bError = true;
				} else {
					//空データを取ってくる可能性あり
					if (www.downloadHandler.data == null || www.downloadHandler.data.Length <= 0) {
						bError = true;
					} else {
						try {
							System.IO.File.WriteAllBytes(ClientDefine.AssetBundleDirectory + path, www.downloadHandler.data);
						} catch (System.Exception) {
							bError = true;
						}
					}
				}
			}));
			if (!bError) {
				break;
			}
		}
		AssetBundle bundle = AssetBundle.LoadFromFile(ClientDefine.AssetBundleDirectory + path);
		m_manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

		bundle.Unload(false);
	}

	//依存関係のあるファイルをロードする
	private void LoadSyncDependencies(string path)
	{
		string[] list = m_manifest.GetAllDependencies(path);
		foreach (string name in list) {
			if (GetLoadAssetBundle(name) != null) {
				continue;
			}
			AssetBundle.LoadFromFile(ClientDefine.AssetBundleDirectory + name);
		}
	}
	private IEnumerator LoadAsyncDependencies(string path)
	{
		string[] list = m_manifest.GetAllDependencies(path);
		foreach (string name in list) {
			if (GetLoadAssetBundle(name) != null) {
				continue;
			}
			LoadData data = m_loadList.Find(i => i.FileName == name);
			if (data == null) {
				continue;
			}
			if (data.IsNone) {
				LoadRequest(data.Path);
			}
			while (!data.IsComplete) {
				yield return null;
			}
			AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(ClientDefine.AssetBundleDirectory + data.FileName);
			yield return bundleLoadRequest;
		}
	}

	//ロードされているアセットバンドルを探す
	private AssetBundle GetLoadAssetBundle(string path)
	{
		string check = string.Format("*** GetLoadAssetBundle path:{0} ***************************\n", path);
		foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles()) {
			check += bundle.name + "\n";
			if (bundle.name != path) {
				continue;
			}
			check += "Found.\n";
			Debug.Log( check );
			return bundle;
		}
		check += "Not Found.\n";
		Debug.Log(check);
		return null;
	}

	//ファイルダウンロード
	private IEnumerator DownloadFile(string url, System.Action<UnityWebRequest> didLoad, System.Action<float> didProgress = null)
	{
		//ダウンロードキャッシュを防ぐためのタイムスタンプを付加
		UnityWebRequest www = UnityWebRequest.Get(url + "?a=" + BradeRel.Unity.CSSystem.GetUnixTimeNow().ToString());
		www.Send();
 		float end_time = Time.realtimeSinceStartup + 30.0f;
 		while (!www.isDone) {
 			//進捗展開
 			if (didProgress != null) {
 				didProgress(Mathf.Clamp(www.downloadProgress, 0.0f, 1.0f));
 			}
 			//タイムアウト
 			if ( Time.realtimeSinceStartup > end_time ) {
 				break;
 			}
 			//待機
 			yield return null;
 		}
 
 		//ダウンロードエラー
 		if (www == null) {
			m_bDownloadError = true;
		} else if (!www.isDone) {
			m_bDownloadError = true;
		} else if (!string.IsNullOrEmpty(www.error)) {
			m_bDownloadError = true;
		}
 
 		//コールバック
 		if (didLoad != null) {
 			didLoad(www);
 		}
 		www?.Dispose();
 		www = null;
 	}

	//円形保持
	private sealed class AssetBundleLRUCache : BradeRel.Unity.CSLRUCache<string, Object>
	{
		public AssetBundleLRUCache(uint capacity)
			: base(capacity)
		{
		}
		private AssetBundleLRUCache()
		{
		}
	}

	//リクエストデータ
	private class LoadData
	{
		//ファイルパス・リクエストパス
		private string m_path;

		//ファイルリストデータ
		private AssetFileData m_data;

		//ステート
		private LoadState m_state;
		private Priority m_priority;

		//アセットバンドル進捗度
		private float m_progress;

		//ロック
		private int m_lockCount;

		//ファイルパス・リクエストパス
		public LoadData(string path, AssetFileData data)
		{
			m_path = path;
			m_data = data;
		}

		//ステート
		public LoadState State {
			get { return m_state; }
			set { m_state = value; }
		}
		public bool IsNone {
			get { return (m_state == LoadState.None); }
		}
		public bool IsWaiting {
			get {
				return m_state == LoadState.Waiting;
			}
		}
		public bool IsLoading {
			get {
				return m_state == LoadState.Loading;
			}
		}
		public bool IsComplete {
			get {

				return m_state == LoadState.Complete;
			}
		}

		//ローカルファイルの存在を確認する
		public bool IsLocalFile {
			get {
				//ローカルファイルが存在しなかったら
				if (System.IO.File.Exists(ClientDefine.AssetBundleDirectory + FileName) == false) {
					return false;
				}
				//ハッシュが一致しなかったらダメ
				if (LocalSaveDataManager.AssetFileListData.GetString(FileName) != Hash) {
					return false;
				}
				return true;
			}
		}
		//排他処理
		public bool IsLock {
			get { return (m_lockCount > 0); }
			set {
				if ( value ) {
					m_lockCount++;
				} else {
					m_lockCount--;
				}
			}
		}

		//プロパティ
		public string Path {
			get { return m_path; }
		}
		public Priority Priority {
			get { return m_priority; }
		}
		public float Progress {
			get { 
				if ( IsLoading ) {
					return m_progress;
				}
				if ( IsComplete ) {
					return 1.0f;
				}
				return 0.0f;
			}
			set { m_progress = value; }
		}

		//プロパティ
		public string FileName {
			get { return m_data.FileName; }
		}
		public int FileSize {
			get { return m_data.FileSize; }
		}
		public string Hash {
			get { return m_data.Hash; }
		}

		//リクエスト指示
		public void LoadRequest(Priority priority = Priority.Low)
		{
			m_priority = priority;
			if ( !IsNone ) {
				return;
			}
			if ( IsLocalFile ) {
				m_state = LoadState.Complete;
			} else {
				m_state = LoadState.Waiting;
			}
		}

		//ロード開始
		public void LoadStart()
		{
			if ( !IsWaiting ) {
				return;
			}
			m_state = LoadState.Loading;
			m_progress = 0.0f;
		}
	}

	//エラーコード
	public enum ErrorCode
	{
		None,			 //正常
		DownloadFile,	 //転送失敗
		CacheFile,		 //書き込み失敗
	}

	//ステート
	public enum LoadState
	{
		None,
		Waiting,
		Loading,
		Complete,
		DownloadError,	//リトライ可能
	}

	//プライオリティ
	public enum Priority
	{
		Low,
		High,
	}



	public static void ShowToastMessage(string message)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
		var toastClass = new AndroidJavaClass("android.widget.Toast");
		currentActivity.Call("runOnUiThread",
			new AndroidJavaRunnable(() => toastClass.CallStatic<AndroidJavaObject>("makeText", context, message,
				toastClass.GetStatic<int>("LENGTH_LONG")).Call("show")));
	}

	public static string Base64Decode(string base64EncodedData)
	{
		var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
		return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
	}

	public static string Base64Encode(string plainText)
	{
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
		return System.Convert.ToBase64String(plainTextBytes);
	}
}
