using UnityEngine;
using UnityEngine.UI;

public class CinemaScreen : UIBase
{
	Animator m_animator;

	public Animator Animator {
		get { 
			if(this.m_animator == null){
				this.m_animator = this.GetComponent<Animator>();
			}
			return this.m_animator;
		}
	}
	/// <summary>
	/// アニメーションしているかどうかを取得します.
	/// </summary>
	/// <returns><c>true</c>, if anime play was ised, <c>false</c> otherwise.</returns>
	/// <param name="animeName">Anime name.</param>
	public bool IsAnimePlay(string animeName = null){
		if(this.Animator == null){
			return false;
		}
		var stateInfo = this.Animator.GetCurrentAnimatorStateInfo(0);
		
		if(string.IsNullOrEmpty(animeName)){
			// With no state name, playback counts as running until the first loop of layer 0
			// finishes; a looping state eventually reports false.
			return stateInfo.normalizedTime < 1;
		}else{
			// With a name, this only tells whether layer 0 is in that state, not whether it has
			// finished.
			return  stateInfo.IsName( animeName );
		}
	}
	/// <summary>
	/// スクリーン画像を指定する.
	/// </summary>
	public Texture ScreenImage {
		set { 
			var screenImage = this.GetComponentFromName<RawImage>("@ScreenImage");
			screenImage.texture = value;
		}
	}
	/// <summary>
	/// アニメーションを再生する名前を指定する.
	/// アニメーターのステートを指定.
	/// </summary>
	/// <param name="animename">Animename.</param>
	public void AnimePlay(string animeName){
		// Uses the field directly, so a missing Animator throws here, unlike IsAnimePlay, which
		// returns false.
		if(this.m_animator == null){
			this.m_animator = this.GetComponent<Animator>();
		}
		// Restarts the state from its start on layer 0 even if it is already playing.
		this.m_animator.Play(animeName, 0, 0f);
	}
}
