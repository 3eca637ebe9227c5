/*
 * Plays sound effects as short-lived objects, each with its own AudioSource routed to the mixer's
 * SE group. Clips come from a name-keyed cache, filled in Awake from PresetList and extended on
 * demand from the asset bundle path Sound/SE/<name>.wav. Plain plays are non-spatial and are
 * cleaned up by SEObject; positioned plays are fully 3D and are cleaned up by AudioObject. Either
 * way the object is destroyed once playback stops.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


/// <summary>
/// SEを管理するクラス
/// </summary>
public class SEManager : MonoBehaviour
{
	public static SEManager SharedInstance;
    public AudioClip[] PresetList;

	/// <summary>
	/// 操作音の名前
	/// </summary>
	public static class Type
	{
		/// <summary>
		/// Tap and TapOK share the same clip name, so both play one sound.
		/// </summary>
		public const string Tap = "se101";		// タップ
		public const string TapOK = "se101";	// 決定
		public const string TapBack = "se102";	// キャンセル・戻る
	}

    Dictionary<string, AudioClip> m_seList;
	AudioSource m_audioSource;

    void Awake()
	{
		SharedInstance = this;

		//!登録 (in Awake, so that a sound played from another object's Start finds the list)
		m_seList = new Dictionary<string, AudioClip>();

        foreach(var a in this.PresetList)
        {
            // Indexer assignment lets a later preset with the same name replace an earlier one
            // instead of throwing.
            m_seList[a.name] = a;
        }
	}

	/// <summary>
	/// 再生
	/// </summary>
	public static AudioSource Play(string name)
	{
		if (SharedInstance == null)
		{
			return null;
		}
		return SharedInstance._Play(name);
	}

	/// <summary>
	/// 再生
	/// </summary>
	public static AudioSource Play(AudioClip clip)
	{
		if (SharedInstance == null)
		{
			return null;
		}
		return SharedInstance._Play(clip);
	}

	/// <summary>
	/// 再生
	/// </summary>
	private AudioSource _Play(string name)
	{
		return _Play( GetAudioClip(name) );
	}

	/// <summary>
	/// 再生
	/// </summary>
	public AudioSource _Play(AudioClip clip)
	{
		//!ゲームオブジェクトの生成
		GameObject obj = new GameObject("One shot audio");

		//!フィールドで請
		AudioSource source = obj.AddComponent<AudioSource>();
		// Zero spatial blend makes the sound 2D, so the listener's position doesn't affect it.
		source.spatialBlend = 0.0f;
		source.clip = clip;
		source.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup(AudioMixerManager.Group.SE);
		source.Play();

		//!コンポーネントの追加
		obj.AddComponent<SEObject>();

		return source;
	}

	/// <summary>
	/// 再生
	/// </summary>
	public static AudioSource Play(string name, Vector3 pos, float minDistance = 10.0f, float maxDistace = 20.0f)
	{
		if (SharedInstance == null)
		{
			return null;
		}
		return SharedInstance._Play(name, pos, minDistance, maxDistace);
	}

	/// <summary>
	/// 再生
	/// </summary>
	private AudioSource _Play(string name, Vector3 pos, float minDistance = 10.0f, float maxDistace = 20.0f)
	{
		//!ゲームオブジェクトの生成
		GameObject obj = new GameObject("One shot audio");
		obj.transform.position = pos;

		//!フィールドで請
		AudioSource source = obj.AddComponent<AudioSource>();
		// Full 3D: loudness falls off between minDistance and maxDistace from pos, relative to the
		// listener that AudioListenerManager moves with the camera.
		source.spatialBlend = 1.0f;
		source.minDistance = minDistance;
		source.maxDistance = maxDistace;
		source.clip = GetAudioClip(name);
		source.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup(AudioMixerManager.Group.SE);
		source.Play();

		//!コンポーネントの追加
		obj.AddComponent<AudioObject>();

		return source;
	}

	/// <summary>
	/// 取得
	/// </summary>
	AudioClip GetAudioClip(string name)
	{
		if(m_seList.ContainsKey(name)){
			return m_seList[name];
		}
		
		Object obj = AssetBundleManager.GetAssetSync( string.Format("Sound/SE/{0}.wav", name) );
		if (obj == null)
		{
			return null;
		}

		// The loaded clip is cached under the bare name, so later plays skip the bundle lookup.
		m_seList[name] = obj as AudioClip;

		return m_seList[name];
	}
}
