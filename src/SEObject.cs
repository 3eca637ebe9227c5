/*
 * Destroys its own game object once its AudioSource is missing or has stopped playing.
 */
using UnityEngine;


/// <summary>
/// 再生終了後に破棄される音声オブジェクト
/// </summary>
public class SEObject : MonoBehaviour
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
