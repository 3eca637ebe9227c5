/*
 * Plays one background track through a single AudioSource routed to the mixer's BGM group. Play
 * and Stop start coroutines that wait on the shared m_bFade flag, so each runs only after the
 * previous volume change ends. Named tracks load synchronously from Sound/BGM/<name>.wav, and
 * replaying the assigned name is ignored. Stopping fades to zero and clears the clip; the next
 * play restores full volume.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// BGMを管理するクラス
/// </summary>
public class BGMManager : MonoBehaviour
{
	public static BGMManager SharedInstance;
	public AudioClip[] AudioList;

	AudioSource m_audioSource;
	/// <summary>
	/// Set while a play or stop coroutine owns the source; any other such coroutine waits a frame
	/// at a time until it clears.
	/// </summary>
	bool m_bFade;

	/// <summary>BGMのAudioSource</summary>
	public static AudioSource AudioSource
	{
		get
		{
			if (SharedInstance == null)
			{
				return null;
			}

			return SharedInstance.m_audioSource;
		}
	}

	public static float Volume
	{
		get
		{
			if (SharedInstance == null)
			{
				// Defaults to 1 when there is no manager or no source.
				return 1.0f;
			}

			if (SharedInstance.m_audioSource == null)
			{
				return 1.0f;
			}

			return SharedInstance.m_audioSource.volume;
		}
		set
		{
			if (SharedInstance == null)
			{
				return;
			}

			if (SharedInstance.m_audioSource == null)
			{
				return;
			}

			SharedInstance.m_audioSource.volume = value;
		}
	}

	/// <summary>
	/// 再生
	/// </summary>
	public static void Play(string name, bool bLoop = true)
	{
		SharedInstance._Play(name, bLoop);
	}

	/// <summary>
	/// 再生
	/// </summary>
	public static void Play(AudioClip clip, bool bLoop = true)
	{
		SharedInstance._Play(clip, bLoop);
	}

	/// <summary>
	/// 再生
	/// </summary>
	void _Play(string name, bool bLoop = true)
	{
		// The check is against the assigned clip's name, so a stopped track (clip cleared) can
		// play again, while repeating the current name doesn't restart it.
		if( (m_audioSource.clip != null) && 
			(m_audioSource.clip.name == name) ){
			return;
		}

		Object obj = AssetBundleManager.GetAssetSync(string.Format("Sound/BGM/{0}.wav", name));
		if (obj == null)
		{
			return;
		}

		_Play(obj as AudioClip, bLoop);
	}

	/// <summary>
	/// 再生
	/// </summary>
	void _Play(AudioClip clip, bool bLoop = true)
	{
		StartCoroutine( BGMPlay(clip, bLoop) );
	}

	public static string GetBG()
	{
		return SharedInstance.GetPlayingBG();
	}

	// 現在流している音楽名を取得
	private string GetPlayingBG()
	{
		if (m_audioSource.clip != null)
		{
			return m_audioSource.clip.name;
		}
		return string.Empty;
	}

	/// <summary>
	/// 停止
	/// </summary>
	public static void Stop(float fadeTime = 0.0f)
	{
		SharedInstance._Stop(fadeTime);
	}

	/// <summary>
	/// 停止
	/// </summary>
	void _Stop(float fadeTime = 0.0f)
	{
		StartCoroutine( BGMStop(fadeTime) );
	}


	void Awake()
	{
		SharedInstance = this;

		m_audioSource = GetComponent<AudioSource>();
		m_audioSource.outputAudioMixerGroup = AudioMixerManager.GetAudioMixerGroup(AudioMixerManager.Group.BGM);
	}

	AudioClip GetAudioClip(string name)
	{
		//!検索
		foreach(AudioClip clip in AudioList){
			if(clip.name != name){
				continue;
			}
			return clip;
		}
		return null;
	}

	IEnumerator BGMPlay(AudioClip clip, bool bLoop, float fadeTime = 0.0f)
	{
		while (m_bFade)
		{
			yield return null;
		}

		m_bFade = true;
		m_audioSource.clip = clip;
		m_audioSource.loop = bLoop;
		m_audioSource.Play();

		// Ramps back to full volume after a Stop left it at zero; the fade time here is always
		// zero, so the ramp ends at the first frame with elapsed time.
		yield return StartCoroutine( ChangeVolume(1.0f, fadeTime) );

		m_bFade = false;
	}

	IEnumerator BGMStop(float fadeTime)
	{
		while( m_bFade ){
			yield return null;
		}

		m_bFade = true;

		yield return StartCoroutine( ChangeVolume(0.0f, fadeTime) );

		m_audioSource.clip = null;

		m_bFade = false;
	}

	IEnumerator ChangeVolume(float vol, float time)
	{
		float deltatime = 0.0f;
		float vol_start = m_audioSource.volume;
		float vol_end   = vol;

		for(;;){
			//!更新
			deltatime += Time.unscaledDeltaTime;

			//!正規化
			float t = deltatime / time;
			if (t > 1.0f)
			{
				break;
			}

			//!更新
			m_audioSource.volume = vol_start + (vol_end - vol_start) * t;

			yield return null;
		}

		// Snaps to the exact target, since the loop exits before writing any t above 1.
		m_audioSource.volume = vol_end;
	}

	/// <summary>
	/// BGMのAudioSourceを取得
	/// </summary>
	public AudioSource CurrentAudioSource
	{
		get
		{
			return m_audioSource;
		}
	}
}
