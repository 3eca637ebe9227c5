/*
 * Fills named RawImage and Text children of a cinema window, either directly from arguments or
 * from textures loaded through AssetBundleManager, and starts named states on its Animator. One
 * Init overload loads a film still. The other sets the talk text, starts the character load and
 * plays WindowIn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

	public class CinemaWindow : UIBase {

		public Texture Image01 {
			set{
				var RawImage = this.GetComponentFromName<RawImage>("@FilmImage");
				RawImage.texture = value;
			}
		}

		public void UpdateImage(int id , Texture texture){
			// "d2" pads the number to two digits, so id 3 targets the child named @Image03.
			string s_id = id.ToString("d2");
			var RawImage = this.GetComponentFromName<RawImage>("@Image" + s_id);
			RawImage.texture = texture;
		}

		public void AnimePlay(string animeName){
			var m_animator = this.GetComponent<Animator>();
			m_animator.Play(animeName, 0, 0f);
		}

		public void Init(string filmPath){
			AssetBundleManager.GetAssetAsync(string.Format("Cinema/SS/{0}.jpg",filmPath), (asset,error)=>{
				// The callback can arrive after this object is destroyed; Unity's overloaded null
				// check catches that before any child is touched.
				if (this == null){
					return;
				}
				if (error){
					return;
				}
				GetComponentFromName<RawImage>("@FilmImage").texture = asset as Texture;
			});			
		}
		public void Init(string talkText ,string characterPath , string BgPath){
			StartCoroutine(Play(talkText,characterPath,BgPath));
		}

		IEnumerator Play(string talkText , string characterPath , string BgPath){
			GetComponentFromName<Text>("@TalkText").text = talkText;
			
			StartCoroutine(UpdateCharacter(characterPath));
			var m_animator = this.GetComponent<Animator>();
			m_animator.Play("WindowIn");
			yield return null;
		}
		/// <summary>
		/// キャラクター画像を更新するコルーチン.
		/// </summary>
		IEnumerator UpdateCharacter(string path){
			yield return AssetBundleManager.GetAssetAsync(string.Format("Cinema/Character/{0}.png",path), (asset,error)=>{
				if (this == null){
					return;
				}
				if (error){
					return;
				}
				GetComponentFromName<RawImage>("@Character").texture = asset as Texture;
			});
		}
		
	}
