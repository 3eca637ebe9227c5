/*
 * Deck menu screen. Start wires each named button to play se101 and load its scene, starts BGM "4"
 * and waits for the fade-in. After that it installs the back-key action and shows the deck
 * tutorial if that tutorial is not yet cleared. Update shows or hides a count badge on the
 * character-list button every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using System.Collections;
using System.Collections.Generic;

public class DeckScene : UIBase {
	private static System.Action s_actBack;

	// Use this for initialization
	IEnumerator Start () {
		this.GetComponentFromName<Button>("@TeamEdit").onClick.AddListener(() => {
			SEManager.Play("se101");
			SceneLoader_TeamEdit.Load(1, 1, 1);
		});
		this.GetComponentFromName<Button>("@EnergyPowerUp").onClick.AddListener(() => {
			SEManager.Play("se101");
			SceneLoader_EnergyPowerUp.Load(false);
		});
		this.GetComponentFromName<Button>("@EnergyEvolution").onClick.AddListener(() => {
			SEManager.Play("se101");
			SceneLoader_EnergyEvolution.Load();
		});
		this.GetComponentFromName<Button>("@EnergyList").onClick.AddListener(() => {
			SEManager.Play("se101");
			SceneLoader_EnergyList.Load();
		});
		this.GetComponentFromName<Button>("@EnergySell").onClick.AddListener(() => {
			SEManager.Play("se101");
			SceneLoader_EnergySell.Load(false);
		});
		this.GetComponentFromName<Button>("@CharaList").onClick.AddListener(() => {
			SEManager.Play("se101");
			SceneLoader_CharacterList.Load(false);
		});
		BGMManager.Play("4");
		// Back-key and tutorial setup wait until the fade-in has finished.
		yield return FadeManager.FadeIn();
		BackkeyManager backkeyManager = BackkeyManager.SharedInstance;
		// The delegate is cached in a static field, so every visit assigns the same
		// HomeScene.BackHome action instance.
		if (s_actBack == null){ s_actBack = new System.Action(HomeScene.BackHome); }
		backkeyManager.DefaultBackkeyAction = s_actBack;


		// 初めて来た場合、チュートリアルダイアログダイアログを表示するように
		if (TutorialManager.IsClear(HERO.Tutorial.Deck) == false)
		{
			TutorialManager.Play(HERO.Tutorial.Deck);
		}
	}

	void Update(){
		{
			// バッチを表示するかどうか判定して表示
			int count = HERONetwork.ItemInfo.GetModelGetOrEvolutionCount();
			// A count above zero shows the badge with its number; zero or less hides the badge and
			// leaves its last text in place.
			if (count > 0){
				AppUtil.FindObjectFromName<Image>(GetComponentFromName<Button>("@CharaList").gameObject,"@badge").gameObject.SetActive(true);
				AppUtil.FindObjectFromName<Text>(GetComponentFromName<Button>("@CharaList").gameObject,"@text").text = count.ToString();
			}else{
				AppUtil.FindObjectFromName<Image>(GetComponentFromName<Button>("@CharaList").gameObject,"@badge").gameObject.SetActive(false);
			}
		}
	}
}
