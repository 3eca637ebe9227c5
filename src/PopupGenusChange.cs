/*
 * Lets the player pick an equipment attribute from 1 to 5 and shows how many of its energies carry
 * each one. Init stores the equipment and draws the toggles. OK reports the chosen number through
 * the callback set by SetCallBack, which must be set before OK is pressed. OK does not close the
 * popup itself, while Cancel does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;

/// <summary>
/// 属性変更.
/// </summary>
public class PopupGenusChange : UIBase
{
	/// <summary> エキップデータ </summary>
	private EquipData m_equips = default;
	/// <summary> コールバック </summary>
	private Action<int> callback = default;

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="equipData">エキップデータ.</param>
	public void Init(EquipData equipData)
	{
		m_equips = equipData;

		SetGenusData();

		this.GetComponentFromName<Button>("@BtnOk").onClick.AddListener(() =>
		{
			SEManager.Play("se101");

			int activeNo = 0;
			// The last toggle found on wins, and 0 is sent when no toggle is on.
			for (int i = 1; i <= 5; i++)
			{
				if (GetComponentFromName<Toggle>("@Attr_" + i.ToString("d2")).isOn)
				{
					activeNo = i;
				}
			}

			callback(activeNo);
		});

		this.GetComponentFromName<Button>("@BtnCancel").onClick.AddListener(() =>
		{
			SEManager.Play("se102");

			Destroy(gameObject);
		});

		// チュートリアル開始
		if (!TutorialManager.IsClear(Tutorial.AttributeChange))
		{
			TutorialManager.Play(Tutorial.AttributeChange);
		}
	}

	/// <summary>
	/// コールバック関数セット.
	/// </summary>
	/// <param name="action">アクション</param>
	public void SetCallBack(Action<int> action)
	{
		callback = action;
	}

	/// <summary>
	/// 属性データのセット.
	/// </summary>
	private void SetGenusData()
	{
		// 属性カウント
		Dictionary<int, int> attrCount = new Dictionary<int, int>();

		this.GetComponentFromName<ToggleGroup>("@Genus_Set").SetAllTogglesOff();

		for (int i = 0; i < 5; i++)
		{
			attrCount[i + 1] = 0;
		}

		// Each energy adds one to its attribute's count; counts for 1 to 5 are set to zero
		// beforehand.
		foreach (EnergyData energy in m_equips.EnergyList.Values)
		{
			attrCount[energy.Attr]++;
		}

		foreach (KeyValuePair<int, int> cnt in attrCount)
		{
			AppUtil.FindObjectFromName<Text>(GetComponentFromName<Toggle>("@Attr_0" + cnt.Key).gameObject, "Label").text = "×" + cnt.Value;

			// More than one energy of an attribute shows that toggle's on marker, and none makes
			// the toggle unselectable; the current attribute starts selected.
			if (cnt.Value > 1)
			{
				AppUtil.FindObjectFromName<RectTransform>(GetComponentFromName<Toggle>("@Attr_0" + cnt.Key).gameObject, "on").gameObject.SetActive(true);
			}
			if (cnt.Value <= 0)
			{
				GetComponentFromName<Toggle>("@Attr_0" + cnt.Key).interactable = false;
			}
			if (cnt.Key == m_equips.Attr)
			{
				GetComponentFromName<Toggle>("@Attr_0" + cnt.Key).isOn = true;
			}

			GetComponentFromName<Toggle>("@Attr_0" + cnt.Key).onValueChanged.AddListener(delegate (bool isOn)
			{
				if (isOn)
				{
					SEManager.Play("se101");
				}
			});
		}
	}
}
