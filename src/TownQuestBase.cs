/*
 * Drives a town quest screen: it shows a quest's details, lets the player step through their decks
 * of one team type, and starts the stage after a stamina check and a check on reward items that
 * would pass their holding limit. Init runs first and builds the view from the first quest, then
 * InitDeckChoiseView fills m_teamGameObjList, whose entry at m_selectDeckIndex is the visible
 * deck. UpdateDeck, DeckEdit and OnTapNext each reread the selected team and character from that
 * entry before using them. Subclasses change the deck prefab and the team type through the two
 * virtual getters at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// 町クエスト画面基底クラス.
/// UITrans.prefabの代わりに、Assets/_G/Prefabs/UI/Town/Quest/@QuestUITrans.prefabをpopupPrefabListに登録する必要がある。
/// </summary>
public class TownQuestBase : UIBase
{
	//////////////////////
	// メンバー変数

	/// <summary>選択中のキャラデータ</summary>
	protected CharacterData m_selectCharaData;
	/// <summary>選択中のデッキデータ</summary>
	protected TeamData m_selectTeamData;
	/// <summary>選択中のデッキインデックス</summary>
	protected int m_selectDeckIndex;
	/// <summary>選択中のクエストデータ</summary>
	protected ListItemBtnDifficult m_selectQuestData;
	/// <summary>デッキデータ格納リスト</summary>
	protected List<GameObject> m_teamGameObjList;

	//////////////////////
	// メソッド
	public TownQuestBase()
	{
	}

	/// <summary>
	/// 表示時処理群.
	/// </summary>
	/// <param name="questList">クエスト情報</param>
	/// <remarks>TownUIMainから呼び出し</remarks>
	public virtual void Init(List<ResRQuestList.QuestEx> questList)
	{
		// A null or empty list leaves the screen unbuilt and the fields unset.
		if( questList == null || 0 >= questList.Count )
			return;

		// The deck state is reset here, before InitDeckChoiseView appends to the list.
		m_selectDeckIndex = 0;
		m_teamGameObjList = new List<GameObject>();
		
		/// 敵IDの特定
		InitEnemy(questList[0]);

		/// クエスト情報表示
		GameObject obj2 = this.InstantiatePrefab(this.gameObject, "listitemBtnDifficultDummy");
		// A hidden dummy list item holds the first quest, so SetQuestDetail can read it the same
		// way it reads a tapped difficulty button.
		m_selectQuestData = obj2.GetComponent<ListItemBtnDifficult>();
		m_selectQuestData.Init(questList[0]);

		// The order matters: SetTotalPowerAnimation reads m_selectTeamData and m_teamGameObjList,
		// which InitDeckChoiseView fills first.
		SetQuestDetail(m_selectQuestData);
		InitDeckChoiseView();
		SetTotalPowerAnimation();
	}

	/// <summary> クエスト詳細を設定する </summary>
	protected virtual void SetQuestDetail(ListItemBtnDifficult questItem)
	{	
		// Stores the item so the reward button and OnTapNext act on the quest shown last.
		m_selectQuestData = questItem;
		LoadImage(questItem.QuestData); //クエスト画像設定

		GetComponentFromName<Text>("@Stamina").text = m_selectQuestData.QuestData.PriceNum.ToString();
		// The boss level text is only updated when the item has boss data, so otherwise the
		// previous text stays.
		if (questItem.BossCharacterData != null)
			GetComponentFromName<Text>("@EnemyLv" ).text = questItem.BossCharacterData.TotalPower.ToString();
		GetComponentFromName<Text>("@StoryNumTxt" ).text = m_selectQuestData.QuestData.quest_no.ToString();
		GetComponentFromName<Text>("@PointNumber").text = m_selectQuestData.QuestData.TimeLimitStr;
		GetComponentFromName<Text>("@StoryText").text = m_selectQuestData.QuestData.Name;
		{				
			var btnR = GetComponentFromName<ButtonEx>("@BtnReward");
			// Clearing earlier actions first means repeated calls leave one handler, bound to the
			// current m_selectQuestData.
			btnR.RemoveAllOnClickAction();
			btnR.AddOnClickAction(() =>
			{
				SEManager.Play("se101");
				// The popup gets the quest's first three reward lot numbers.
				PopupManager.Create<PopupReward>("PopupReward").Init(new int[]{
						m_selectQuestData.QuestData.RewardLotCn1,
						m_selectQuestData.QuestData.RewardLotCn2,
						m_selectQuestData.QuestData.RewardLotCn3
					});
			});
		}
	}

	/// <summary> クエスト一覧を生成する </summary>
	protected virtual void CreateQuestList(List<ResRQuestList.QuestEx> questList)
	{
		if( questList == null || 0 >= questList.Count )
			return;
		
		// DifficultChoice画面の生成及び表示
		RectTransform difficultChoiceRect = this.GetComponentFromName<RectTransform>("DifficultChoice");
		// Without a DifficultChoice object the list is not built.
		if( difficultChoiceRect == null)
			return;

		LoadImage(questList[0]); //クエスト画像設定

		// Only the first quest's time limit and image are shown until a difficulty is tapped.
		AppUtil.FindObjectFromName<Text>(this.gameObject, "TimeLimit_set", "@PointNumber").text = questList[0].TimeLimitStr;

		GameObject bossSetObj = AppUtil.FindObjectFromName<Text>(this.gameObject, "BOSS_set", "@EnemyLv").gameObject;
		// The boss panel stays hidden while choosing a difficulty.
		bossSetObj.SetActive(false);

		//レベルの低いものから順に生成
		foreach (var questData in questList)
		{
			// アンロックしているかのチェック
			if (questData.is_unlock != 1)
				continue;

			// Locked quests (is_unlock other than 1) get no button, and buttons appear in list
			// order.
			var grid = AppUtil.FindObjectFromName<RectTransform>(difficultChoiceRect.gameObject, "Grid").gameObject;
			GameObject listitemBtnDifficult = this.InstantiatePrefab(grid, "listitemBtnDifficult");
			ListItemBtnDifficult item = listitemBtnDifficult.GetComponent<ListItemBtnDifficult>();
			// Each button calls OnTapQuestDifficult with itself when tapped.
			item.Init(questData, OnTapQuestDifficult);
		}
		AppUtil.FindObjectFromName<Button>(difficultChoiceRect.gameObject, "@BtnCloce").onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			// If any free agent quest is finished, closing reloads the Town scene; otherwise only
			// this screen object is destroyed.
			if ( 0 < QuestData.GetFinishFreeAgentQuestDataCount() )//導入後にフリーエージェントクエストしてたらTown画面に
			{
				SceneLoader_Town.Load();
			}
			else
            {
				Destroy(gameObject);
			}
		});

		//スクロールバーの位置を一番上にする
		var scroll = AppUtil.FindObjectFromName<ScrollRect>(difficultChoiceRect.gameObject, "ScrollView");
		// A vertical normalized position of 1 scrolls the list to the top.
		scroll.verticalNormalizedPosition = 1;
	}

	/// <summary> クエストの難易度選択時コールバック </summary>
	/// <param name="item">選択アイテムへの参照</param>
	protected virtual void OnTapQuestDifficult(ListItemBtnDifficult item)
	{
		SetQuestDetail(item);
	}

	/// <summary> TotalPower表示を変える </summary>
	protected virtual void SetTotalPowerAnimation()
	{
		// Quests without boss data leave the animation untouched.
		if(m_selectQuestData == null || m_selectQuestData.BossCharacterData == null)
			return;

		// The team level badge animates only when the team level is strictly above the boss's
		// total power; equal values stop it.
		if( m_selectTeamData.TeamLevel > m_selectQuestData.BossCharacterData.TotalPower )
		{
			AppUtil.FindObjectFromName<Animation>(m_teamGameObjList[m_selectDeckIndex], "Team").Play("Town_TeamLv");
		}
		else
        {
			AppUtil.FindObjectFromName<Animation>(m_teamGameObjList[m_selectDeckIndex], "Team").Stop("Town_TeamLv");
		}
	}

	/// <summary> デッキ選択表示を設定する </summary>
	protected virtual void InitDeckChoiseView()
	{
		// Only teams whose TeamType matches GetTeamType get a deck item.
		int teamType = GetTeamType();

		var deckChoice = GetComponentFromName<RectTransform>("DeckChoice").gameObject;
		List<TeamData> list = HERONetwork.TeamInfo.TeamList;
		if (list == null || 0 == list.Count)
			return;

		bool mainSet = false;
		foreach (var teamData in list)
		{
			if (teamType != teamData.TeamType)
				continue;

			// Every matching team gets an item under listitemDeckChoice_in, hidden unless it is
			// the main team.
			GameObject listitemDeckChoice = this.InstantiatePrefab(AppUtil.FindObjectFromName<RectTransform>(deckChoice, "listitemDeckChoice_in").gameObject, GetDeckChoicePrefabName());
			listitemDeckChoice.GetComponent<CommonDeckChoice>().Init(teamData, DeckEdit);
			m_teamGameObjList.Add(listitemDeckChoice);
			if (teamData.IsMain == true)
			{
				listitemDeckChoice.SetActive(true);
				// The index is the team number minus one, so team numbers of the shown type must
				// run from 1 in list order for this to select the main team's own item.
				m_selectDeckIndex = (int)teamData.TeamNo - 1;
				mainSet = true;
			}
			else
			{
				listitemDeckChoice.SetActive(false);
			}
		}

		// With no main team, the first item is shown and the index comes from the first team's
		// number.
		if (mainSet == false)
		{
			m_teamGameObjList[0].gameObject.SetActive(true);
			m_selectDeckIndex = list[0].TeamNo - 1;
		}

		// The selected team and character are taken from the item's CommonDeckChoice, not from the
		// raw team data.
		m_selectTeamData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
		m_selectCharaData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();
		AppUtil.FindObjectFromName<Button>(deckChoice, "@BtnR").onClick.AddListener(() =>
		{
			SEManager.Play("se105");
			// The right and left buttons step one deck forward or back, wrapping around in
			// UpdateDeck.
			UpdateDeck(+1);
		});
		AppUtil.FindObjectFromName<Button>(deckChoice, "@BtnL").onClick.AddListener(() =>
		{
			SEManager.Play("se105");
			UpdateDeck(-1);
		});

		AppUtil.FindObjectFromName<Button>(deckChoice, "@BtnReturn").onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			var listContent = GetComponentFromName<RectTransform>("@CrisisMap_in", false);
			var difficultRect = GetComponentFromName<RectTransform>("DifficultChoice", false);
			// When the crisis map and the difficulty list both exist, return clears the map's
			// children, hides the boss panel and goes back to difficulty choice instead of
			// leaving.
			if( listContent != null && difficultRect != null)
			{
				foreach(Transform t in listContent.transform)
					Destroy(t.gameObject);
				AppUtil.FindObjectFromName<Text>(this.gameObject, "BOSS_set", "@EnemyLv").gameObject.SetActive(false);
				difficultRect.gameObject.SetActive(true);
				deckChoice.SetActive(false);
			}
			else if( 0 < QuestData.GetFinishFreeAgentQuestDataCount() )//導入後にフリーエージェントクエストしてたらTown画面に
			{
				SceneLoader_Town.Load();
			}
			else
            {
				Destroy(gameObject);
			}
		});

		ButtonEx btnNext = AppUtil.FindObjectFromName<ButtonEx>(deckChoice, "@BtnNext");
		if ( btnNext != null )
		{
			// The next button is optional in the prefab.
			btnNext.AddOnClickAction(OnTapNext);
		}
	}

	/// <summary>クエスト選択時、遷移前に処理を行う</summary>
	protected virtual void OnTapNext()
	{//メンテでスタミナが増えていることがあるため、実行時にチェックする必要あり

		// Stamina is checked at tap time, since it can change while the screen is open; a
		// shortfall opens the stamina item popup and stops here.
		if( m_selectQuestData.QuestData.PriceNum > HERONetwork.UserData.StaminaNow )
		{
			SEManager.Play("se101");
			PopupManager.Create<PopupStaminaItems>("PopupStaminaItems").Init(HERONetwork.UserData.StaminaNow, HERONetwork.UserData.StaminaMax, m_selectQuestData.QuestData.PriceNum, 1); 
			return;
		}

		// The stage only loads if the item limit check passes or the player goes on from its
		// popup.
		DisposalCheck(m_selectQuestData.QuestData, ()=>
		{
			//DeckDataを更新
			m_selectTeamData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
			// The departure voice uses the character at position 1 of the selected team.
			m_selectCharaData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();

			//出発ボイス
			CharacterVoice.Play(CharacterVoice.Voice.departure, (int)m_selectTeamData.GetCharacterDataFromPosition(1).CharacterCN);

			//stageSceneに移動
			SceneLoader_Stage.Load(m_selectQuestData.QuestData.quest_type, m_selectQuestData.QuestData.quest_cn, m_selectTeamData.TeamNo);
		});
	}

	protected virtual void UpdateAcallButton()
    {
		// Shows or hides the ON mark under @BtnAcall from the solo assemble setting.
		RectTransform rect = AppUtil.FindObjectFromName<RectTransform>(this.gameObject, "@BtnAcall", "ON");
		if (rect != null)
        {
			rect.gameObject.SetActive(LocalSaveDataManager.ConfigData.IsSendAssemble);
		}
	}

	protected virtual void UpdateAcallButton_Xcrisis()
	{
		// Same as UpdateAcallButton, but driven by the multiplayer assemble setting.
		RectTransform rect = AppUtil.FindObjectFromName<RectTransform>(this.gameObject, "@BtnAcall", "ON");
		if (rect != null)
		{
			rect.gameObject.SetActive(LocalSaveDataManager.ConfigData.IsSendAssemble_Multi);
		}
	}

	protected virtual void Update()
	{
		// Redraws the stamina as "now/max" every frame, so changes show without other calls.
		AppUtil.FindObjectFromName<Text>(this.gameObject, "StaminaPoint_set", "@PointNumber").text =
			string.Format("{0}/{1}", HERONetwork.UserData.StaminaNow.ToString(), HERONetwork.UserData.StaminaMax.ToString());
	}

	protected virtual void DeckEdit()
	{
		int teamType = GetTeamType();

		// The screen's parent is hidden during team editing; if it is neither TownScene nor
		// HomeScene, the grandparent is used, and a HomeScene is never hidden.
		GameObject parnetGameObject = gameObject.transform.parent.gameObject;
		if (!parnetGameObject.name.Equals("TownScene") && !parnetGameObject.name.Equals("HomeScene"))
		{
			parnetGameObject = parnetGameObject.transform.parent.gameObject;
		}
		if (!parnetGameObject.name.Equals("HomeScene"))
		{
			parnetGameObject.SetActive(false);
		}

		//DeckDataを更新
		m_selectTeamData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
		m_selectCharaData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();

		//現在のBGMを記録しておく
		string played_BG = string.Empty;
		// The current BGM is saved so it can be restarted after the edit scene returns.
		played_BG = BGMManager.GetBG();

		// The callback runs on return from team editing: it destroys the old deck item, rebuilds
		// it from fresh team data, stores it at the same index and shows the parent again.
		SceneLoader_TeamEdit.LoadFromQuest(m_selectTeamData.TeamNo, (int)m_selectCharaData.Position, teamType, true, () => {
			
			Destroy(m_teamGameObjList[m_selectDeckIndex]);

			// 再度デッキデータを初期化
			TeamData teamData = HERONetwork.TeamInfo.GetDataFromTeamNo(m_selectTeamData.TeamNo, teamType);

			// The rebuilt item is not hidden, because it replaces the deck that was visible.
			GameObject listitemDeckChoice = this.InstantiatePrefab(AppUtil.FindObjectFromName<RectTransform>(this.gameObject, "listitemDeckChoice_in").gameObject, GetDeckChoicePrefabName());
			listitemDeckChoice.GetComponent<CommonDeckChoice>().Init(teamData, DeckEdit);
			m_teamGameObjList[m_selectDeckIndex] = listitemDeckChoice;

			parnetGameObject.SetActive(true);

			//BGMを元に戻す
			if (played_BG != string.Empty) {
				// An empty saved name means nothing was playing, so nothing is restarted.
				BGMManager.Play(played_BG, true);
			}
		});
	}

	/// <summary>背景画像を設定する</summary>
	protected virtual void LoadImage(ResRQuestList.QuestEx questData)
    {
		if (questData == null)
			return;

		// The image is hidden until the texture loads, so an old picture is not shown for a new
		// quest.
		var image = GetComponentFromName<RawImage>("@StoryImage");
		image.gameObject.SetActive(false);
		// The quest number is zero-padded to three digits, so quest 7 loads
		// "Cinema/SS/ss00701.png".
		AssetBundleManager.GetAssetAsync(string.Format("Cinema/SS/ss{0}01.png", questData.quest_no.ToString("D3")), (asset, error) =>
		{
				// The Unity null check skips the update if this screen was destroyed before the
				// load ended; a failed load leaves the image hidden.
				if (this == null) { return; }
				if (error) { return; }

				GetComponentFromName<RawImage>("@StoryImage").texture = asset as Texture2D;
				image.gameObject.SetActive(true);
		}, false);
	}

	/// <summary>デッキ情報を切り替える</summary>
	/// <param name="p">切替デッキ - 1、0、1の３種類</param>
	protected virtual void UpdateDeck(int p)
	{
		// The old deck is hidden before the index moves.
		m_teamGameObjList[m_selectDeckIndex].SetActive(false);
		m_selectDeckIndex += p;
		// The index wraps around: with 3 decks, index 2 plus 1 gives 3, which becomes 0, and index
		// 0 minus 1 gives -1, which becomes 2.
		if (m_selectDeckIndex < 0)
			m_selectDeckIndex += m_teamGameObjList.Count;
		else if (m_selectDeckIndex >= m_teamGameObjList.Count)
			m_selectDeckIndex -= m_teamGameObjList.Count;
		m_teamGameObjList[m_selectDeckIndex].SetActive(true);
		// The prefab name is also used as the name of the animation clip played on the shown deck.
		m_teamGameObjList[m_selectDeckIndex].GetComponent<Animation>().Play(GetDeckChoicePrefabName());

		//DeckDataを更新
		m_selectTeamData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectTeam();
		m_selectCharaData = m_teamGameObjList[m_selectDeckIndex].GetComponent<CommonDeckChoice>().GetSelectCharacter();

        // Rechecks the team level badge against the boss for the new deck.
        SetTotalPowerAnimation();
	}

	/// <summary>敵属性情報の初期化</summary>
	protected virtual void InitEnemy(ResRQuestList.QuestEx questData)
    {
		if (questData == null)
			return;

		Transform genusSet = GetComponentFromName<Transform>("Genus_set");
		GameObject bossSet = GetComponentFromName<Transform>("BOSS_set").gameObject;
		// The boss panel is hidden until a boss icon has loaded.
		bossSet.SetActive(false);

		var teamList = MasterDataManager.Master.m_enemy.GetTeamListFromCN(questData.TeamCN);
		foreach (var enemyTeam in teamList)
		{	
			// A missing enemy ends the loop, so later enemies set no attribute marks.
			MstEnemy.Enemy enemyData = MasterDataManager.Master.m_enemy.GetDataFromCN(enemyTeam.enemy_cn);
			if ( null == enemyData )
			{
				return;
			}
			// The attribute is padded to two digits to match a child name, so attribute 3 looks
			// for "03" under Genus_set.
			string path = string.Format("{0}", enemyData.attr.ToString("d2"));

			//クエストの属性情報をonにする
			Transform typeTransform = genusSet.transform.Find(path);
			if (typeTransform != null)
            {
				// Matching attributes have their "on" child shown; these marks are only turned on
				// here, never off.
				typeTransform.transform.Find("on").gameObject.SetActive(true);
			}

			//ボス敵の情報
			if (enemyTeam.boss == 1)
            {
				// Only boss enemies (boss == 1) fill and show the boss panel, once their icon has
				// loaded.
				AssetBundleManager.GetAssetAsync(string.Format("UI/icon/chara_icon/{0}_Assemble.png", enemyData.icon_path), (asset, error) =>
				{
					if (this == null) { return; }
					if (error) { return; }

					bossSet.transform.Find("Icon_set/@Icon"          ).GetComponent<RawImage>().texture = asset as Texture2D;
					bossSet.transform.Find("@Name"                   ).GetComponent<Text>().text = enemyData.name;
					bossSet.transform.Find("@Name/@GenusIcon"        ).GetComponent<RawImage>().texture = AttributeManager.GetTexture((int)enemyData.attr);
					bossSet.SetActive(true);
				}, false);
            }
		}
	}

	/// <summary>ドロップアイテムが所持上限に達するかのチェックを行う</summary>
	/// <param name="questData">マスタデータ: クエスト</param>
	/// <param name="onCheckPassed">チェック通過時に呼ばれるデリゲート</param>
	public virtual void DisposalCheck(ResRQuestList.QuestEx questData, Action onCheckPassed = null)
	{
		// If the reward lot master is missing, the check is skipped and the callback runs at once.
		MstRewardLot rewardMaster = MasterDataManager.Master.m_reward_lot;
		if (rewardMaster != null)
		{
			// The three normal lots and the special lot are checked; lot number 0 means no lot.
			int[] rewardList = { questData.RewardLotCn1, questData.RewardLotCn2, questData.RewardLotCn3, questData.SpecialRewardLotCn };
			var rewardDatas = new List<MstRewardLot.RewardLot>();
			var overDatas = new List<ItemData>();
			var itemNums = new Dictionary<int, int>();

			//全ドロップデータを取り出す
			foreach (int lotCN in rewardList)
			{
				if (lotCN == 0)
					continue;

				rewardDatas.AddRange(rewardMaster.GetDataFromRewardLotCNAll(lotCN));
			}

			{
				//まずはゲーム内通貨をチェック
				int key = 1;
				// Item 1 is checked first, using the current count plus the quest's coin reward.
				itemNums[key] = HERONetwork.ItemInfo.GetCountFromCN(key) + questData.RewardCoin;
				{
					MstItem.Item kouseki = MasterDataManager.Master.m_item.GetDataFromCN(key);
					if (kouseki != null && kouseki.limit_num < itemNums[key])
						overDatas.Add(new ItemData(key, 1));
				}

				foreach (var reward in rewardDatas)
				{
					// Only rewards with content type 30 are counted against limits.
					if (reward.content_type != 30)
						continue;

					//クライアントが保持しているアイテム数
					MstItem.Item itemData = null;

					itemData = MasterDataManager.Master.m_item.GetDataFromCN(reward.content_cn);
					if (itemData == null)
						continue;

					int itemCN = itemData.item_cn;
					// Drops of the same item add up: holding 95 with a limit of 100 and two drops
					// of 3 gives 98, then 101, which passes the limit.
					if (itemNums.ContainsKey(itemCN))
						itemNums[itemCN] += reward.num;
					else
						itemNums[itemCN] = HERONetwork.ItemInfo.GetCountFromCN(itemCN) + reward.num;

					//所持上限数を超えているかのチェック
					if (itemData.limit_num < itemNums[itemCN])
						overDatas.Add(new ItemData(itemCN, 1));
				}

				// Any item over its limit opens the popup, which receives the callback, and the
				// method returns without calling it.
				if (overDatas.Count > 0)
				{
					PopupManager.Create<QuestDisposalPopUp>("@QuestDisposalPopUp").Init(overDatas, onCheckPassed);
					return;
				}
			}
		}

		// The callback is optional; a null one makes the check do nothing more.
		if (onCheckPassed != null)
			onCheckPassed();
	}

	/// <summary>
	/// Subclasses override this to use another deck item prefab, whose name is also the clip
	/// UpdateDeck plays.
	/// </summary>
	protected virtual string GetDeckChoicePrefabName()
    {
		return "listitemDeckChoice_Single";//シングル用デッキ選択
    }

	/// <summary>
	/// Team type 1 is the main deck; subclasses override this to show other decks.
	/// </summary>
	protected virtual int GetTeamType()
    {
		return 1;//メインデッキ、初期値
    }
}
