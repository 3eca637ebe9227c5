/*
 * Runs the team editing screen: a team has up to three slots (positions 1 to 3) in Normal mode, or
 * just slot 1 in Multi mode, and teams 1 to 5 can be paged through. Each team is read from
 * HERONetwork.TeamInfo into m_teamData, and CreateEquipData copies it into the m_equips request
 * array. Every edit (character swap, removal, energy, attribute, name, auto select, copy) changes
 * m_equips and then starts SendRequest. SendRequest posts a ReqTeamBuild, reloads the team from
 * the refreshed data and rebuilds m_equips. TapBlockManager.IsEnabled stops a second request from
 * starting while one is still running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;

public class TeamEdit : UIBase
{
	/// <summary>
	/// Normal edits all three slots. Multi hides slots 2 and 3 and builds a one-entry request for
	/// position 1.
	/// </summary>
	public enum EditType
	{
		Normal = 1,
		Multi,
	}
	/// <summary>
	/// Handed straight to EnergySelectPopup.Init together with downGradeColor.
	/// </summary>
	[SerializeField] private Color upGradeColor;
	[SerializeField] private Color downGradeColor;

	/// <summary>
	/// The team currently shown, fetched by team number and edit type. It is replaced after every
	/// successful or failed build request.
	/// </summary>
	private HERO.TeamData m_teamData;
	/// <summary>
	/// The request payload: index i-1 holds the entry for slot i (three entries in Normal, one in
	/// Multi). Edits mutate these entries and LoadTeam rebuilds the array from m_teamData.
	/// </summary>
	private HERO.Net.ReqTeamBuild.Equip[] m_equips;
	/// <summary>
	/// The popup opened by the name, character-select or auto buttons. ShowCharacterSelectPopUp
	/// opens nothing while it is still alive, and a successful request destroys every child of
	/// popupRoot, which clears it.
	/// </summary>
	private GameObject m_popup;
	/// <summary>
	/// Name to put back into m_teamData when a build request fails; only the name-edit flow sets
	/// it.
	/// </summary>
	private string m_oldTeamName;
	/// <summary>
	/// Both dictionaries are keyed by slot position 1 to 3.
	/// </summary>
	private Dictionary<int, DeckStatusInfo> m_deckStatusInfo;
	private Dictionary<int, DeckCharacterInfo> m_deckCharacterInfo;
	/// <summary>
	/// One running bonus-display coroutine per slot, so StopEventBonusView can stop them before new
	/// ones start.
	/// </summary>
	private Dictionary<int, Coroutine> m_eventBonusViewCoroutine;

	[SerializeField]
	private Color[]				charaAttrColors;
	[SerializeField] private Transform popupRoot;

	/// <summary>
	/// Returns null until Awake has registered an instance.
	/// </summary>
	public static Transform PopupRoot { get { return m_instance == null ? null : m_instance.popupRoot; } }

	private int m_teamNo = 1;
	private int m_editType = (int)EditType.Normal;

	/// <summary>
	/// m_selectPosition is the slot whose details are shown. m_changePosition is the slot the
	/// character-select popup is editing, captured when that popup opens.
	/// </summary>
	private int m_selectPosition = 1;
	private int m_changePosition = 1;

	/// <summary>
	/// Set in Awake; the static ExecCopy and PopupRoot rely on it.
	/// </summary>
	public static TeamEdit m_instance;

	//クエスト、キャラ情報より遷移する場合
	private bool m_isFromQuest;
	/// <summary>
	/// Run after unloading this scene when it was opened from a quest.
	/// </summary>
	private System.Action m_callback;
    private bool m_isCharacterList;

	/// <summary>
	/// Replaces the whole request payload with the given entries and sends it for the current team.
	/// </summary>
	public static void ExecCopy(HERO.Net.ReqTeamBuild.Equip[] equip)
	{
		m_instance.m_equips = equip;
		m_instance.StartCoroutine(m_instance.SendRequest());
	}

	private void Awake()
	{
		m_instance = this;
	}

	/// <summary>
	/// Reads the transition parameters, wires every button and toggle, sets up Normal or Multi
	/// layout, builds the three status panels and only then loads the team, because SelectTeam and
	/// SetTeamDataInfo index m_deckStatusInfo.
	/// </summary>
	private IEnumerator Start()
	{
		var loader = SceneLoader.GetLoader<SceneLoader_TeamEdit>();
		if(loader != null)
		{
			m_teamNo = loader.GetInt("teamNo");
			m_selectPosition = loader.GetInt("position");
			m_editType = loader.GetInt("editType");
			m_isFromQuest = loader.GetBool("isFromQuest");
            m_isCharacterList = loader.GetBool("isCharacterList");
			// An int stored under "call_back" is not treated as a callback; any other object is
			// cast to Action.
			var callback = loader.GetObject("call_back");
			if(callback.GetType() != typeof(int))
				this.m_callback = (System.Action)callback;
		}
		FieldManager.IsActive = true;
		BGMManager.Play("4");

		// Slots whose "@Chara_NN" object is missing are simply left out of the dictionary. Each
		// slot gets four handlers: select, open the character picker, open the energy picker, and
		// change attribute.
		m_deckCharacterInfo = new Dictionary<int, DeckCharacterInfo>();
		for(int i=1; i<4; i++)
		{
			var deckCharaInfo = GetComponentFromName<DeckCharacterInfo>("@Chara_"+i.ToString("00"));
			if(deckCharaInfo != null)
			{
				m_deckCharacterInfo[i] = deckCharaInfo;
				deckCharaInfo.Init(i,
				(info) =>
				{//キャラクター選択
					SelectPosition(info.Position);
				},
				(info)=>
				{//自分選択タップでキャラクター選択ポップアップオープン
					SEManager.Play ("se101");
					ShowCharacterSelectPopUp(info.Position);
				},
				(info)=>
				{//エナジー選択ボタン
					SelectPosition(info.Position,false,false);
					ShowEnergySelectPopup(0);
				},
				(info)=>
				{//属性チェンジ
					SelectPosition(info.Position,false,false);
					SEManager.Play ("se101");
					ShowGenusChange();
				});
			}
		}

		// The new name is written into m_teamData before sending, and the old one is kept so
		// ExecAPI can restore it on failure.
		GetComponentFromName<Button>("@TeamNameEdit").onClick.AddListener(delegate
		{
			SEManager.Play ("se101");
			m_popup = Instantiate(GetObject("TeamNameEditPopup") as GameObject, popupRoot);
			var teamNamePopup = m_popup.GetComponent<TeamNameEditPopup>();
			teamNamePopup.SetDoneCallBack(delegate
			{
				SEManager.Play ("se101");
				m_oldTeamName = m_teamData.Name;
				m_teamData.Name = teamNamePopup.EnterName;
				StartCoroutine(SendRequest());
			});
			teamNamePopup.SetDefaultName(m_teamData.Name);
		});

		//デッキ選択
		GetComponentFromName<Button>("@TeamLeft").onClick.AddListener(delegate
		{
			SelectTeamPrev ();
		});
		GetComponentFromName<Button>("@TeamRight").onClick.AddListener(delegate
		{
			SelectTeamNext ();
		});

		//@Single@Multiの値を変更すると、EditTypeを切り替える。
		GetComponentFromName<Toggle>("@Single").onValueChanged.AddListener((isOn)=>
		{
			// Switching the toggle on calls SelectEditType without forcing, so it does nothing if
			// that type is already active.
			if(isOn) SelectEditType(TeamEdit.EditType.Normal, false);
		});
		GetComponentFromName<Toggle>("@Multi").onValueChanged.AddListener((isOn)=>
		{
			if(isOn) SelectEditType(TeamEdit.EditType.Multi, false);
		});

		switch(m_editType)
		{//エディットタイプごとの表示を規定
			case (int)EditType.Normal:
			{
				GetComponentFromName<Toggle>("HomeView").gameObject.SetActive(true);
				if(m_deckCharacterInfo.ContainsKey(2)) m_deckCharacterInfo[2].gameObject.SetActive(true);
				if(m_deckCharacterInfo.ContainsKey(3)) m_deckCharacterInfo[3].gameObject.SetActive(true);
				GetComponentFromName<RectTransform>("@Multi_on").gameObject.SetActive(false);
				// Setting isOn here fires the listener above, but m_editType already equals
				// Normal, so SelectEditType returns at once; the same holds for Multi below.
				GetComponentFromName<Toggle>("@Single").isOn = true;
				GetComponentFromName<Toggle>("@Multi").isOn = false;
				foreach(var deckCharacter in m_deckCharacterInfo)
				{
					DeckCharacterInfo info = deckCharacter.Value;
					info.SetActiveRelationBtn(true);
				}
				break;
			}
			case (int)EditType.Multi:
			{
				GetComponentFromName<Toggle>("HomeView").gameObject.SetActive(false);
				if(m_deckCharacterInfo.ContainsKey(2)) m_deckCharacterInfo[2].gameObject.SetActive(false);
				if(m_deckCharacterInfo.ContainsKey(3)) m_deckCharacterInfo[3].gameObject.SetActive(false);
				GetComponentFromName<RectTransform>("@Multi_on").gameObject.SetActive(true);
				GetComponentFromName<Toggle>("@Single").isOn = false;
				GetComponentFromName<Toggle>("@Multi").isOn = true;
				foreach(var deckCharacter in m_deckCharacterInfo)
				{
					DeckCharacterInfo info = deckCharacter.Value;
					info.SetActiveRelationBtn(false);
				}
				break;
			}
		}
		// Registered after the isOn setup so that setup does not trigger it. It only sends
		// ExecMainAPI when the team is not already main, so ReLoadUI forcing isOn to true for the
		// main team sends nothing.
		GetComponentFromName<Toggle>("HomeView").onValueChanged.AddListener((isOn) =>
		{
			if (isOn && !m_teamData.IsMain)
			{
				SEManager.Play ("se101");
				GetComponentFromName<Toggle>("HomeView").interactable = false;
				StartCoroutine(ExecMainAPI());
			}
		});
		if(m_editType == (int)EditType.Multi)
			GetComponentFromName<Toggle>("HomeView").gameObject.SetActive(false);

		//フッター
		GetComponentFromName<Button>("@Left").onClick.AddListener(() =>
		{
			SelectPositionPrev();
		});
		GetComponentFromName<Button>("@Right").onClick.AddListener(() =>
		{

			SelectPositionNext();
		});
		GetComponentFromName<Button>("@Back").onClick.AddListener(() =>
		{
			SEManager.Play ("se102");
			if(m_isFromQuest)
			{
				SceneLoader.Unload<SceneLoader_TeamEdit>();
				if(m_callback != null) m_callback();
			}else if(m_isCharacterList){
                SceneLoader_CharacterList.Load();
            }else
			    SceneLoader_Deck.Load();
		});
		GetComponentFromName<ButtonEx>("@Auto").AddOnClickAction(() =>
		{
			SEManager.Play ("se101");
			m_popup = Instantiate(GetObject("PopupAutoSelectTeam") as GameObject, popupRoot);
			m_popup.GetComponent<PopupAutoSelectTeam>().Init(m_editType, AutoSelectCallBack);
		});

		// Hides all three selection cursors and then shows the one for the starting slot from the
		// loader.
		GetComponentFromName<Animation>("CheckCursor_@Chara_01").gameObject.SetActive(false);
		GetComponentFromName<Animation>("CheckCursor_@Chara_02").gameObject.SetActive(false);
		GetComponentFromName<Animation>("CheckCursor_@Chara_03").gameObject.SetActive(false);
		GetComponentFromName<Animation>("CheckCursor_@Chara_0" + m_selectPosition).gameObject.SetActive(true);
		// When opened from a quest, team paging, renaming, the home toggle and the footer are
		// hidden, leaving only slot editing.
		if(m_isFromQuest)
		{
			GetComponentFromName<RectTransform>("TitleBar").gameObject.SetActive(false);
			GetComponentFromName<Toggle>("HomeView").gameObject.SetActive(false);
			GetComponentFromName<RectTransform>("@Multi_on").gameObject.SetActive(false);

			if(m_editType == (int)EditType.Multi)
			{
				GetComponentFromName<RectTransform>("@Multi_on").gameObject.SetActive(true);
			}

			GetComponentFromName<Toggle>("@Single").isOn = false;
			GetComponentFromName<Toggle>("@Multi").isOn = false;

			GetComponentFromName<Button>("@TeamNameEdit").gameObject.SetActive(false);

			GetComponentFromName<Button>("@TeamLeft").gameObject.SetActive(false);
			GetComponentFromName<Button>("@TeamRight").gameObject.SetActive(false);
			GetComponentFromName<ToggleGroup>("@MarkerToggle").gameObject.SetActive(false);

			//フッターを消す
			GetComponentFromName<RectTransform>("footer_Panel").gameObject.SetActive(false);
		}

		//ダミースクロールビューにアイテムを自由に追加
		m_deckStatusInfo = new Dictionary<int, DeckStatusInfo>();
		var eRootTransform = GetComponentFromName<Transform>("@DeckStatusInfoRoot");
		// One DeckStatusInfo prefab per slot under the root; SelectPosition later hides every
		// child and shows only the selected slot's panel.
		for (int i = 1; i < 4; ++i) {
			GameObject go = InstantiatePrefab(eRootTransform.gameObject, "DeckStatusInfo");
			DeckStatusInfo info = go.GetComponent<DeckStatusInfo>();
			m_deckStatusInfo[i] = info;
		}

		// Team load with no character slide-in, the panel in-animation on, and no select sound.
		SelectTeam(m_teamNo, 0, true, false);
        StartEventBonusView();

		yield return FadeManager.FadeIn ();

		// Bonus value animations start only after the fade-in has finished.
		StartEventBonusValueAnimation();

		//未クリアであればチュートリアルを流す
		if(!TutorialManager.IsClear(HERO.Tutorial.TeamEdit))
		{
			TutorialManager.Play(HERO.Tutorial.TeamEdit, null);
		}
	}

	/// <summary>
	/// 選択するスロットを指定する
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="forceUpdate">同じpositionを指定された時も各種チェックを通常時と同様に実行する</param>
	private void SelectPosition(int position, bool forceUpdate = false, bool isSoundSE = true)
	{
		// Only slots 1 to 3 are accepted. GetPrevPosition and GetNextPosition return 0 at the
		// ends, and that value stops here.
		if(position < 1) return;
		if(position >= 4) return;

		var myPosition = position;

		if(forceUpdate || m_selectPosition != myPosition)
		{
			// The info tab open on the old slot's panel is carried over to the new slot's panel.
			DeckStatusInfo.InfoTab tab = m_deckStatusInfo[m_selectPosition].CurrentInfoTab;
			if(isSoundSE) SEManager.Play("se105");
			m_selectPosition = myPosition;
			for (int i = 1; i < 4; ++i) 
			{
				this.GetComponentFromName<Animation>("CheckCursor_@Chara_0" + i).gameObject.SetActive(false);
			}
			this.GetComponentFromName<Animation>("CheckCursor_@Chara_0" + m_selectPosition).gameObject.SetActive(true);
			
			ReLoadUI();

			//PF_お知らせ外し_フッター部分「◀ ▶」ボタン タップ時
			if(m_editType == (int)EditType.Normal)
			{
				// In Normal the arrows show only if the neighbouring slot holds a model. For
				// example, from slot 1, Left leads to slot 2 and Right to slot 3.
				this.GetComponentFromName<Button>("@Left").gameObject.SetActive(IsEquipModel(GetPrevPosition()));
				this.GetComponentFromName<Button>("@Right").gameObject.SetActive(IsEquipModel(GetNextPosition()));
			}
			else
			{
				//デッキ編集では常にLeft,Rightを非アクティブにする
				this.GetComponentFromName<Button>("@Left").gameObject.SetActive(false);
				this.GetComponentFromName<Button>("@Right").gameObject.SetActive(false);
			}
			
			foreach (Transform trans in GetComponentFromName<Transform>("@DeckStatusInfoRoot"))
			{
				trans.gameObject.SetActive(false);
			}
			if(m_deckStatusInfo.ContainsKey(myPosition))
			{
				m_deckStatusInfo[myPosition].gameObject.SetActive(true);
			}
			// The captured tab from the previous slot is applied to the new slot's panel.
			m_deckStatusInfo[myPosition].CurrentInfoTab = tab;
		}
	}
	/// <summary>
	/// 次のスロットを選択する
	/// </summary>
	private void SelectPositionNext()
	{
		SelectPosition(GetNextPosition(), false);
	}
	/// <summary>
	/// 前のスロットを選択する
	/// </summary>
	private void SelectPositionPrev()
	{
		SelectPosition(GetPrevPosition(), false);
	}

	/// <summary>
	/// Swaps the layout between one and three slots, resets selection to slot 1 and reloads the
	/// team for the new type, since team data is fetched per type. Only slots that hold a character
	/// play the slide-in.
	/// </summary>
	private void SelectEditType(EditType editType, bool forceUpdate)
	{
		if(!forceUpdate && m_editType == (int)editType) return;
		m_editType = (int)editType;
		switch(editType)
		{
			case EditType.Normal:
			{
				GetComponentFromName<Toggle>("HomeView").gameObject.SetActive(true);
				if(m_deckCharacterInfo.ContainsKey(2)) m_deckCharacterInfo[2].gameObject.SetActive(true);
				if(m_deckCharacterInfo.ContainsKey(3)) m_deckCharacterInfo[3].gameObject.SetActive(true);
				GetComponentFromName<RectTransform>("@Multi_on").gameObject.SetActive(false);
				foreach(var deckCharacter in m_deckCharacterInfo)
				{
					DeckCharacterInfo info = deckCharacter.Value;
					info.SetActiveRelationBtn(true);
				}
				break;
			}
			case EditType.Multi:
			{
				GetComponentFromName<Toggle>("HomeView").gameObject.SetActive(false);
				if(m_deckCharacterInfo.ContainsKey(2)) m_deckCharacterInfo[2].gameObject.SetActive(false);
				if(m_deckCharacterInfo.ContainsKey(3)) m_deckCharacterInfo[3].gameObject.SetActive(false);
				GetComponentFromName<RectTransform>("@Multi_on").gameObject.SetActive(true);
				foreach(var deckCharacter in m_deckCharacterInfo)
				{
					DeckCharacterInfo info = deckCharacter.Value;
					info.SetActiveRelationBtn(false);
				}
				break;
			}
		}
		// Forced so the cursor, arrows and panel refresh even if slot 1 was already selected.
		SelectPosition(1, true);
		LoadTeam(m_teamNo);

		var animationName = "Deck_TeamChangeL_in";
		if(editType == EditType.Multi) animationName = "Deck_TeamChangeR_in";
		for(int i=1; i<4; i++)
		{
			if(m_teamData.GetCharacterDataFromPosition(i) == null) continue;
			var chara = GetComponentFromName<Animation>("@Chara_" + i.ToString("d2"));
			chara.Play(animationName);
		}

		if(editType == EditType.Multi && !TutorialManager.IsClear(HERO.Tutorial.TeamEditMulti))
		{
			TutorialManager.Play(HERO.Tutorial.TeamEditMulti, null);
		}

		// After the reset the selected slot is 1, which is below the panel count of 3, so the
		// in-animation plays.
		if(m_deckStatusInfo != null && m_selectPosition < m_deckStatusInfo.Count)
		{//スロットの選択枠アニメーション
			m_deckStatusInfo[m_selectPosition].PlayInAnimation();
		}
	}

	/// <summary>
	/// 選択するチームを指定する
	/// </summary>
	/// <param name="teamIndex">Team index.</param>
	/// <param name="charaInAnimation">なし、左、右</param>
	/// <param name="deckInAnim">スロットの選択枠アニメーションを再生する。（アニメーションが演出に不要な場合はこれを解除）</param>
	private void SelectTeam(int teamIndex, int charaInAnimation, bool deckInAnim, bool isSoundSE = true)
	{
		// Loads the team, then forces slot 1. charaInAnimation 0 plays nothing, 1 plays the L
		// slide-in on every slot, and 2 plays the R slide-in.
		m_teamNo = teamIndex;

		LoadTeam(m_teamNo);
		SelectPosition(1, true, isSoundSE);

		if(0 != charaInAnimation)
		{
			var animationName = "Deck_TeamChangeL_in";
			if(2 == charaInAnimation) animationName = "Deck_TeamChangeR_in";
			for(int i=1; i<4; i++)
			{
				var chara = GetComponentFromName<Animation>("@Chara_" + i.ToString("d2"));
				chara.Play(animationName);
			}
		}
		if(deckInAnim && m_deckStatusInfo != null && m_selectPosition < m_deckStatusInfo.Count)
		{//スロットの選択枠アニメーション
			m_deckStatusInfo[m_selectPosition].PlayInAnimation();
		}
	}

	/// <summary>
	/// 選択するチームを加減算する
	/// </summary>
	private void SelectTeamNext()
	{
		// Wraps 5 to 1 and plays the L slide-in.
		var next = m_teamNo+1;
		if(next >= 6) next = 1;
		SelectTeam(next, 1, true);
	}
	/// <summary>
	/// 選択するチームを加減算する
	/// </summary>
	private void SelectTeamPrev()
	{
		// Wraps 1 to 5 and plays the R slide-in.
		var next = m_teamNo-1;
		if(next < 1) next = 5;
		SelectTeam(next, 2, true);
	}

	/// <summary>
	/// The order matters: the team data must be fetched before m_equips is rebuilt from it, and
	/// both must happen before the images and labels read them.
	/// </summary>
	private void LoadTeam(int teamNo)
	{
		m_teamNo = teamNo;

		ChangeMarkerToggle();
		SetTeamDataInfo(m_teamNo, m_editType);

		CreateEquipData(m_editType);

		SetCharacterImage(m_teamData);

		ReLoadUI();

	}

	private void ChangeMarkerToggle()
	{
		GetComponentFromName<ToggleGroup>("@MarkerToggle").SetAllTogglesOff();
		GetComponentFromName<Toggle>("@Team" + m_teamNo).isOn = true;
	}


	/// <summary>
	/// Looks up the team for the number and edit type and re-initialises every status panel with
	/// it. The attribute button on a panel opens the energy-equip scene for that panel's slot.
	/// </summary>
	private void SetTeamDataInfo(int teamNo, int type)
	{
		m_teamData = HERO.Net.HERONetwork.TeamInfo.GetDataFromTeamNo(teamNo, type);

		//エラー処理
		if(m_teamData == null)
		{
			// A missing team shows an OK popup whose button reloads through SceneLoader_Reboot.
			PopupOK poup = PopupManager.Create<PopupOK>("PopupOK");
			poup.Init(
				"チームデータの取得に失敗しました。\nタイトルに戻ります。",
				delegate
				{
					SceneLoader_Reboot.Load();
				});
		}

        foreach (KeyValuePair<int, DeckStatusInfo> pair in m_deckStatusInfo)
		{
            DeckStatusInfo info = pair.Value;
			info.Init(pair.Key, m_teamData, m_selectPosition == pair.Key ? true : false ,ShowEnergySelectPopup, 
			()=> {//属性ボタン　
				LoadSceneEnergyEquip(info.Position);
			});
		}
		//キャラが選択されていない場合、空いているところを選択
		if(!m_deckStatusInfo[m_selectPosition].IsSetCharacter)
		{
			// If the selected slot has no character, selection falls back to slot 1 with no sound
			// and no forced refresh.
			SelectPosition(1, false, false);
		}
	}

	/// <summary>
	/// In quest mode the quest flag and callback are passed on and this scene unloads itself;
	/// otherwise only team, slot and type are passed.
	/// </summary>
	private void LoadSceneEnergyEquip(int position)
	{
		SEManager.Play ("se101");
		m_selectPosition = position;
		//遷移パラメータ設定
		if (m_isFromQuest)
		{
			SceneLoader_EnergyEquip.Load(m_teamNo, m_selectPosition, m_editType, m_isFromQuest, m_callback);
			
			//自分をアンロードする
			SceneLoader.Unload<SceneLoader_TeamEdit>();
		}else{
			SceneLoader_EnergyEquip.Load(m_teamNo, m_selectPosition, m_editType);
		}
		//エナジー付け替えへ
	}
	private void ShowGenusChange ()
	{
		GameObject popup = Instantiate(GetObject("PopupGenusChange") as GameObject, popupRoot) as GameObject;
		// The popup is seeded with the selected slot's equip data. The chosen attribute is written
		// into that slot's request entry and sent as-is.
		popup.GetComponent<PopupGenusChange>().Init(m_teamData.GetEquipDataFromPosition(m_selectPosition));
		popup.GetComponent<PopupGenusChange>().SetCallBack((attr) =>
		{
            m_equips[m_selectPosition-1].attr = attr;
			StartCoroutine(SendRequest());
		});
	}
	
	/// <summary>
	/// The chosen attribute is stored first and SetEquipData then rechecks it against the chosen
	/// energies; the result is sent.
	/// </summary>
	private void ShowEnergySelectPopup(int skillIndex)
	{
		SEManager.Play ("se101");
		GameObject popup = null;
		popup = Instantiate(GetObject("EnergySelectPopup") as GameObject, popupRoot) as GameObject;
		popup.GetComponent<EnergySelectPopup>().Init(m_teamData, m_selectPosition, skillIndex, upGradeColor, downGradeColor);
		popup.GetComponent<EnergySelectPopup>().SetCallback((attr, energyIDs)=>
		{
			SetAttr (attr);
			SetEquipData(energyIDs);

			StartCoroutine(SendRequest());
		});
	}

	/// <summary>
	/// データ送信用ロジック
	/// </summary>
	/// <param name="type">Type.</param>
	private void CreateEquipData(int type)
	{
		// Converts m_teamData into request entries. EnergyIDList is keyed from 1, so key k+1 goes
		// to energy index k (ten entries, keys 1 to 10).
		if(type == (int)EditType.Normal)
		{
			m_equips = new HERO.Net.ReqTeamBuild.Equip[3];

			//スロット分ループ
			for (int i = 1; i < 4; ++i)
			{
				HERO.Net.ReqTeamBuild.Equip equip = new HERO.Net.ReqTeamBuild.Equip();
				if(m_teamData.GetEquipDataFromPosition(i) != null)
				{
					var equipData = m_teamData.GetEquipDataFromPosition(i);
					equip.model_id = equipData.ModelID;
					equip.position = equipData.Position;
					equip.attr = equipData.Attr;
					for (int k = 0; k < 10; ++k)
					{
						equip.SetEnergyID(k, equipData.EnergyIDList[k+1]);	
					} 
				}
				else
				{
					// An empty slot still gets an entry carrying its position, so the array always
					// has three entries in Normal.
					equip.position = i;
				}
				m_equips[i-1] = equip;
			}
		}
		else
		{
			// Multi sends only slot 1. When slot 1 is empty the entry is left as constructed.
			m_equips = new HERO.Net.ReqTeamBuild.Equip[1];
			HERO.Net.ReqTeamBuild.Equip equip = new HERO.Net.ReqTeamBuild.Equip();
			if(m_teamData.GetEquipDataFromPosition(1) != null)
			{
				var equipData = m_teamData.GetEquipDataFromPosition(1);
				equip.model_id = equipData.ModelID;
				equip.position = equipData.Position;
				equip.attr = equipData.Attr;
				for (int k = 0; k < 10; ++k)
				{
					equip.SetEnergyID(k, equipData.EnergyIDList[k+1]);	
				} 
			}
			m_equips[0] = equip;
		}
	}
	
	private void SetCharacterImage (HERO.TeamData teamData)
	{
		if(teamData.CharacterList.Count == 0) return;
		foreach(var deckCharacter in m_deckCharacterInfo)
		{
			DeckCharacterInfo info = deckCharacter.Value;
			
			// Each slot gets its character, or null when the position is empty. The second
			// argument is whether the model list holds more than one entry.
			info.SetCharacter(m_teamData.GetCharacterDataFromPosition(info.Position), HERO.Net.HERONetwork.ModelInfo.ModelList.Count > 1);
		}
	}
	
	private void ReLoadUI()
	{
		GetComponentFromName<Text>("@TeamName").text = m_teamData.Name;
		GetComponentFromName<Text>("@TeamNo"). text = m_teamData.TeamNo.ToString();
		GetComponentFromName<Text>("@TeamLv").text = m_teamData.TeamLevel.ToString();
		
		//@HomeViewスイッチ
		GetComponentFromName<Toggle>("HomeView").isOn = false;
		// Reset first so a team that is not main shows the toggle off and tappable.
		GetComponentFromName<Toggle>("HomeView").interactable = true;
		
		// For the main team in Normal the toggle is shown on and locked; Multi always leaves it
		// off.
		if(m_editType == (int)EditType.Normal && m_teamData.IsMain)
		{
			GetComponentFromName<Toggle>("HomeView").isOn = true;
			GetComponentFromName<Toggle>("HomeView").interactable = false;
		}
		
	}

	//-----------------------------------------
	//ポップアップ関係
	//-----------------------------------------

	private void ShowCharacterSelectPopUp(int position)
	{
		// Only one character picker at a time; a previous popup counts until a successful request
		// destroys it.
		if(m_popup != null) return;

		m_changePosition = position;
		m_popup = Instantiate(GetObject("CharacterSelectPopup") as GameObject, popupRoot);

		CharacterSelectPopup charaSelectPopup = m_popup.GetComponent<CharacterSelectPopup>();
		charaSelectPopup.Init();
		charaSelectPopup.SetTeamInfo(m_teamNo, m_editType, m_changePosition);
		charaSelectPopup.SetCallBacks((selectModel) =>
		{
			SetCharacterModel(selectModel);
		});

		// The picker is given the model numbers already in the team and, if the slot is filled,
		// its current model.
		var modelList = new List<int>();
		foreach(HERO.CharacterData chara in m_teamData.CharacterList)
			modelList.Add(chara.ModelData.ModelCN);

		var currentModel = (m_teamData.GetCharacterDataFromPosition(position) == null) ? null : m_teamData.GetCharacterDataFromPosition(position).ModelData;
		if(currentModel != null)
			charaSelectPopup.SetSelectedModel(currentModel, true);
		
		charaSelectPopup.SetTeamModels(modelList);
	}

	//-----------------------------------------
	//コールバック
	//-----------------------------------------

	public void OnValueChanged(Toggle t)
	{
		// Toggle names are parsed as team numbers. The name "99" is ignored and a toggle turning
		// off does nothing.
		if (t.name == "99") return;
		if(t.isOn) LoadTeam(int.Parse(t.name));
	}

	/// <summary>
	/// キャラクターセレクトポップアップでのキャラクター入れ替え
	/// </summary>
	/// <param name="model">Model.</param>
	private void SetCharacterModel(HERO.ModelData model)
	{
		//nullの場合、はずす
		if(model == null)
		{
			// Choosing null in the picker means clearing the slot.
			RemoveCharacterModel(m_changePosition);
			return;
		}

		//同キャラチェック
		foreach(KeyValuePair<int, DeckCharacterInfo> pair in m_deckCharacterInfo)
		{
			// Other slots are checked for the same character with a different model; that is
			// refused. The same model is allowed and is handled as a swap below.
			DeckCharacterInfo info = pair.Value;
			if(info.Position == m_changePosition) continue;

			HERO.CharacterData data = info.CharacterData;
			if(data == null) continue;

			HERO.ModelData modelData = data.ModelData;
			if(modelData == null) continue;

			int charaCN = (int)data.CharacterCN;
			int modelCN = data.ModelData.ModelCN;
			if(charaCN == model.CharacterCN && modelCN != model.ModelCN)
			{
				SEManager.Play ("se103");
				var popup = PopupManager.Create<PopupOK>("PopupOK");
				popup.Init("同じキャラクターは設定できません!", null);
				return;
			}
		}

		// If the chosen model is already in the team, the two entries trade position values
		// instead of the model being placed twice.
		foreach(HERO.Net.ReqTeamBuild.Equip e in m_equips)
		{
			//キャラがかぶったので、入れ替えるだけ
			if(model.ModelID == e.model_id)
			{
				//リーダーをはずさせない
				for(int i=0; i<m_equips.Length; ++i)
				{
					// Refuses to move the leader out of slot 1 into an empty slot, since slot 1
					// would be left with no model.
					if(e.position == 1 && m_equips[m_changePosition-1].model_id == 0)
					{
						SEManager.Play ("se103");
						var popup = PopupManager.Create<PopupOK>("PopupOK");
						popup.Init("リーダーははずせません!", null);
						return;
					}
				}

				// Makes m_selectPosition equal m_changePosition, so the index below addresses the
				// target slot's entry.
				SelectPosition(m_changePosition, false, false);

				// Only the position fields are swapped, not the array order. For example, moving
				// the model at position 2 into slot 3 gives that entry position 3 and gives slot
				// 3's entry position 2.
				var tempPosition = e.position;
				e.position = m_changePosition;
				m_equips[m_selectPosition-1].position = tempPosition;

				// キャラクター ボイス出力
				CharacterVoice.Play(CharacterVoice.Voice.deck_in, model.CharacterCN);

				StartCoroutine(SendRequest());
				return;//処理終了
			}
		}

		// New model in the target slot: only model_id changes, then its energies are trimmed to
		// what the model can equip.
		SelectPosition(m_changePosition, false, false);
		m_equips[m_selectPosition-1].model_id = model.ModelID;
		CheckEquipMax(m_selectPosition, model.EquipMax); 

		// キャラクター ボイス出力
		CharacterVoice.Play(CharacterVoice.Voice.deck_in, model.CharacterCN);

		StartCoroutine(SendRequest());
	}
	
	/// <summary>
	/// Rebuilds a slot's energy IDs from its current equip data, keeping only keys 1 to equip_max
	/// that appear in both the ID and energy lists. For example, with equip_max 3 and energies at
	/// keys 1 to 5, keys 1 to 3 land at indexes 0 to 2. If the slot has no equip data, its energies
	/// stay cleared and its attribute is left unchanged.
	/// </summary>
	private void CheckEquipMax(int pos, int equip_max)
	{
		int index = pos - 1;
		HERO.EquipData equip = m_teamData.GetEquipDataFromPosition(pos);
		m_equips[index].ClearEnergy();//空に
		if(equip == null) return;

		List<HERO.EnergyData> l = new List<HERO.EnergyData>();
		
		for(int i=1; i<=equip_max; ++i)
		{
			if(equip.EnergyIDList.ContainsKey(i) && equip.EnergyList.ContainsKey(i))
			{
				m_equips[index].SetEnergyID(i-1, equip.EnergyIDList[i]);
				l.Add(equip.EnergyList[i]);
			}
		}
		
		// The attribute is rechecked against the energies that remain.
		m_equips[index].attr = GetAttr(l, m_equips[index].attr);
	}
	
	/// <summary>
	/// Returns 0 when there are no non-null energies. The current attribute is kept if any energy
	/// has it. Otherwise the most frequent attribute is returned, and on a tie the first one the
	/// dictionary yields wins. For example, attributes [2, 2, 3] with active 1 give 2; with active
	/// 3 they give 3.
	/// </summary>
	private int GetAttr(List<HERO.EnergyData> energyList, int activeAttr)
	{
		Dictionary<int, int> attrCount = new Dictionary<int, int>();
		foreach(HERO.EnergyData energy in energyList)
		{
			if(energy == null) continue;
			if(attrCount.ContainsKey((int)energy.Attr)) attrCount[(int)energy.Attr]++;
			else attrCount[(int)energy.Attr] = 1;
		}

		if(attrCount.Count == 0) return 0;
		if(attrCount.ContainsKey(activeAttr)) return activeAttr;
		int attr = 0;
		int max = 0;
		foreach(KeyValuePair<int, int> pair in attrCount)
		{
			if(pair.Value > max)
			{
				max = pair.Value;
				attr = pair.Key;
			}
		}
		return attr;
	}
	
	private void SetAttr(int attr)
	{
		// Writes to the selected slot's entry; index is position minus 1.
		int index = m_selectPosition - 1;
		m_equips[index].attr = attr;
	}
	
	/// <summary>
	/// Copies the first EquipMax IDs from the popup into the selected slot and recalculates the
	/// attribute from the energies they resolve to.
	/// </summary>
	private void SetEquipData(int[] energyIDs)
	{
		HERO.CharacterData charaData = m_teamData.GetCharacterDataFromPosition(m_selectPosition);
		int index = m_selectPosition - 1;
		var energyList = new List<HERO.EnergyData>();
		for(int i = 0; i < charaData.ModelData.EquipMax; ++i)
		{
			m_equips[index].SetEnergyID(i, energyIDs[i]);
			energyList.Add(HERO.Net.HERONetwork.EnergyInfo.GetDataFromID(energyIDs[i]));
		}
		m_equips[index].attr = GetAttr(energyList, m_equips[index].attr);
	}
	
	private void RemoveCharacterModel(int position)
	{
		// Slot 1 holds the leader and cannot be emptied.
		if (position == 1)
		{
			SEManager.Play ("se103");
			var popup = PopupManager.Create<PopupOK>("PopupOK");
			popup.Init("リーダーははずせません!", null);

			return;//リーダーははずさせない
		}
		
		// An already-empty slot sends nothing.
		if(m_equips[position-1].model_id == 0) return;//空なら処理しない
		SEManager.Play ("se101");
		// Re-enables the slot button's Image before clearing the model.
		GetComponentFromName<Button>("@Chara_0" + position).GetComponent<Image>().enabled = true;
		
		m_equips[position-1].model_id = 0;
		SelectPosition(position, false, false);
		
		StartCoroutine(SendRequest());
	}

	/// <summary>
	/// Takes the popup's entries as the whole payload, forces a refresh of the current slot, and
	/// sends.
	/// </summary>
	private void AutoSelectCallBack(HERO.Net.ReqTeamBuild.Equip[] equips)
	{
		m_equips = equips;
		SelectPosition(m_selectPosition, true, false);
		StartCoroutine(SendRequest());
	}

	//-----------------------------------------
	//API
	//-----------------------------------------
	private IEnumerator SendRequest()
	{
		// If a request or main change is already blocking taps, this call is dropped rather than
		// queued.
		if(TapBlockManager.IsEnabled) yield break;

		TapBlockManager.IsEnabled = true;

		yield return StartCoroutine(ExecAPI());

		TapBlockManager.IsEnabled = false;

		//キャラクターが何もついていない場合、空のデッキを選ぶことになるので、リーダーを選択する
		if(m_teamData.GetEquipDataFromPosition(m_selectPosition) == null || m_teamData.GetEquipDataFromPosition(m_selectPosition).ModelID == 0)
		{
			// If the edit left the selected slot empty, selection moves back to slot 1.
			SelectPosition(1, false);
		}
		// Rebuilds m_equips from the refreshed m_teamData, so local edits do not carry over into
		// the next request.
		LoadTeam(m_teamNo);

		StartEventBonusView();
	}

	/// <summary>
	/// Sends the current team's type, number, name and the m_equips entries, then polls
	/// NetworkManager.IsExec until the call ends. The finish callback already refreshed the team
	/// and panels.
	/// </summary>
	private IEnumerator ExecAPI()
	{
		bool isError = false;
		HERO.Net.ReqTeamBuild api = new HERO.Net.ReqTeamBuild();
		api.type = m_teamData.TeamType;
		api.team_no = m_teamData.TeamNo;
		api.name = m_teamData.Name;
		api.equip = m_equips;
		// Success destroys every popup under popupRoot; failure restores the previous name. Both
		// paths then reload the team data.
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
			if(!isError)
			{
				foreach(Transform child in popupRoot)
				{
					Destroy(child.gameObject);
				}
			}
			else
			{
				m_teamData.Name = m_oldTeamName;
			}
			SetTeamDataInfo(m_teamNo, m_editType);
		};
		HERO.Net.NetworkManager.ConnectBy(api);
		
		while(HERO.Net.NetworkManager.IsExec){yield return null;}
		yield return !isError;
	}

	/// <summary>
	/// Asks the server to make the current team the main one. Taps stay blocked until the finish
	/// callback runs.
	/// </summary>
	private IEnumerator ExecMainAPI()
	{
		if(TapBlockManager.IsEnabled) yield break;

		TapBlockManager.IsEnabled = true;

		bool isError = false;
		HERO.Net.ReqTeamMain api = new HERO.Net.ReqTeamMain();
		api.type = m_teamData.TeamType;
		api.team_no = m_teamData.TeamNo;
		api.OnFinishEvent += (bool bError) =>
		{
			isError = bError;
			TapBlockManager.IsEnabled = false;
		};
		HERO.Net.NetworkManager.ConnectBy(api);
		
		while(HERO.Net.NetworkManager.IsExec){yield return null;}
		yield return !isError;
	}

	private int GetPrevPosition()
	{
		// Indexed by slot: 1 goes to 2, 3 goes to 1, and 2 goes to 0, meaning there is no previous
		// slot. Together with GetNextPosition this walks the order 2, 1, 3.
		int[] posList = new int[]{0, 2, 0, 1};
		int position = 0;
		if(m_selectPosition < posList.Length) position = posList[m_selectPosition];
		return position;
	}

	private int GetNextPosition()
	{
		// Indexed by slot: 2 goes to 1, 1 goes to 3, and 3 goes to 0, meaning there is no next
		// slot.
		int[] posList = new int[]{0, 3, 1, 0};
		int position = 0;
		if(m_selectPosition < posList.Length) position = posList[m_selectPosition];
		return position;
	}

	private bool IsEquipModel(int position)
	{
		int index = position-1;

		if(index < 0) return false;
		// Positions outside the request array count as empty, which happens for any position above
		// 1 in Multi.
		if(index >= m_equips.Length) return false;

		return (m_equips[index].model_id == 0) ? false : true;
	}

	#region イベントボーナス表示

	/// <summary>
	/// Turns the bonus value animation on or off on every status panel.
	/// </summary>
	public void SetActiveEventBonusValueAnimation(bool active)
	{
		if(active)
			StartEventBonusValueAnimation();
		else
			StopEventBonusValueAnimation();
	}

	private void StartEventBonusValueAnimation()
	{
		foreach(var info in m_deckStatusInfo)
		{
			var deckStatusInfo = info.Value;
			if(deckStatusInfo != null)
				deckStatusInfo.StartEventBonusValueAnimation();
		}
	}

	private void StopEventBonusValueAnimation()
	{
		foreach(var info in m_deckStatusInfo)
		{
			var deckStatusInfo = info.Value;
			if(deckStatusInfo != null)
				deckStatusInfo.StopEventBonusValueAnimation();
		}
	}
				
	/// <summary>
	/// Does nothing when there is no event bonus list. Otherwise it stops the current per-slot
	/// views and starts a fresh coroutine for each of slots 1 to 3.
	/// </summary>
	public void StartEventBonusView()
	{
		var eventBonusList = HERO.EventBonusGetter.GetEventBonusEnergyList();
		if(eventBonusList == null) return;

		if(m_eventBonusViewCoroutine == null)
			m_eventBonusViewCoroutine = new Dictionary<int, Coroutine>();

		StopEventBonusView();
		
		for (int i = 1; i < 4; ++i)
		{
			m_eventBonusViewCoroutine[i] = StartCoroutine(UpdateBonusFromCharacter_IE(eventBonusList, i));
		}
	}
	
	public void StopEventBonusView()
	{
		// Stops each per-slot coroutine and clears every slot's bonus display straight away.
		if(m_eventBonusViewCoroutine == null) return;

		foreach(var coroutine in m_eventBonusViewCoroutine)
		{
			if(coroutine.Value != null)
				StopCoroutine(coroutine.Value);
		}
		
		// ※Destroyを即時実行しないとFadeOutが1テンポ遅れてアニメーションが真っ白になるのを防ぐ。
		
		for(int i=1; i<4; i++)
		{
			var deckCharaInfo = GetComponentFromName<DeckCharacterInfo>("@Chara_" + i.ToString("d2"));
			deckCharaInfo.DestroyEventBonus();
		}
	}

	/// <summary>
	/// Sums BonusRate per BonusType over the slot's event-bonus energies. For example, two entries
	/// of one type with rates 10 and 5 give 15. A slot with no matches exits without touching its
	/// display.
	/// </summary>
	private IEnumerator UpdateBonusFromCharacter_IE(System.Collections.Generic.List<HERO.EventBonusData> eventBonusList, int position)
	{
		Dictionary<HERO.EventBonusType, int> bonusRateDic = new Dictionary<HERO.EventBonusType, int>();

		if(eventBonusList != null && eventBonusList.Count > 0)
		{
			var eventEquipList = m_teamData.GetEventBonusEnergyList(position, eventBonusList);
			if(eventEquipList != null && eventEquipList.Count > 0)
			{
				foreach(var eventEquip in eventEquipList)
				{
					if(bonusRateDic.ContainsKey(eventEquip.BonusType) == false)
						bonusRateDic.Add(eventEquip.BonusType, 0);
					bonusRateDic[eventEquip.BonusType] += eventEquip.BonusRate;
				}
			}
		}
        
		if(bonusRateDic.Count == 0) yield break;

		var deckCharaInfo = GetComponentFromName<DeckCharacterInfo>("@Chara_" + position.ToString("d2"));
		yield return deckCharaInfo.UpdateEventBonus_IE(bonusRateDic);
	}

	#endregion
}
