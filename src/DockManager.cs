/*
 * Runs the footer navigation bar. On start it marks the toggle that matches the active scene
 * loader, then adds listeners that load the scene for whichever toggle turns on. A static instance
 * is set in Awake so other code can reach the bar, for example to call EndGashaTutorial. Each
 * LateUpdate, while IsUpdateOn is true, it polls counts for the deck and map badges and shows or
 * hides them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// フッターのボタン
/// </summary>
public class DockManager : UIBase
{
	/// <summary>
	/// This is assigned in Awake, so it holds the last bar to wake.
	/// </summary>
	public static DockManager instance;

	private bool update = true;

	/// <summary>
	/// Holds a UIBase added to each badge-bearing button, keyed "Deck" and "Map", so the component
	/// is added once rather than every frame.
	/// </summary>
	private Dictionary<string, UIBase> m_buttonList = new Dictionary<string, UIBase>();

	public bool IsUpdateOn
	{
		set
		{
			// While no bar has woken, the set is ignored and the flag keeps its value.
			if(instance == null)
			{
				return;
			}
			this.update = value;
		}
		get
		{
			return update;
		}
	}

	void Awake()
	{
		instance = this;
	}

	private void Start () 
	{
		// 現在のシーンによってフッターのボタン状態を更新する
		if(SceneLoader.GetLoader<SceneLoader_Home>() != null)
		{
			// Selection is set before any listener is added below, so marking the current scene
			// does not trigger a scene load.
			GetComponentFromName<Toggle>("@HomeBtn").isOn = true;
		}
		else if(SceneLoader.GetLoader<SceneLoader_Deck>() != null)
		{
			GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
		}
        else if(SceneLoader.GetLoader<SceneLoader_TeamEdit>() != null)
		{
			// Team edit and the energy equip, power-up, evolution, list and sell scenes all light
			// the deck tab.
			GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
		}
        else if (SceneLoader.GetLoader<SceneLoader_EnergyEquip>() != null)
        {
           GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
        }
        else if (SceneLoader.GetLoader<SceneLoader_EnergyPowerUp>() != null)
        {
            GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
        }
        else if (SceneLoader.GetLoader<SceneLoader_EnergyEvolution>() != null)
        {
            GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
        }
        else if (SceneLoader.GetLoader<SceneLoader_EnergyList>() != null)
        {
            GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
        }
        else if (SceneLoader.GetLoader<SceneLoader_EnergySell>() != null)
        {
            GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
        }
        else if (SceneLoader.GetLoader<SceneLoader_Gasha>() != null)
        {
            GetComponentFromName<Toggle>("@GashaBtn").isOn = true;
        }
        else if (SceneLoader.GetLoader<SceneLoader_Town>() != null)
		{
			GetComponentFromName<Toggle>("@MapBtn").isOn = true;
		}
        else if (SceneLoader.GetLoader<SceneLoader_Shop_Exchange>() != null)
		{
			GetComponentFromName<Toggle>("@ShopBtn").isOn = true;
		}
        else if (SceneLoader.GetLoader<SceneLoader_CharacterList>() != null)
        {
            // The character list opened from the exchange shop keeps the shop tab lit; opened from
            // anywhere else, it lights the deck tab.
            if(SceneLoader.GetPrevLoaderName() == "SceneLoader_Shop_Exchange")
            {
                GetComponentFromName<Toggle>("@ShopBtn").isOn = true;
            }
            else
            {
                GetComponentFromName<Toggle>("@DeckBtn").isOn = true;
            }
        }

		// イベントの登録

		// デッキ
		GetComponentFromName<Toggle>("@DeckBtn").onValueChanged.AddListener((bool value) => {
			// Toggles also fire when they turn off; only the one turning on plays its ON animation
			// and sound and loads its scene.
			if(value)
			{
				AppUtil.FindObjectFromName<Animation>(GetComponentFromName<Toggle>("@DeckBtn").gameObject, "ON").Play();
                SEManager.Play("se105");
                SceneLoader_Deck.Load();
			}
		});

		// ホーム
		GetComponentFromName<Toggle>("@HomeBtn").onValueChanged.AddListener((bool value) => {
			if(value)
			{
				AppUtil.FindObjectFromName<Animation>(GetComponentFromName<Toggle>("@HomeBtn").gameObject, "ON").Play();
                SEManager.Play("se105");
                SceneLoader_Home.Load();
			}
		});

		// マップ
		GetComponentFromName<Toggle>("@MapBtn").onValueChanged.AddListener((bool value) => {
			if(value)
			{
				AppUtil.FindObjectFromName<Animation>(GetComponentFromName<Toggle>("@MapBtn").gameObject, "ON").Play();
                SEManager.Play("se105");
                SceneLoader_Town.Load();
			}
		});

        // ショップ
        GetComponentFromName<Toggle>("@ShopBtn").onValueChanged.AddListener((bool value) => {
			if(value)
			{
				AppUtil.FindObjectFromName<Animation>(GetComponentFromName<Toggle>("@ShopBtn").gameObject, "ON").Play();
                SEManager.Play("se105");
                SceneLoader_Shop_Exchange.Load(Shop_ExchangeScene.ShopExchangeSceneTabType.None, PageManagerExchange.ExchangePageTabType.None, SceneLoader_Shop_Exchange.BackSceneType.None);
			}
		});

		// セール表示
		if (MasterDataManager.Master.m_shop.IsSaleTime())
		{
			// The SALE marker is shown only while the master shop data reports sale time, and this
			// is checked once at start.
			GetComponentFromName<RectTransform>("@SALE").gameObject.SetActive(true);
		}
		else
		{
			GetComponentFromName<RectTransform>("@SALE").gameObject.SetActive(false);
		}

		// ガシャ
        GetComponentFromName<Toggle>("@GashaBtn").onValueChanged.AddListener((bool value) => {
			if(value)
			{
				AppUtil.FindObjectFromName<Animation>(GetComponentFromName<Toggle>("@GashaBtn").gameObject, "ON").Play();
                SEManager.Play("se105");
                SceneLoader_Gasha.Load(-1);
			}
		});

		// ガシャチュートリアル実行時に「！」表示
		if ( !TutorialManager.IsClear(HERO.Tutorial.Gasha2) ) {
			// The exclamation mark stays until the Gasha2 tutorial is cleared or EndGashaTutorial
			// hides it.
			GetComponentFromName<RectTransform>("Gasha_!").gameObject.SetActive(true);
		}
	}

	void LateUpdate()
	{
		// Badges are polled every frame; setting IsUpdateOn to false pauses the polling and leaves
		// them as last drawn.
		UpdateDeckBadge(IsUpdateOn);
	}

	void UpdateDeckBadge(bool flg)
	{
		if (flg == false)
		{
			return;
		}
		if (m_buttonList.ContainsKey("Deck") == false)
		{
			m_buttonList["Deck"] = GetComponentFromName<Toggle>("@DeckBtn").gameObject.AddComponent<UIBase>();
		}
		if (m_buttonList.ContainsKey("Map") == false)
		{
			m_buttonList["Map"] = GetComponentFromName<Toggle>("@MapBtn").gameObject.AddComponent<UIBase>();
		}

		// A count above zero shows the badge with the number, so 3 shows "3"; zero or less hides
		// it. The map badge follows the same rule with its own count.
		int deckBadgeCount = HERONetwork.ItemInfo.GetModelGetOrEvolutionCount();
		if (deckBadgeCount > 0)
		{
			m_buttonList["Deck"].GetComponentFromName<Image>("@badge").gameObject.SetActive(true);
			m_buttonList["Deck"].GetComponentFromName<Text>("@text").text = deckBadgeCount.ToString();
		}
		else
		{
			m_buttonList["Deck"].GetComponentFromName<Image>("@badge").gameObject.SetActive(false);
		}

		int mapBadgeCount = HERO.QuestData.GetFinishFreeAgentQuestDataCount();
		
		if (mapBadgeCount > 0)
		{
			m_buttonList["Map"].GetComponentFromName<Image>("@badge").gameObject.SetActive(true);
			m_buttonList["Map"].GetComponentFromName<Text>("@text").text = mapBadgeCount.ToString();
		}
		else
		{
			m_buttonList["Map"].GetComponentFromName<Image>("@badge").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ガシャチュートリアル終了で「！」非表示
	/// </summary>
	public void EndGashaTutorial()
	{
		GetComponentFromName<RectTransform>("Gasha_!").gameObject.SetActive(false);
	}
}
