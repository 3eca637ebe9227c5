/*
 * Plays an energy evolution popup. The current and next cards animate first, then the next level's
 * stats and rarity stars appear, and only after that does the Close button show. Init stores both
 * energies and starts IEPlay, which runs the card animation and the stats animation one after the
 * other. A touch release during either animation jumps it to its end. Closing invokes the callback
 * given to Init and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using OneP.InfinityScrollView;
using System;
using HERO.Net;
using HERO;

public class PopupEvolutionEvent : UIBase {

    /// <summary>
    /// Invoked once on Close, before the popup destroys itself. It may be null.
    /// </summary>
    Action m_didTapAction = null;

    private HERO.EnergyData m_energyData;
    private HERO.EnergyData m_nextEnergyData;

    /// <summary>
    /// Next-level card created in IECardAnimPlay. IESetDataPlay and UpdateRarity look up rarity
    /// slots inside it, so it must exist before they run.
    /// </summary>
    private GameObject m_nextCard;

    public void Init(HERO.EnergyData energyData, HERO.EnergyData nextEnergyData, System.Action didTapAction) {
		// Close stays hidden until both animations finish. The Skip button itself only plays a
		// sound, because skipping is handled by touch release inside the animation loops.
		GetComponent<Canvas>().worldCamera = Camera.main;

		m_didTapAction = didTapAction;
        GetComponentFromName<Button>("@Close", true).onClick.AddListener(DidTapOk);
		GetComponentFromName<Button>("@Close", true).gameObject.SetActive(false);

		GetComponentFromName<Button>("Skip", true).onClick.AddListener(delegate{
			SEManager.Play("se101");
		});

        m_energyData = energyData;
        m_nextEnergyData = nextEnergyData;

        StartCoroutine(IEPlay());
	}

    private void DidTapOk() {
		SEManager.Play("se101");
        m_didTapAction?.Invoke();
        Destroy(gameObject);
	}

    IEnumerator IEPlay() {
        GetComponentFromName<Button>("@Close", true).gameObject.SetActive(false);

        // The nested coroutines run in sequence: the stats wait for the card animation, and Close
        // appears only after both.
        yield return StartCoroutine(IECardAnimPlay(m_energyData, m_nextEnergyData));
        yield return StartCoroutine(IESetDataPlay(m_energyData, m_nextEnergyData));

        GetComponentFromName<Image>("Skip", true).gameObject.SetActive(false);

        GetComponentFromName<Button>("@Close", true).gameObject.SetActive(true);

    }

    IEnumerator IECardAnimPlay(HERO.EnergyData energyData, HERO.EnergyData nextEnergyData) {
        // Horizontal energies use the H card prefab and anchors, and all others use the V ones.
        // Both branches build a current and a next card with long press turned off.
        if (energyData.IsHorizontal) {
            var image = Instantiate(GetObject("CommonCard_H") as GameObject, AppUtil.FindObjectFromName<RectTransform>(gameObject, "@NowH", true).transform);
            image.name = "CommonCard_H";
            image.GetComponent<CommonCard>().Init(energyData, null);
            image.GetComponent<CommonCard>().enabledLongPress = false;

            m_nextCard = Instantiate(GetObject("CommonCard_H") as GameObject, AppUtil.FindObjectFromName<RectTransform>(gameObject, "@NextH", true).transform);
            m_nextCard.name = "CommonCard_H_Next";
            m_nextCard.GetComponent<CommonCard>().Init(nextEnergyData, null);
            m_nextCard.GetComponent<CommonCard>().enabledLongPress = false;

            GetComponentFromName<Animation>("anim", true).Play("Deck_CardEvolution_H");
            // Checked once per frame. On touch release, event sounds stop, the animation time
            // jumps to its length so the animation ends, and Card_set is moved to a fixed position
            // for that orientation.
            while(GetComponentFromName<Animation>("anim", true).IsPlaying("Deck_CardEvolution_H")) {
                if (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Ended) {
                    PopupCardEventSE.sInstance.StopAll();
                    GetComponentFromName<Animation>("anim", true)["Deck_CardEvolution_H"].time = GetComponentFromName<Animation>("anim", true)["Deck_CardEvolution_H"].length;
                    GetComponentFromName<RectTransform>("Card_set", true).anchoredPosition = new Vector2(-8f ,126f);
                }
        	    yield return null;
            }
        }
        else {
            var image = Instantiate(GetObject("CommonCard_V") as GameObject, AppUtil.FindObjectFromName<RectTransform>(gameObject, "@NowV", true).transform);
            image.name = "CommonCard_V";
            image.GetComponent<CommonCard>().Init(energyData, null);
            image.GetComponent<CommonCard>().enabledLongPress = false;
            
            m_nextCard = Instantiate(GetObject("CommonCard_V") as GameObject, AppUtil.FindObjectFromName<RectTransform>(gameObject, "@NextV", true).transform);
            m_nextCard.name = "CommonCard_V_Next";
            m_nextCard.GetComponent<CommonCard>().Init(nextEnergyData, null);
            m_nextCard.GetComponent<CommonCard>().enabledLongPress = false;
            
            GetComponentFromName<Animation>("anim", true).Play("Deck_CardEvolution_V");
            while(GetComponentFromName<Animation>("anim", true).IsPlaying("Deck_CardEvolution_V")) {
                if (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Ended) {
                    PopupCardEventSE.sInstance.StopAll();
                    GetComponentFromName<Animation>("anim", true)["Deck_CardEvolution_V"].time = GetComponentFromName<Animation>("anim", true)["Deck_CardEvolution_V"].length;
                    GetComponentFromName<RectTransform>("Card_set", true).anchoredPosition = new Vector2(-8f ,210f);

                }
        	    yield return null;
            }
        }
    }

    IEnumerator IESetDataPlay(HERO.EnergyData energyData, HERO.EnergyData nextEnergyData) {
        SEManager.Play("se107");

        // The level shows as level/ max, with the max wrapped in rich-text colour and size 60
        // tags.
        AppUtil.FindObjectFromName<Text>(gameObject, "@NextEnergyLv", true).text = nextEnergyData.Level + "/  <color=#00FF95FF><size=60>" + nextEnergyData.MaxLevel + "</size></color>";

        AppUtil.FindObjectFromName<Text>(gameObject, "@NextHP", true).text = nextEnergyData.HP.ToString();

        AppUtil.FindObjectFromName<Text>(gameObject, "@NextSP", true).text = nextEnergyData.SP.ToString();

        AppUtil.FindObjectFromName<Text>(gameObject, "@NextATK", true).text = nextEnergyData.Atk.ToString();

        AppUtil.FindObjectFromName<Text>(gameObject, "@NextDEF", true).text = nextEnergyData.Def.ToString();

        AppUtil.FindObjectFromName<Text>(gameObject, "@NextHIT", true).text = nextEnergyData.Hit.ToString();

        AppUtil.FindObjectFromName<Text>(gameObject, "@NextAVO", true).text = nextEnergyData.Avo.ToString();

        AppUtil.FindObjectFromName<Text>(gameObject, "@NextLUK", true).text = nextEnergyData.Luk.ToString();

        
        AppUtil.FindObjectFromName<RectTransform>(m_nextCard, "@Rarity", true).gameObject.SetActive(true);

        // The second call overwrites the lit stars from the first, so the next rarity is what
        // remains. For example, going from rarity 3 to 4 with a max of 5 shows slots 1–5 with
        // slots 1–4 lit.
        UpdateRarity(energyData.Rarity, nextEnergyData.RarityMax);
        UpdateRarity(nextEnergyData.Rarity, nextEnergyData.RarityMax);

        // Slot names use two digits, so rarity 4 selects @Rarity04. Rarity 6 plays the Rarity02
        // animation, and every other rarity plays Rarity01.
        GameObject parentRarity = AppUtil.FindObjectFromName<RectTransform>(m_nextCard, "@Rarity"+nextEnergyData.Rarity.ToString("d2"), true).gameObject;

        if ((int)nextEnergyData.Rarity == 6) {
            AppUtil.FindObjectFromName<Animation>(parentRarity, "on", true).Play("Deck_EvolutionRarity02");
        }
        else {
            AppUtil.FindObjectFromName<Animation>(parentRarity, "on", true).Play("Deck_EvolutionRarity01");
        }

        GetComponentFromName<Animation>("NextStatus", true).Play("Deck_CardEvolutionStatus");
        while(GetComponentFromName<Animation>("NextStatus", true).IsPlaying("Deck_CardEvolutionStatus")) {
            // On touch release, the rarity and status animations both jump one second past their
            // length, so the loop's IsPlaying check ends on a later frame.
            if (AppUtil.GetTouchInfo(0) == AppUtil.TouchInfo.Ended) {

                if ((int)nextEnergyData.Rarity == 6) {
                    AppUtil.FindObjectFromName<Animation>(parentRarity, "on", true)["Deck_EvolutionRarity02"].time = AppUtil.FindObjectFromName<Animation>(parentRarity, "on", true)["Deck_EvolutionRarity02"].length+1f;
                }
                else {
                    AppUtil.FindObjectFromName<Animation>(parentRarity, "on", true)["Deck_EvolutionRarity01"].time = AppUtil.FindObjectFromName<Animation>(parentRarity, "on", true)["Deck_EvolutionRarity01"].length+1f;
                }
                GetComponentFromName<Animation>("NextStatus", true)["Deck_CardEvolutionStatus"].time = GetComponentFromName<Animation>("NextStatus", true)["Deck_CardEvolutionStatus"].length+1f;
            }
        	yield return null;
        }

    }

    /// <summary>
    /// Covers slots 1 to 6. A slot is shown when its number is at most rarityMax, and its on child
    /// is lit when the number is at most rarity. For example, rarity 2 with a max of 4 shows four
    /// slots with two lit.
    /// </summary>
    public void UpdateRarity(int rarity, int rarityMax) {
    	for (var i = 1; i <= 6; i++) {
            var parent = AppUtil.FindObjectFromName<RectTransform>(m_nextCard, "@Rarity" + i.ToString("d2"), true).gameObject;
            
            parent.SetActive(rarityMax >= i);
            AppUtil.FindObjectFromName<RectTransform>(parent, "on", true).gameObject.SetActive(rarity >= i);
        }
    }

}
