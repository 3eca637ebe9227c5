using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シネマキャラクター(未)
/// </summary>
public class CinemaCharacter : UIBase
{
	/// <summary>
	/// アニメーター
	/// </summary>
	private Animator m_animator;

	/// <summary>
	///キャラクターイメージ(総当たり)
	/// </summary>
	public Texture CharacterImage
	{
		set
		{
			// The RawImage must have the same name as this object for the lookup to succeed.
			GetComponentFromName<RawImage>(this.name, true).texture = value;
		}
	}

	/// <summary>
	/// アニメ再生(総当たり)
	/// </summary>
	/// <param name="animeName">アニメ名</param>
	public void AnimePlay(string animeName)
	{
		if (m_animator == null)
		{
			// The Animator is cached on first play; later calls reuse it.
			m_animator = GetComponent<Animator>();
		}
		m_animator.Play(animeName, 0, 0.0f);
	}

	/// <summary>
	/// 初期化(未)
	/// </summary>
	/// <param name="imagePath">画像名</param>
	public void Init(string imagePath)
	{

	}
}
