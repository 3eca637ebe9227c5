/*
 * Plays voice clips as child objects of the manager, each with its own AudioSource routed to the
 * mixer's VO group. Names become asset paths Sound/VO/<name>.wav, and loaded clips are cached in a
 * dictionary keyed by that path. Because every voice object is a child, StopAll can end them all
 * by destroying the children. Otherwise SEObject or AudioObject destroys each one once playback
 * ends.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// VOを管理するクラス
/// </summary>
public class VOManager : MonoBehaviour
{
	public static VOManager SharedInstance;
    public AudioClip[] PresetList;

    Dictionary<string, AudioClip> m_voList;
	AudioSource m_audioSource;


    /// <summary>
    /// 再生
    /// </summary>
    public static AudioSource Play(string name)
	{
		// Null and "0" both mean no voice and return null without creating an object.
		if(name == null){
			return null;
		}
		if(name == "0"){
			return null;
		}
		if (SharedInstance == null)
		{
			return null;
		}
		string path = string.Format("Sound/VO/{0}.wav", name);
		return SharedInstance._Play(path);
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
		string path = string.Format("Sound/VO/{0}.wav", name);
		return SharedInstance._Play(path, pos, minDistance, maxDistace);
	}

    /// <summary>
    /// 全ての再生を止める
    /// </summary>
    public static void StopAll()
    {
        if (SharedInstance == null)
        {
            return;
        }
        foreach (Transform item in SharedInstance.transform)
        {
            // Destroying a child also ends its playback.
            Destroy(item.gameObject);
        }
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
		// Parenting under the manager lets StopAll find the object; worldPositionStays false keeps
		// the default local placement.
		obj.transform.SetParent(transform, false);

        //!フィールドで請
        AudioSource source = obj.AddComponent<AudioSource>();
		source.spatialBlend = 0.0f;
		source.clip = clip;
		source.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup(AudioMixerManager.Group.VO);
		source.Play();

		//!コンポーネントの追加
		obj.AddComponent<SEObject>();

		return source;
	}

	/// <summary>
	/// 再生
	/// </summary>
	private AudioSource _Play(string path, Vector3 pos, float minDistance = 10.0f, float maxDistace = 20.0f)
	{
		//!ゲームオブジェクトの生成
		GameObject obj = new GameObject("One shot audio");
		obj.transform.SetParent(transform, false);
		// Position is set after parenting, so it is a world position whatever the manager's
		// transform is.
		obj.transform.position = pos;

		//!フィールドで請
		AudioSource source = obj.AddComponent<AudioSource>();
		source.spatialBlend = 1.0f;
		source.minDistance = minDistance;
		source.maxDistance = maxDistace;
		source.clip = GetAudioClip(path);
		source.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup(AudioMixerManager.Group.VO);
		source.Play();

		//!コンポーネントの追加
		obj.AddComponent<AudioObject>();

		return source;
	}

	void Awake()
	{
		SharedInstance = this;

		//!登録 (in Awake, so that a voice played from another object's Start finds the list)
		m_voList = new Dictionary<string, AudioClip>();

        foreach(var a in this.PresetList)
        {
            m_voList[a.name] = a;
        }
    }

    /// <summary>
    /// 取得
    /// </summary>
    AudioClip GetAudioClip(string path)
	{
		if(m_voList.ContainsKey(path)){
			return m_voList[path];
		}

        // The result comes through a callback; the check below returns null unless the callback
        // has already stored the clip by then, and a failed load logs an error and caches nothing.
        AssetBundleManager.GetAssetSync(path, (asset, error) => {
            if (error == true)
            {
                Debug.LogError("[VOManager] Sound Asset Not Found Error:"+path);
                return;
            }
            m_voList[path] = asset as AudioClip;
        });

		if(!m_voList.ContainsKey(path)){
			return null;
		}

		return m_voList[path];
	}
}
