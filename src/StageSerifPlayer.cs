/*
 * Builds and plays one talk popup: a left panel (L_in) for the caller and a right panel (R_in) for
 * the responder, each with a text and an icon. At the end it animates both panels out and destroys
 * its own game object. The owner calls one Init overload right after adding the component, and
 * each overload starts a coroutine; the owner detects completion when the component becomes null.
 * The line-data overloads fill text from master line records, fetch icons asynchronously and wait
 * for each voice to finish before moving on. The character overload picks from fixed text, icon
 * and voice choices and times the exchange with fixed waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using HERO;
using HERO.Net.Master;

public class StageSerifPlayer : UIBase
{
	void Awake()
	{
		// Both panels start hidden, so nothing shows before a coroutine decides which sides to
		// display.
		GetComponentFromName<Animation> ("L_in",true).gameObject.SetActive (false);
		GetComponentFromName<Animation> ("R_in",true).gameObject.SetActive (false);
	}
	public void Init(StageCharacter callCharacter, HERO.Net.Master.MstLine.Data callData, StageCharacter resCharacter, HERO.Net.Master.MstLine.Data resData)
	{
		StartCoroutine (IEPlay (callCharacter, callData, resCharacter, resData));
	}
	public void Init(HERO.Net.Master.MstLine.Data lineData)
	{
		StartCoroutine (IEPlay (lineData));
	}
	IEnumerator IEPlay(StageCharacter callCharacter, HERO.Net.Master.MstLine.Data callData, StageCharacter resCharacter, HERO.Net.Master.MstLine.Data resData)
	{
		//--------------------------------------------------------

		GetComponentFromName<Animation> ("L_in",true).gameObject.SetActive (false);
		GetComponentFromName<Animation> ("R_in",true).gameObject.SetActive (false);

		// Adding a UIBase to each panel lets its children be looked up by name within that panel.
		// This matters because both panels use the same child names, such as @Talktext and
		// @CharaIcon.
		UIBase ui_l = GetComponentFromName<Animation> ("L_in", true).gameObject.AddComponent<UIBase> ();
		UIBase ui_r = GetComponentFromName<Animation> ("R_in", true).gameObject.AddComponent<UIBase> ();

        if (callData != null)
        {
            ui_l.GetComponentFromName<Text>("@Talktext",true).text = callData.line_text;
            AssetBundleManager.GetAssetAsync(callCharacter.CharacterSync.IconAssetPath, (asset, error) => {
                // The icon arrives later. The callback returns if this component was destroyed
                // meanwhile (Unity's overloaded null check) or if loading failed, leaving the
                // prefab texture in place.
                if (this == null) {
                    return;
                }
                if (error == true) {
                    return;
                }

                ui_l.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
            }, false);
        }

        if (resData != null)
        {
            ui_r.GetComponentFromName<Text>("@Talktext",true).text = resData.line_text;
		AssetBundleManager.GetAssetAsync(resCharacter.CharacterSync.IconAssetPath, (asset, error) => {
		if (this == null) {
			return;
		}
		if (error == true) {
			return;
		}

		ui_r.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
		}, false);
        }

        //--------------------------------------------------------
        if (callData != null)
        {
            // In this overload the left panel appears only for a scene 2000 caller line. Other
            // caller lines get their text set but play only the voice, with the panel still
            // hidden.
            if (callData.scene == 2000)
            {
                GetComponentFromName<Animation>("L_in",true).gameObject.SetActive(true);
                GetComponentFromName<Animation>("L_in",true).Play("StageTalk_L_in");
            }

            AudioSource voice = VOManager.Play(callData.VoicePath);
            // Waits until the AudioSource returned by VOManager is null or destroyed. If Play
            // returns null, there is no wait at all.
            while (voice != null)
            {
                yield return null;
            }
        }

        if (resData != null)
        {
            // Likewise, the right panel appears only for a scene 3000 response.
            if (resData.scene == 3000)
            {
                GetComponentFromName<Animation>("R_in",true).gameObject.SetActive(true);
                GetComponentFromName<Animation>("R_in",true).Play("StageTalk_R_in");
            }

            AudioSource voice = VOManager.Play(resData.VoicePath);
            while (voice != null)
            {
                yield return null;
            }
        }

		// The out animations are staggered by 0.2 seconds, so the object is destroyed about 0.4
		// seconds after the last voice ends. That destruction is what releases the manager's
		// waiting loop.
		GetComponentFromName<Animation> ("L_in", true).Play ("StageTalk_L_out");
		yield return new WaitForSeconds (0.2f);
		GetComponentFromName<Animation> ("R_in", true).Play ("StageTalk_R_out");
		yield return new WaitForSeconds (0.2f);
		Destroy (gameObject);
	}
	IEnumerator IEPlay(HERO.Net.Master.MstLine.Data lineData)
	{
        HERO.Net.Master.MstLine.Data callData = null;
        HERO.Net.Master.MstLine.Data resData = null;

        callData = lineData;
        // The response is looked up for the target character with the paired scene (4200 to 5200,
        // 2000 to 3000, 4100 to 5100, 4300 to 5300), passing the caller's char_cn and the same
        // rank. Any other scene leaves resData null, so only the caller side plays.
        if (lineData.scene == 4200)
        {
            resData = MasterDataManager.Master.m_line.GetDataFromCN(lineData.target_char_cn, 5200, lineData.char_cn, lineData.rank);
        }
        else if (lineData.scene == 2000)
        {
            resData = MasterDataManager.Master.m_line.GetDataFromCN(lineData.target_char_cn, 3000, lineData.char_cn, lineData.rank);
        }
        else if (lineData.scene == 4100)
        {
            resData = MasterDataManager.Master.m_line.GetDataFromCN(lineData.target_char_cn, 5100, lineData.char_cn, lineData.rank);
        }
        else if (lineData.scene == 4300)
        {
            resData = MasterDataManager.Master.m_line.GetDataFromCN(lineData.target_char_cn, 5300, lineData.char_cn, lineData.rank);
        }

        //--------------------------------------------------------

        gameObject.AddComponent<AnimationIgnoreTimeScale> ();

		GetComponentFromName<Animation> ("L_in",true).gameObject.SetActive (false);
		GetComponentFromName<Animation> ("R_in",true).gameObject.SetActive (false);

		UIBase ui_l = GetComponentFromName<Animation> ("L_in", true).gameObject.AddComponent<UIBase> ();
		UIBase ui_r = GetComponentFromName<Animation> ("R_in", true).gameObject.AddComponent<UIBase> ();

        if (callData != null)
        {
            ui_l.GetComponentFromName<Text>("@Talktext", true).text = callData.line_text;
            // The icon comes from the first model record for the caller's char_cn: the loop issues
            // one request and then breaks. An empty list leaves the icon unset.
            List<MstModel.Model> mstModelAry = MasterDataManager.Master.m_model.GetAllDataFromCharCN(callData.char_cn);
            foreach (MstModel.Model mstData in mstModelAry)
            {
                ModelData mdata = new ModelData(mstData.model_cn, 1);
                AssetBundleManager.GetAssetAsync(mdata.IconAssetPath, (asset, error) =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    if (error == true)
                    {
                        return;
                    }

                    ui_l.GetComponentFromName<RawImage>("@CharaIcon", true).texture = asset as Texture;
                }, false);
                break;
            }
        }

        if (resData != null)
        {
            ui_r.GetComponentFromName<Text>("@Talktext", true).text = resData.line_text;
            // Same first-record rule as the caller side, applied to the responder's char_cn.
            List<MstModel.Model> mstModelAry = MasterDataManager.Master.m_model.GetAllDataFromCharCN(resData.char_cn);
            foreach (MstModel.Model mstData in mstModelAry)
            {
                ModelData mdata = new ModelData(mstData.model_cn, 1);
                AssetBundleManager.GetAssetAsync(mdata.IconAssetPath, (asset, error) =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    if (error == true)
                    {
                        return;
                    }

                    ui_r.GetComponentFromName<RawImage>("@CharaIcon", true).texture = asset as Texture;
                }, false);
                break;
            }
        }

        //--------------------------------------------------------

        if (callData != null)
        {
            // Unlike the first overload, each present side is shown whatever its scene number.
            GetComponentFromName<Animation>("L_in", true).gameObject.SetActive(true);
            GetComponentFromName<Animation>("L_in", true).Play("StageTalk_L_in");

            AudioSource voice = VOManager.Play(callData.VoicePath);
            while (voice != null)
            {
                yield return null;
            }
        }

        if (resData != null)
        {
            GetComponentFromName<Animation>("R_in", true).gameObject.SetActive(true);
            GetComponentFromName<Animation>("R_in", true).Play("StageTalk_R_in");

            AudioSource voice = VOManager.Play(resData.VoicePath);
            while (voice != null)
            {
                yield return null;
            }
        }

		GetComponentFromName<Animation> ("L_in", true).Play ("StageTalk_L_out");
		yield return new WaitForSeconds (0.2f);
		GetComponentFromName<Animation> ("R_in", true).Play ("StageTalk_R_out");
		yield return new WaitForSeconds (0.2f);
		Destroy (gameObject);
	}

	/// <summary>
	/// Picks the left speaker from the trigger's CharacterCN, and only 1, 7 and 10 have choices.
	/// Any other value sets no text, icon or voice name, yet IEPlay still runs the full timed
	/// sequence.
	/// </summary>
	public void Init(StageCharacter characterData, int playScene = 1)
	{
		// Init 
		GetComponentFromName<Animation> ("L_in",true).gameObject.SetActive (false);
		GetComponentFromName<Animation> ("R_in",true).gameObject.SetActive (false);

		UIBase ui_l = GetComponentFromName<Animation> ("L_in", true).gameObject.AddComponent<UIBase> ();
		UIBase ui_r = GetComponentFromName<Animation> ("R_in", true).gameObject.AddComponent<UIBase> ();

		string vo_l = string.Empty;
		string vo_r = string.Empty;

		//--------------------------------------------------------

		if ((int)characterData.CharacterSync.CharacterCN == 1) {
			// Icons load asynchronously with the same destroyed-or-error guard, while the text and
			// voice name are set at once.
			AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0001_256"), (asset, error) => {
				if (this == null) {
					return;
				}
				if(error == true)
				{
					return;
				}
				ui_l.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
			}, false);
			if (playScene != 1) {
				ui_l.GetComponentFromName<Text> ("@Talktext",true).text = "よーし、もっともっと頑張るぞ！";
				vo_l = "0001/u_100110";
			} else {
				// Random.Range(0, 100) returns 0 to 99, so the test below holds for 50 of 100
				// values, an even split. A playScene other than 1 skips the draw and always takes
				// the second line.
				if (Random.Range (0, 100) < 50) {
					ui_l.GetComponentFromName<Text> ("@Talktext",true).text = "よし、行こう！";
					vo_l = "0001/u_100108";
				} else {
					ui_l.GetComponentFromName<Text> ("@Talktext",true).text = "よーし、もっともっと頑張るぞ！";
					vo_l = "0001/u_100110";
				}
			}

			// The responder is one of the other two characters, chosen with the same even split.
			// Its icon, text and voice name are set together.
			if (Random.Range (0, 100) < 50) {
				AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0007_256"), (asset, error) => {
					if (this == null) {
						return;
					}
					if(error == true)
					{
						return;
					}
					ui_r.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
				}, false);
				ui_r.GetComponentFromName<Text> ("@Talktext",true).text = "すごーい！";
				vo_r = "0007/b_100313";
			} else {
				AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0010_256"), (asset, error) => {
					if (this == null) {
						return;
					}
					if(error == true)
					{
						return;
					}
					ui_r.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
				}, false);
				ui_r.GetComponentFromName<Text> ("@Talktext",true).text = "やったなー！";
				vo_r = "0010/b_100713";
			}
		} else if ((int)characterData.CharacterSync.CharacterCN == 7) {
			AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0007_256"), (asset, error) => {
				if (this == null) {
					return;
				}
				if(error == true)
				{
					return;
				}
				ui_l.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
			}, false);
			// playScene has no effect for CharacterCN 7 or 10; both of their lines are drawn with
			// the even split.
			if (Random.Range (0, 100) < 50) {
				ui_l.GetComponentFromName<Text>("@Talktext",true).text = "よっし、頑張ろう！";
				vo_l = "0007/b_100301";
			} else {
				ui_l.GetComponentFromName<Text>("@Talktext",true).text = "任せてください！";
				vo_l = "0007/b_100307";
			}
			if (Random.Range (0, 100) < 50) {
				AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0001_256"), (asset, error) => {
					if (this == null) {
						return;
					}
					if(error == true)
					{
						return;
					}
					ui_r.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
				}, false);
				ui_r.GetComponentFromName<Text> ("@Talktext",true).text = "一緒に頑張ろう！";
				vo_r = "0001/u_100112";
			} else {
				AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0010_256"), (asset, error) => {
					if (this == null) {
						return;
					}
					if(error == true)
					{
						return;
					}
					ui_r.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
				}, false);
				ui_r.GetComponentFromName<Text> ("@Talktext",true).text = "やったなー！";
				vo_r = "0010/b_100713";
			}
		} else if ((int)characterData.CharacterSync.CharacterCN == 10) {
			AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0010_256"), (asset, error) => {
				if (this == null) {
					return;
				}
				if(error == true)
				{
					return;
				}
				ui_l.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
			}, false);
			if (Random.Range (0, 100) < 50) {
				ui_l.GetComponentFromName<Text>("@Talktext",true).text = "オイラの活躍見せてやるぜ";
				vo_l = "0010/u_100707";
			} else {
				ui_l.GetComponentFromName<Text>("@Talktext",true).text = "ひょおおおオイラすげええー！";
				vo_l = "0010/u_100710";
			}
			if (Random.Range (0, 100) < 50) {
				AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0001_256"), (asset, error) => {
					if (this == null) {
						return;
					}
					if(error == true)
					{
						return;
					}
					ui_r.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
				}, false);
				ui_r.GetComponentFromName<Text> ("@Talktext",true).text = "一緒に頑張ろう！";
				vo_r = "0001/u_100112";
			} else {
				AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}.png", "icon_0007_256"), (asset, error) => {
					if (this == null) {
						return;
					}
					if(error == true)
					{
						return;
					}
					ui_r.GetComponentFromName<RawImage>("@CharaIcon",true).texture = asset as Texture;
				}, false);
				ui_r.GetComponentFromName<Text> ("@Talktext",true).text = "すごーい！";
				vo_r = "0007/b_100313";
			}
		}

		//--------------------------------------------------------

		StartCoroutine (IEPlay (vo_l, vo_r));
	}
	/// <summary>
	/// Timing is fixed rather than tied to voice length. The right panel enters 1 second after the
	/// left, and the object is destroyed at about 2.4 seconds (1.0 + 1.0 + 0.2 + 0.2).
	/// </summary>
	IEnumerator IEPlay(string vo_l, string vo_r)
	{
		GetComponentFromName<Animation> ("L_in",true).gameObject.SetActive (true);
		GetComponentFromName<Animation> ("L_in",true).Play ("StageTalk_L_in");

		// Both panels are shown and both voice names are played even when the Init branch set
		// nothing.
		VOManager.Play (vo_l);

		yield return new WaitForSeconds (1.0f);

		GetComponentFromName<Animation> ("R_in",true).gameObject.SetActive (true);
		GetComponentFromName<Animation> ("R_in",true).Play ("StageTalk_R_in");

		VOManager.Play (vo_r);

		yield return new WaitForSeconds (1.0f);

		GetComponentFromName<Animation> ("L_in", true).Play ("StageTalk_L_out");
		yield return new WaitForSeconds (0.2f);
		GetComponentFromName<Animation> ("R_in", true).Play ("StageTalk_R_out");
		yield return new WaitForSeconds (0.2f);
		Destroy (gameObject);
	}
}
