/*
 * Builds a single-choice list of character names and reports the chosen character's CN to the
 * caller when OK is pressed. Init must run first: it stores the callback, wires the buttons, and
 * builds the toggles. Each toggle's GameObject name holds its CN as text, with "0" for ALL. The OK
 * handler parses that name from activeToggle, stores it as the current filter and passes it to the
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// キャラクター絞り込みポップアップ
/// </summary>
public class CharacterNameFilterPopup : UIBase
{
	// コールバック
	private System.Action<int> callback;
	// 選択中のトグル
	private Toggle activeToggle = null;
	// ミュートフラグ
	private bool isToggleMute = false;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="action"></param>
	public void Init(System.Action<int> action)
	{
		// コールバック保存
		callback = action;

		// キャンセル
		this.GetComponentFromName<Button>("@FilterCancel").onClick.AddListener
		(
			() =>
			{
				SEManager.Play("se102");
				Destroy(gameObject);
			}
		);

		// 決定
		this.GetComponentFromName<Button>("@FilterOk").onClick.AddListener
		(
			() =>
			{
				SEManager.Play("se101");
				SortFilterManager.SharedInstance.CurrentModelFilterCharaCN = int.Parse(activeToggle.name); 
				callback(int.Parse(activeToggle.name));
			}
		);

		// キャラクター名生成
		isToggleMute = true;
		// Muting makes the listeners ignore the isOn changes made during building, so no sound
		// plays and activeToggle is not overwritten while the list is built.
		SetCharacterName();
		isToggleMute = false;
	}

	/// <summary>
	/// キャラクター名設定
	/// </summary>
	private void SetCharacterName()
	{
		//toggleGroup cache
		var toggleGroup = this.GetComponentFromName<ToggleGroup>("@Content");
		//キャラクター名
		List<int> characterList = new List<int>();

		// 一番上はALL
		var all = Instantiate(GetObject("listItemCharacterName") as GameObject, toggleGroup.transform);
		all.transform.Find("@Name").GetComponent<Text>().text = "ALL";
		// The name "0" lets the OK handler parse ALL like any other entry.
		all.name = "0";
		all.GetComponent<Toggle>().group = toggleGroup;
		all.GetComponent<Toggle>().onValueChanged.AddListener(
		(isOn) =>{
				// Only a user click while not muted updates the selection and plays the sound.
				if(isOn && !isToggleMute)
				{
					SEManager.Play("se101");
					activeToggle = all.GetComponent<Toggle>();
				}
				
		});

		// Any value of zero or below means no character filter, so ALL starts checked.
		if (SortFilterManager.SharedInstance.CurrentModelFilterCharaCN <= 0)
		{
			all.GetComponent<Toggle>().isOn = true;
		}

		foreach (var model in HERO.Net.HERONetwork.ModelInfo.ModelList)
		{
			// Models are listed in ModelList order, and only the first model per CN gets a toggle.
			// For CNs 5, 5, 7, two toggles are made, labelled with the first CN-5 model's name.
			if (!characterList.Contains(model.CharacterCN))
			{
				var toggle = Instantiate(GetObject("listItemCharacterName") as GameObject, toggleGroup.transform);
				toggle.transform.Find("@Name").GetComponent<Text>().text = model.Name;
				toggle.name = model.CharacterCN.ToString();
				toggle.GetComponent<Toggle>().group = toggleGroup;
				toggle.GetComponent<Toggle>().onValueChanged.AddListener(
				(isOn) => {
					if (isOn && !isToggleMute)
					{
						SEManager.Play("se101");
						activeToggle = toggle.GetComponent<Toggle>();
					}
				});

				//キャラクター名確定
				characterList.Add(model.CharacterCN);

				//現在の絞り込み対象にチェックを入れる
				if (SortFilterManager.SharedInstance.CurrentModelFilterCharaCN == model.CharacterCN)
				{
					toggle.GetComponent<Toggle>().isOn = true;
					// The listener is muted at this point, so the selection must be recorded here
					// directly.
					activeToggle = toggle.GetComponent<Toggle>();
				}

			}
		}

		//該当するキャラクターが無い場合はALLを選択
		if(activeToggle == null)
		{
			// This covers a filter of zero or below, and a saved CN that matches no model. In both
			// cases OK will send 0.
			activeToggle = all.GetComponent<Toggle>();
		}
	}
	
}
