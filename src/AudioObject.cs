/*
 * Destroys its own game object on the first frame its AudioSource is missing or no longer playing.
 */
using UnityEngine;


/// <summary>
/// 再生終了後に破棄される音声オブジェクト
/// </summary>
public class AudioObject : MonoBehaviour
{
	AudioSource m_audioSource;


	void Awake()
	{
		m_audioSource = GetComponent<AudioSource>();
	}
	
	void Update()
	{
		if( (m_audioSource != null) && (m_audioSource.isPlaying) ){
			return;
		}

		Destroy(gameObject);
	}
}
