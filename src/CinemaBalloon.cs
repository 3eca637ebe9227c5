/*
 * Drives a speech balloon in a cinema sequence: Init writes the speaker name and line, switches on
 * the balloon image named "@" plus the given kind, and picks the text colour. AnimePlay restarts
 * an Animator state, and BalloonImage sets the texture on a RawImage found by this object's own
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シネマバルーン
/// </summary>
public class CinemaBalloon : UIBase
{
	/// <summary>
	/// アニメーター
	/// </summary>
	private Animator m_animator;

	/// <summary>
	///バルーンイメージ(総当たり)
	/// </summary>
	public Texture BalloonImage
	{
		set
		{
			GetComponentFromName<RawImage>(this.name, true).texture = value;
		}
	}

	/// <summary>
	///アニメ再生(総当たり)
	/// </summary>
	/// <param name="animeName">アニメ名</param>
	public void AnimePlay(string animeName)
	{
		if (m_animator == null)
		{
			// The Animator is looked up on first use and cached.
			m_animator = GetComponent<Animator>();
		}
		// Layer 0 at normalized time 0, so playing the same state again restarts it from the
		// beginning.
		m_animator.Play(animeName, 0, 0.0f);
	}

	/// <summary>
	/// 初期化(総当たり)
	/// </summary>
	/// <param name="balloonName">バルーン種類</param>
	/// <param name="nameText">名前</param>
	/// <param name="talkText">セリフ</param>
	public void Init(string balloonName, string nameText, string talkText)
	{
		GetComponentFromName<Text>("@NameText", true).text = nameText;
		GetComponentFromName<Text>("@TalkText", true).text = talkText;
		// Only the named balloon image is switched on; none is switched off here.
		GetComponentFromName<Image>("@" + balloonName, true).gameObject.SetActive(true);

		Color col = Color.black;
		// "balloon04" and "balloon06" get white talk text; every other kind gets black.
		if (balloonName == "balloon04")
		{
			col = Color.white;
		}
		else if (balloonName == "balloon06")
		{
			col = Color.white;
		}
		GetComponentFromName<Text>("@TalkText", true).color = col;
	}
}
