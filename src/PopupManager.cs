using System.Collections.Generic;
using System;

using HERO;
using Ionic.Zlib;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

using HERO.Net.Master;
using HERO.Net;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// ポップアップマネージャー
/// </summary>
public class PopupManager : UIBase
{
	/// <summary>
	/// ポップアップマネージャーのインスタンス
	/// </summary>
	private static PopupManager instance;

	/// <summary>
	/// プリセットリスト
	/// </summary>
	public GameObject[] PresetList;

	/// <summary>
	/// UIルート
	/// </summary>
	public Transform canvasRoot;

	/// <summary>
	/// UIルートキャッシュ
	/// </summary>
	private Transform m_canvasRoot;

	/// <summary>
	/// キャッシュリスト
	/// </summary>
	private Dictionary<string, GameObject> m_cacheList;

	//＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝

	/// <summary>
	/// 作成.
	/// </summary>
	public static T Create<T>(UnityEngine.Object asset, GameObject parent = null) where T : Component
	{
		// Every Create unloads unused assets and runs a full garbage collection before doing
		// anything, which costs time on each popup.
		Resources.UnloadUnusedAssets();
		GC.Collect();

		// ポップアップマネージャーが無い時は処理しない
		if (instance == null) return null;

		// アセットが無い時は処理しない
		if(asset == null) return null;
		
		// アセットからインスタンスを生成する
		GameObject obj = Instantiate(asset) as GameObject;
		
		// 親が指定されていたのなら、その親の子にしておく
		if (parent != null) {
			obj.transform.SetParent(parent.transform, false);
		}
		// 無ければ、このUIの下に
		else {
			obj.transform.SetParent(instance.transform, false);
		}
		
		// コンポーネントなければ作る
		return (obj.GetComponent<T>() == null)? obj.AddComponent<T>() : obj.GetComponent<T>();
	}

	public static T Create<T>(string path, GameObject parent = null) where T : Component
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();

		// ポップアップマネージャーが無い時は処理しない
		if (instance == null) return null;
	
		// アセットが無い時は処理しない
		GameObject asset = instance.GetAsset(path);
		if(asset == null) return null;
		
		// 親が指定されていたのなら、その親の子にしておく
		if (parent != null) {
			// The object from GetAsset is a new instance, never the cached prefab, so giving it a
			// parent is fine.
			asset.transform.SetParent(parent.transform, false);
		}
		// 無ければ、このUIの下に
		else {
			asset.transform.SetParent(instance.transform, false);
		}

		//コンポーネントの問い合わせリストの取得タイミングを操作している。
		asset.SetActive( false );
		// Turning it off and on makes OnDisable and OnEnable run after it has its parent.
		asset.SetActive( true );
		
		// コンポーネントなければ作る
		return (asset.GetComponent<T>() == null)? asset.AddComponent<T>() : asset.GetComponent<T>();
	}

	/// <summary>
	/// 作成(クラス名のポップアップ).
	/// </summary>
	public static T Create<T>() where T : Component
	{
		return Create<T>(typeof(T).Name);
	}

	/// <summary>
	/// ポップアップ名.
	/// </summary>
	public static class PopupType
	{
		public const string PopupOK = "PopupOK";
	}

	//＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝

	/// <summary>
	/// アセットからインスタンスを生成する
	/// </summary>
	private GameObject GetAsset(string name)
	{
		if (m_cacheList.ContainsKey(name)) {
			// Presets from PresetList win over Resources, looked up by prefab name.
			return Instantiate(m_cacheList[name]);
		}

		GameObject asset = null;

		// Popups that are not presets are loaded from Resources/Popup/<name>; a missing asset
		// gives null.
		GameObject prefab = Resources.Load(string.Format("Popup/{0}", name)) as GameObject;
		if (prefab != null) asset = Instantiate(prefab);

		return asset;
	}

	//＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝

	/// <summary>
	/// プリセット初期化.
	/// </summary>
	private void InitPreset()
	{
		m_cacheList = new Dictionary<string, GameObject>();

		foreach (GameObject prefab in PresetList) {
			if (prefab == null) continue;
		
			// If two presets share a name, the later one in the list wins.
			m_cacheList[prefab.name] = prefab;
		}
	}

	/// <summary>
	/// 生成時.
	/// </summary>
	private void Awake()
	{
		// A second manager destroys itself; the first stays as instance.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		// The cache is ready in Awake, so a Create by path from another object's Start finds it.
		InitPreset();
	}
}
