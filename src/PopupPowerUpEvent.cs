/*
 * Plays the sequence shown after an energy is powered up: the card animation, then the experience
 * gauge filling from the old value to the new one with stats updating at each level gained, then
 * the skill level change, and finally it shows the close button. Init stores the before-values and
 * starts IELevelUpPlay, which runs the steps in order and skips any step whose value did not rise.
 * Each step checks AppUtil.GetTouchInfo, and a finished touch jumps that step to its end. Closing
 * runs the caller's callback and destroys the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class PopupPowerUpEvent : UIBase {

	private HERO.EnergyData m_energyData;    // エナジーの情報
	/// <summary>
	/// These before-values are compared with m_energyData, which holds the values after the
	/// power-up, to decide which animation steps run.
	/// </summary>
	private int m_bfExp; 					 // 変動前のエナジーの経験値
	private int m_bfLevel; 					 // 変動前のレベル
	private int m_bfSkillLevel; 			 // 変動前のスキルのレベル
	/// <summary>
	/// DidTapOk invokes this just before the popup is destroyed. It may be null.
	/// </summary>
	private System.Action m_didTapAction;

	/// <summary>
	/// 初期化設定
	/// </summary>
	/// <param name="energyData">エナジーの情報</param>
	/// <param name="bfLevel">変動前のレベル</param>
	/// <param name="bfSkillLevel">変動前のスキルレベル</param>
	public void Init (HERO.EnergyData energyData, int bfExp, int bfLevel, int bfSkillLevel, Action didTapAction)
	{
		// Assigns the main camera as the canvas's render camera.
		this.GetComponent<Canvas>().worldCamera = Camera.main;
		m_didTapAction = didTapAction;
		this.GetComponentFromName <Button> ("@Close", true).onClick.AddListener(DidTapOk);
		// The Skip button only plays a sound. The actual skipping happens through the touch checks
		// inside the coroutines.
		this.GetComponentFromName <Button> ("Skip", true).onClick.AddListener(() => {
			SEManager.Play("se101");
		});

		m_energyData    = energyData;
		m_bfExp 		= bfExp;
		m_bfLevel       = bfLevel;
		m_bfSkillLevel  = bfSkillLevel;

		// The fields are set before the coroutine starts because its first frame already reads
		// m_energyData.
		StartCoroutine (IELevelUpPlay ());
	}


	private void DidTapOk(){
		SEManager.Play("se101");
		// The callback runs before Destroy, so the caller is notified before the popup is removed.
		if(m_didTapAction != null)
		{
			m_didTapAction();
		}
		Destroy (gameObject);
	}

	private IEnumerator IELevelUpPlay ()
	{
		// Close stays hidden until the whole sequence has finished, so the popup cannot be
		// dismissed mid-animation.
		this.GetComponentFromName<Button>("@Close", true).gameObject.SetActive(false);

		// エナジーの能力アニメーション
		yield return IECardAnimPlay (m_energyData);

		// エナジーの経験値推移アニメーション
		if (m_bfExp < m_energyData.Exp) {
			// IEExpPlay may end early on a tap. In both cases the next-level text it hid is shown
			// again, followed by a one-second pause before the skill step.
			yield return IEExpPlay (m_bfExp, m_energyData.Exp);
			this.GetComponentFromName<Text>("@NextLevelExp", true).gameObject.SetActive(true);
			yield return new WaitForSeconds(1);
		}

		// エナジーのスキル推移アニメーション
			if (m_bfSkillLevel < m_energyData.SkillLevel) {
				// Only the old skill level is passed. The new one is read from m_energyData
				// inside.
				yield return IESkillUpPlay (m_bfSkillLevel);
			}

		yield return new WaitForSeconds(0.2f);

		// The level-max tutorial plays only when the energy has reached its max level and that
		// tutorial has not been cleared yet.
		if (m_energyData.Level >= m_energyData.MaxLevel && TutorialManager.IsClear(HERO.Tutorial.LevelMax) == false) {
			TutorialManager.Play(HERO.Tutorial.LevelMax);
		}

		// Skip is hidden as Close appears, which marks the end of the sequence.
		this.GetComponentFromName<Image>("Skip", true).gameObject.SetActive(false);
		this.GetComponentFromName<Button>("@Close", true).gameObject.SetActive(true);      // 画面を有効にする
	}


	private IEnumerator IECardAnimPlay(HERO.EnergyData energyData)
	{
		if(energyData.IsHorizontal == true)
		{
			GameObject image = Instantiate (GetObject ("CommonCard_H") as GameObject, AppUtil.FindObjectFromName<RectTransform> (gameObject, "@H", true).transform);    // オブジェクトを表示
			image.name = "CommonCard_H";
			image.GetComponent<CommonCard>().Init(energyData, null);
			image.GetComponent<CommonCard>().enabledLongPress = false;
			this.GetComponentFromName<Animation>("anim", true).Play("Deck_CardPowerUP_H");           // アニメーションを再生する
			while (this.GetComponentFromName<Animation>("anim", true).IsPlaying("Deck_CardPowerUP_H"))
			{
				if (AppUtil.GetTouchInfo() == AppUtil.TouchInfo.Ended)
				{
					// A finished touch stops the PopupCardEventSE sounds and pushes the clip time
					// past its length. IsPlaying then returns false and the loop ends.
					PopupCardEventSE.sInstance.StopAll();
					this.GetComponentFromName<Animation>("anim", true)["Deck_CardPowerUP_H"].time = this.GetComponentFromName<Animation>("anim", true)["Deck_CardPowerUP_H"].length+1;   // アニメーション終了に時間を飛ばす
				}
				yield return null;
			}
		}
		else
		{
			GameObject image = Instantiate (GetObject ("CommonCard_V") as GameObject, AppUtil.FindObjectFromName<RectTransform> (gameObject, "@V", true).transform);    // オブジェクトを表示
			image.name = "CommonCard_V";
			image.GetComponent<CommonCard>().Init(energyData, null);
			image.GetComponent<CommonCard>().enabledLongPress = false;
			this.GetComponentFromName<Animation>("anim", true).Play("Deck_CardPowerUP_V");           // アニメーションを再生する
			while (this.GetComponentFromName<Animation>("anim", true).IsPlaying("Deck_CardPowerUP_V"))
			{
				if (AppUtil.GetTouchInfo() == AppUtil.TouchInfo.Ended)
				{
					PopupCardEventSE.sInstance.StopAll();
					this.GetComponentFromName<Animation>("anim", true)["Deck_CardPowerUP_V"].time = this.GetComponentFromName<Animation>("anim", true)["Deck_CardPowerUP_V"].length+1;   // アニメーション終了に時間を飛ばす
				}
				yield return null;
			}
		}		
	}
	
	/// <summary>
	/// GetExpRateFromExp turns experience into a float that this code reads as the level in the
	/// integer part and the gauge fill in the fraction. The value grows by Time.deltaTime per
	/// frame, so one level takes about a second. Example: a start of 3.4 and an end of 5.2 show
	/// level 3 with the gauge at 0.4. The code calls SetLevelUpStatus(4) on passing 4.0 and
	/// SetLevelUpStatus(5) at 5.0, then stops with the gauge at 0.2.
	/// </summary>
	private IEnumerator IEExpPlay (int bfExp, int afExp)
	{
		float startExp = HERO.Net.Master.MasterDataManager.Master.m_energy.GetExpRateFromExp(bfExp, m_energyData.Rarity);   // 増加前のエナジー経験値
		float endExp = HERO.Net.Master.MasterDataManager.Master.m_energy.GetExpRateFromExp(afExp, m_energyData.Rarity);   // 増加後のエナジー経験値

		float nowExp = startExp;    // 増加前のエナジー経験値
		int nowLevel = (int)startExp; // 現在レベル

		// 初期値の表示
		this.GetComponentFromName<Image>("@FillExp", true).fillAmount = startExp - nowLevel;
		this.GetComponentFromName<Text>("@NextLevelExp", true).gameObject.SetActive(false);
		this.GetComponentFromName<Text>("@MaxLv", true).text = "/" + m_energyData.MaxLevel;

		// A rate below 1 would show level 0, so the display starts at level 1 or higher.
		if(nowLevel == 0)
		{
			nowLevel = 1;
		}

		SetInitStatus(nowLevel);

		// The status panel animation plays to the end before the gauge starts moving.
		this.GetComponentFromName<Animation>("NextStatus", true).Play("Deck_CardPowerUPStatus");           // アニメーションを再生する
		while (this.GetComponentFromName<Animation>("NextStatus", true).IsPlaying("Deck_CardPowerUPStatus"))    // アニメーションが終了するまでループ
		{
			yield return null;
		}

		// The fill sound loops while the gauge moves. Its object is destroyed on both exits from
		// the loop below.
		AudioSource source = SEManager.Play("se108");
		source.loop = true;
		//アニメーションスキップ
		while (true)//途中でタップされたら
		{
			// A finished touch jumps straight to the final value. Stats are set once for the final
			// level if it is higher, the gauge shows the final fraction (full at max level), and
			// the coroutine ends.
			if (AppUtil.GetTouchInfo() == AppUtil.TouchInfo.Ended)
			{
				nowExp = endExp;
				int totalLevel = (int)nowExp;
				// 表示
				if (totalLevel > nowLevel)
				{
					SetLevelUpStatus(totalLevel);  // 増加後のステータスを設定する（アニメーション無しで変更）
					this.GetComponentFromName<Animation>("@NextEnergyLv", true).Play("Deck_StatusUP");
				}
				float fillExp = nowExp - totalLevel;            // エナジーの次レベルまで必要な経験値
				if (fillExp > 1.0f)
				 	fillExp = 1.0f;
				if (totalLevel == m_energyData.MaxLevel) fillExp = 1.0f;
				this.GetComponentFromName<Image>("@FillExp", true).fillAmount = fillExp;
				SEManager.Play("se107");
				GameObject.Destroy(source.gameObject);
				yield break;
			}
			// At max level the gauge is drawn full and filling stops, even if experience remains.
			if(nowLevel == m_energyData.MaxLevel)//Max
			{
				this.GetComponentFromName<Image>("@FillExp", true).fillAmount = 1.0f;
				break;
			}
			//ゲージの増加
			if (nowExp >= endExp)
			{
				break;
			}
			// With a starting rate of 0, nowLevel was already forced to 1. Adding 1 brings nowExp
			// level with it, so the fill (nowExp - nowLevel) starts at 0 instead of -1.
			if (nowExp <= 0)
			{
				nowExp += 1;//ゲージがなくならないように
			}
			nowExp += UnityEngine.Time.deltaTime;
			// The value is clamped so the last frame does not overshoot the target.
			if(nowExp > endExp)
			{
				nowExp = endExp;
			}

			float fill = nowExp - nowLevel;     // エナジーの次レベルまで必要な経験値
			if (fill > 1.0f)
			 	fill = 1.0f;
			if (nowLevel == m_energyData.MaxLevel) fill = 1.0f;
			this.GetComponentFromName<Image>("@FillExp", true).fillAmount = fill;

			// Crossing an integer boundary means a level was gained. The stats refresh for the new
			// level, the level text pulses, a sound plays, and the gauge drops to the leftover
			// fraction.
			if ((int)nowExp > nowLevel)
			{
				nowLevel = (int)nowExp;
				SetLevelUpStatus(nowLevel);  // 増加後のステータスを設定する（アニメーション無しで変更）
				this.GetComponentFromName<Animation>("@NextEnergyLv", true).Play("Deck_StatusUP");
				SEManager.Play("se107");

				float lvFill = nowExp - nowLevel;         // エナジーの次レベルまで必要な経験値
				if (lvFill > 1.0f)
				 	lvFill = 1.0f;

				this.GetComponentFromName<Image>("@FillExp", true).fillAmount = lvFill;
			}

			yield return null;
		}
		GameObject.Destroy(source.gameObject);
	}

	/// <summary>
	/// Shows the skill at its old level, then after half a second swaps in the new level and detail
	/// in the highlight color with a pulse. A finished touch on the first frame does the swap at
	/// once, with no delay or sound. A touch during the pulse repeats the swap and ends the wait.
	/// </summary>
	private IEnumerator IESkillUpPlay (int bfLevel)
	{
		// Built from the old level only to read the old detail text. The name and attribute icon
		// come from the current skill data.
		HERO.SkillData bfSkillData = new HERO.SkillData (m_energyData.SkillCN, bfLevel);        // 増加前のスキル情報

		this.GetComponentFromName<Animation>("NextStatus", true).Play("Deck_CardPowerUPSkill");  // アニメーションを再生する

		this.GetComponentFromName<Text>("@SkillName", true).text = m_energyData.SkillData.Name;
		this.GetComponentFromName<Text>("@SkillLv", true).text = "LV." + bfLevel;
		this.GetComponentFromName<Text>("@NextSkillLv", true).text = bfLevel.ToString();
		this.GetComponentFromName<Text>("@SkillDetail", true).text = bfSkillData.Detail;
		this.GetComponentFromName<RawImage>("@SkillGenusIcon", true).texture = AttributeManager.GetTexture(m_energyData.SkillData.Attr);
		if (AppUtil.GetTouchInfo() == AppUtil.TouchInfo.Ended) {
			this.GetComponentFromName<Text>("@NextSkillLv", true).text = "<color=#00FF95FF>" + m_energyData.SkillLevel + "</color>";
			this.GetComponentFromName<Text>("@SkillDetail", true).text = "<color=#00FF95FF>" + m_energyData.SkillData.Detail + "</color>";
			this.GetComponentFromName<Animation>("@NextSkillLv", true).Play("Deck_StatusUP");
		} else {
			yield return new WaitForSeconds(0.5f);
			this.GetComponentFromName<Text>("@NextSkillLv", true).text = "<color=#00FF95FF>" + m_energyData.SkillLevel + "</color>";
			this.GetComponentFromName<Text>("@SkillDetail", true).text = "<color=#00FF95FF>" + m_energyData.SkillData.Detail + "</color>";
			this.GetComponentFromName<Animation>("@NextSkillLv", true).Play("Deck_StatusUP");
			SEManager.Play("se107");
			while (this.GetComponentFromName<Animation>("@NextSkillLv", true).IsPlaying("Deck_StatusUP"))    // アニメーションが終了するまでループ
			{
				if (AppUtil.GetTouchInfo() == AppUtil.TouchInfo.Ended)
				{
					this.GetComponentFromName<Text>("@NextSkillLv", true).text = "<color=#00FF95FF>" + m_energyData.SkillLevel + "</color>";
					this.GetComponentFromName<Text>("@SkillDetail", true).text = "<color=#00FF95FF>" + m_energyData.SkillData.Detail + "</color>";
					this.GetComponentFromName<Animation>("@NextSkillLv", true).Play("Deck_StatusUP");
					yield break;
				}
				yield return null;
			}
		}
	}
	/// <summary>
	/// 最初のステータスを表示する
	/// </summary>
	/// <param name="level">レベル</param>

	private void SetInitStatus (int level)
	{
		// Stats come from an EnergyData built for the given level with the current skill level.
		HERO.EnergyData nowData = new HERO.EnergyData (m_energyData.EnergyCN, level, m_energyData.SkillLevel);
		// The entry for level + 1 gives the experience needed for the next level, and null shows
		// 0. Exp is the value after the power-up, so need_exp 500 with Exp 320 shows 180.
		HERO.Net.Master.MstEnergy.EnergyLevel levelData = HERO.Net.Master.MasterDataManager.Master.m_energy.GetLevelDataFromRarity(m_energyData.Rarity, level + 1);
		if(levelData == null)
		{
			this.GetComponentFromName<Text>("@NextLevelExp", true).text =  "0";
		}
		else
		{
			this.GetComponentFromName<Text>("@NextLevelExp", true).text = (levelData.need_exp - m_energyData.Exp).ToString();
		}
		this.GetComponentFromName<Text>("@NextEnergyLv", true).text = String.Format("{0}", level);
		this.GetComponentFromName <Text> ("@NextEnergyHP", true).text = nowData.HP.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergySP", true).text = nowData.SP.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyATK", true).text = nowData.Atk.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyDEF", true).text = nowData.Def.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyHIT", true).text = nowData.Hit.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyAVO", true).text = nowData.Avo.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyLUK", true).text = nowData.Luk.ToString ();
	}

	/// <summary>
	/// レベルアップしたときにパラメーターを設定する
	/// </summary>
	/// <param name="level">レベル</param>
	private void SetLevelUpStatus (int level)
	{
		// Stats are built at level and at level - 1, so each stat can be compared with its value
		// one level lower.
		HERO.EnergyData nowData = new HERO.EnergyData (m_energyData.EnergyCN, level, m_energyData.SkillLevel);
		HERO.EnergyData bfData = new HERO.EnergyData (m_energyData.EnergyCN, level - 1, m_energyData.SkillLevel);

		HERO.Net.Master.MstEnergy.EnergyLevel levelData = HERO.Net.Master.MasterDataManager.Master.m_energy.GetLevelDataFromRarity(m_energyData.Rarity, level + 1);
		this.GetComponentFromName<Text>("@NextEnergyLv", true).text = String.Format("{0}", level);
		if(levelData == null)
		{
			this.GetComponentFromName<Text>("@NextLevelExp", true).text =  "0";
		}
		else
		{
			this.GetComponentFromName<Text>("@NextLevelExp", true).text = (levelData.need_exp - m_energyData.Exp).ToString();
		}
		this.GetComponentFromName <Text> ("@NextEnergyHP", true).text = nowData.HP.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergySP", true).text = nowData.SP.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyATK", true).text = nowData.Atk.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyDEF", true).text = nowData.Def.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyHIT", true).text = nowData.Hit.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyAVO", true).text = nowData.Avo.ToString ();
		this.GetComponentFromName <Text> ("@NextEnergyLUK", true).text = nowData.Luk.ToString ();

		// Only stats that rose at this level pulse. Unchanged ones just have their text rewritten.
		if ((nowData.HP - bfData.HP) > 0)
		{
			this.GetComponentFromName<Animation>("@NextEnergyHP", true).Play("Deck_StatusUP");
		}
		if ((nowData.SP - bfData.SP) > 0)
		{
			this.GetComponentFromName<Animation>("@NextEnergySP", true).Play("Deck_StatusUP");
		}
		if ((nowData.Atk - bfData.Atk) > 0)
		{
			this.GetComponentFromName<Animation>("@NextEnergyATK", true).Play("Deck_StatusUP");
		}
		if ((nowData.Def - bfData.Def) > 0)
		{
			this.GetComponentFromName<Animation>("@NextEnergyDEF", true).Play("Deck_StatusUP");
		}
		if ((nowData.Hit - bfData.Hit) > 0)
		{
			this.GetComponentFromName<Animation>("@NextEnergyHIT", true).Play("Deck_StatusUP");
		}
		if ((nowData.Avo - bfData.Avo) > 0)
		{
			this.GetComponentFromName<Animation>("@NextEnergyAVO", true).Play("Deck_StatusUP");
		}
		if ((nowData.Luk - bfData.Luk) > 0)
		{
			this.GetComponentFromName<Animation>("@NextEnergyLUK", true).Play("Deck_StatusUP");
		}
	}
}
