/*
 * Advances playing legacy Animation clips by real time while Time.timeScale is 0, so they keep
 * moving during a pause. AddComponentsInChildren attaches one of these components to every object
 * under a root that carries an Animation.
 */
using UnityEngine;

public class AnimationIgnoreTimeScale : MonoBehaviour {

	// Animationコンポーネント
	Animation m_animation;

	public static void AddComponentsInChildren(GameObject root)
	{
		// Passing true includes inactive children.
		foreach (Animation animation in root.GetComponentsInChildren<Animation>(true))
		{
			animation.gameObject.AddComponent<AnimationIgnoreTimeScale>();
		}
	}

	// 初期化
	void Awake () {

		// Animationコンポーネントを取得
		m_animation = gameObject.GetComponent<Animation>();
	}

	// フレーム毎の処理
	void Update () {

		if (m_animation == null)
		{
			return;
		}

		// TimeScale != 0の場合は処理を行わない
		if (Time.timeScale != 0.0)
		{
			return;
		}

		// AnimationClip毎に時間を進める
		foreach (AnimationState animationState in m_animation)
		{
			if (!m_animation.IsPlaying(animationState.clip.name))
			{
				continue;
			}

			// Advances the clip by unscaled time times speed. For example, a 0.016 s frame at
			// speed 2 moves the clip 0.032 s.
			m_animation[animationState.clip.name].time += Time.unscaledDeltaTime * m_animation[animationState.clip.name].speed;
		}
	}
}
