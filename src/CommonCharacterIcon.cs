/*
 * Drives a character icon prefab by toggling named child objects, and fills it from model,
 * character, synced or item data through the Init overloads, whose picture loads asynchronously.
 * Event bonus badges are rebuilt under the @EventSpecial_in child by a coroutine. The last list
 * passed to SetEventBonus is kept so that OnEnable can rebuild badges that were skipped while the
 * icon was hidden. A tap callback set through SetOnTapCallback is wired to the Button on the same
 * object.
 */
using HERO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommonCharacterIcon : EventBonusViewBase
{
	public bool IsName
	{
		set
		{
			GetComponentFromName<Image>("name_set").gameObject.SetActive(value);
		}
	}

	public bool IsSending
	{
		set
		{
			GetComponentFromName<RectTransform>("@Dispatch").gameObject.SetActive(value);
            // A dispatched character shows the marker and its button stops taking taps; clearing
            // the flag makes it tappable again.
            GetComponent<Button>().interactable = !value;
		}
	}

	public bool IsCheck
	{
		get
		{
			return GetComponentFromName<RectTransform>("check_set").gameObject.GetActive();
		}
		set
		{
			
			GetComponentFromName<RectTransform>("check_set").gameObject.SetActive(value);
		}
	}

	public bool ShowDispatchRate
	{
		set
		{
			GetComponentFromName<RectTransform>("Dispatch_set").gameObject.SetActive(value);
		}
	}

	public bool IsNotGotten
	{
		set
		{
			GetComponentFromName<RectTransform>("@NotGotten").gameObject.SetActive(value);
		}
	}

	public bool IsTeam
	{
		set
		{
			GetComponentFromName<Transform>("@Formation").gameObject.SetActive(value);
		}
	}

	public ModelData Model { get; private set; }
	/// <summary>
	/// Only the ModelData overload of Init assigns Model, so these read 0 until that overload has
	/// been called.
	/// </summary>
	public int ModelCN { get { return Model != null ? Model.ModelCN : 0; } }
	public int CharacterCN { get { return Model != null ? Model.CharacterCN : 0; } }

    public void Init(ModelData data)
    {
        UpdateName(data.Name);
        LoadCharacterIcon(data.IconAssetPath);
		Model = data;
	}

	public void Init(HERO.CharacterData characterData)
	{
		UpdateName(characterData.Name);
		UpdateAttribute((int)characterData.Attr);
		LoadCharacterIcon(characterData.IconAssetPath);
	}

	public void Init(SyncData_Character characterData)
	{
		UpdateName(characterData.Name);
		UpdateAttribute((int)characterData.Attr);
		LoadCharacterIcon(characterData.IconAssetPath);
	}

	public void Init(HERO.ItemData itemData)
	{
		UpdateName(itemData.Name);
		LoadCharacterIcon(itemData.IconAssetPath);
	}

	public void UpdateName(string name)
	{
		GetComponentFromName<Text>("@name").text = name;
	}

	public void UpdateAttribute(int attr)
	{
		GetComponentFromName<RawImage>("@IconGenus").gameObject.SetActive(true);
		GetComponentFromName<RawImage>("@IconGenus").texture = AttributeManager.GetTexture(attr);
	}

	private void LoadCharacterIcon(string path)
	{
		// The previous picture is hidden while the new one loads, and it stays hidden if loading
		// fails.
		GetComponentFromName<RawImage>("@CharaIcon").gameObject.SetActive(false);
		AssetBundleManager.GetAssetAsync(path, (UnityEngine.Object asset, bool error) =>
		{
			// Destroy されていたら return
			if (this == null)
			{
				return;
			}

			if (error)
			{
				return;
			}
			GetComponentFromName<RawImage>("@CharaIcon").gameObject.SetActive(true);
			GetComponentFromName<RawImage>("@CharaIcon").texture = asset as Texture;
		}, false);
	}

	public void UpdateDispatchRate(int rate)
	{
		// This is rich text: a rate of 75 shows as 75 followed by a smaller percent sign at size
		// 14.
		GetComponentFromName<Text>("@SuccessRate").text = $"{rate}<size=14>%</size>";
	}

	int _rarity = 0;
	public int Rarity
	{
		get { return _rarity; }
		set
		{
			_rarity = value;
			transform.Find("@Rarity").gameObject.SetActive(true);
			for (int i = 0; i < GetComponentFromName<Transform>("@Rarity").transform.childCount; i++)
            {
                // Children whose index is below the rarity are shown and the rest are hidden. With
                // rarity 3 and five children, indices 0 to 2 show and 3 and 4 hide; a rarity of 0
                // or less hides them all.
                if (i > _rarity - 1)
                {
                    transform.Find("@Rarity").transform.GetChild(i).gameObject.SetActive(false);
                }
                else
                {
                    transform.Find("@Rarity").transform.GetChild(i).gameObject.SetActive(true);
                }
            }
		}
	}

	Action<CommonCharacterIcon> m_onTap;

	public void SetOnTapCallback(Action<CommonCharacterIcon> onTap)
	{
		m_onTap = onTap;
		var button = GetComponent<Button>();
		if (button != null)
		{
			if (m_onTap != null)
			{
				// Each call with a callback replaces the earlier listener, so a tap calls the
				// current callback once.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() =>
				{
					m_onTap(this);
				});
			}
			else
			{
				// A null callback just clears the listeners, leaving the button with no tap
				// action.
				button.onClick.RemoveAllListeners();
			}
		}
	}

	Coroutine m_eventBonusViewCoroutine;
	List<HERO.EventBonusData> m_eventBonusEnergyList;

	void OnEnable()
	{
		if (m_eventBonusEnergyList != null)
		{
			// This replays the list stored by SetEventBonus, since UpdateEventBonus does nothing
			// while the object is inactive in the hierarchy.
			UpdateEventBonus(m_eventBonusEnergyList);
		}
	}

	public void SetEventBonus(List<HERO.EventBonusData> eventBonusEnergyList)
	{
		m_eventBonusEnergyList = eventBonusEnergyList;
		UpdateEventBonus(m_eventBonusEnergyList);
	}

	public void UpdateEventBonus(List<HERO.EventBonusData> eventBonusEnergyList)
	{
		// 非表示状態では実行しない
		if (gameObject.activeInHierarchy == false)
		{
			return;
		}

		// 子を全削除
		var parent = GetComponentFromName<Transform>("@EventSpecial_in");
		foreach (Transform child in parent)
		{
			Destroy(child.gameObject);
		}

		if (eventBonusEnergyList == null)
		{
			return;
		}

		// 全削除
		foreach (Transform child in parent)
		{
			Destroy(child.gameObject);
		}
		//----
		Dictionary<HERO.EventBonusType, int> ebMap = new Dictionary<HERO.EventBonusType, int>();
		foreach (var ebData in eventBonusEnergyList)
		{
			if (ebMap.ContainsKey(ebData.BonusType) == false)
			{
				ebMap.Add(ebData.BonusType, 0);
			}
			// Rates of entries that share a bonus type are summed, so two entries of one type with
			// rates 10 and 20 give a single badge value of 30.
			ebMap[ebData.BonusType] += ebData.BonusRate;
		}

		//----
		if (m_eventBonusViewCoroutine != null)
		{
			// Stopping the previous builder keeps two coroutines from filling the same parent at
			// once.
			StopCoroutine(m_eventBonusViewCoroutine);
		}

		// エネルギーがあれば生成する
		if (eventBonusEnergyList.Count > 0)
		{
			parent.gameObject.SetActive(true);
			m_eventBonusViewCoroutine = StartCoroutine(UpdateEventBonus_IE(ebMap, parent));
		}
		else
		{
			// An empty list leaves the container hidden and starts no coroutine; any earlier one
			// was already stopped above.
			parent.gameObject.SetActive(false);
		}
		//----
	}
}
