/*
 * Runs the quest result screen. Awake builds the EXP, coin, rank-up and assembly-point parts from
 * prefabs and hides them, and BeforeNum stores the user's exp, coin and point totals. Init then
 * resets the screen, fills in the character, bonus and event-point areas, and starts
 * ResultMain_IE. That coroutine plays each stage in a fixed order: assembly-point popup, EXP
 * gauge, rank-up popup, rewards, coin count-up, event points and follow list. Between stages it
 * waits on animations, taps or popup buttons, and it keeps the OK button disabled until the last
 * stage ends. BeforeNum should be called before Init, or the stored totals stay at zero when the
 * gauge and counters read them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using static AppUtil;

public class ResultScreenBase : UIBase
{
	/// <summary>
	/// Team position of the leader. Positions count from 1, so LEADER_NUM - 1 is the index of the
	/// first element in a position-ordered list.
	/// </summary>
	const int LEADER_NUM = 1;

	/// <summary>
	/// User master rows for the rank at the start and at the end of the EXP gain. IEExpPlay sets
	/// them and IERankUpPopUpPlay reads them, so the popup stage has to run after the EXP stage.
	/// </summary>
	protected HERO.Net.Master.MstUser.MUser beforeUser;
	protected HERO.Net.Master.MstUser.MUser afterUser;

	/// <summary>
	/// Panels created in Awake under the "ExpSet_in" and "CoinSet_in" anchors; they stay null when
	/// an anchor is missing.
	/// </summary>
	Transform expSet;
	Transform coinSet;

	/// <summary>
	/// Popups created under the screen's parent and kept hidden until their stage in the result
	/// sequence.
	/// </summary>
	GameObject rankupPopup;
	GameObject assemblyPointPopup;

	/// <summary>
	/// Its fillAmount holds the fraction of the current rank that has been reached, from 0 to 1.
	/// </summary>
	Image expGauge;

	/// <summary>
	/// Seconds the coin and event-point stages stay on screen; a touch ends the wait early.
	/// </summary>
	[SerializeField] float CONTENT_VIEW_INTERVAL = 1.0f;
	/// <summary>
	/// Seconds between two reward rows appearing; a touch skips the rest of the wait.
	/// </summary>
	[SerializeField] float REWARD_VIEW_INTERVAL = 0.5f;

	/// <summary>
	/// Reward rows built by the last IERewardPlay run; Init destroys them so a repeated Init does
	/// not show old rows.
	/// </summary>
	protected List<GameObject> destroyRewardList;

	Transform characterSet;
	Transform characterSet_One;

	/// <summary>
	/// Created by Init only when the team does not have exactly one character. Because relationItem
	/// is a field, it can still hold the item from an earlier Init.
	/// </summary>
	GameObject resultRelationPrefab;
	ResultCharacterListItem relationItem;

	Text rankText;

	/// <summary>
	/// Baseline totals stored by BeforeNum.
	/// </summary>
	int beforeUserExp;
	int beforeUserCoin;
	int beforeUserPoint;

	/// <summary>
	/// Team positions 1 to TEAMPOSITION_MAX are scanned for characters; children "Set1" to
	/// "Set{RELATION_MAX}" of the relation item get bonus badges.
	/// </summary>
	public const int TEAMPOSITION_MAX = 3;
	public const int RELATION_MAX = 2;

	void Awake()
	{
		// EXP
		Transform expSetInParent = GetComponentFromName<Transform>("ExpSet_in", true);
		// The EXP panel is instantiated only when its anchor exists and no "ExpSet" is found. If
		// one already exists, expGauge and rankText stay null and the gauge and rank text are
		// skipped later.
		if (expSetInParent != null)
		{
			expSet = GetComponentFromName<Transform>("ExpSet", false);
			if (expSet == null)
			{
				expSet = InstantiatePrefab(expSetInParent.gameObject, "ExpSet").transform;

				expGauge = expSet.gameObject.FindObjectFromName<Image>("@ExpGauge", true);
				if (expGauge != null)
				{
					// The gauge starts at the rate that zero exp maps to.
					expGauge.fillAmount = MasterDataManager.Master.m_user.GetExpRateFromExp(0);
				}

				rankText = expSet.gameObject.FindObjectFromName<Text>("@RankText", true);
			}
		}

		// COIN
		Transform coinSetInParent = GetComponentFromName<Transform>("CoinSet_in", true);
		if (coinSetInParent != null)
		{
			coinSet = GetComponentFromName<Transform>("CoinSet", false);
			if (coinSet == null)
			{
				coinSet = InstantiatePrefab(coinSetInParent.gameObject, "CoinSet").transform;
				// Hidden until IERewardMoneyPlay shows it.
				coinSet.gameObject.SetActive(false);
			}
		}

		// Both popups are parented to base.transform.parent, so this needs the screen to have a
		// parent transform.
		rankupPopup = InstantiatePrefab(base.transform.parent.gameObject, "PopupPlayerRankUp");
		rankupPopup.SetActive(false);

		assemblyPointPopup = InstantiatePrefab(base.transform.parent.gameObject, "PopupAssemblyPoint");
		assemblyPointPopup.SetActive(false);

		characterSet = GetComponentFromName<Transform>("CharacterSet", true);
		if (characterSet != null)
		{
			characterSet.gameObject.SetActive(false);
		}

		characterSet_One = GetComponentFromName<Transform>("CharacterSet_One", true);
		if (characterSet_One != null)
		{
			characterSet_One.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// クエスト開始時の経験値とお金を持ってきて
	/// </summary>
	/// <param name="beforeExp">Before exp.</param>
	/// <param name="beforeCoin">Before coin.</param>
	public void BeforeNum(int beforeExp, int beforeCoin, int beforePoint)
	{
		// IEExpPlay and IERewardMoneyPlay treat exp and coin as totals from before the quest.
		// IEAssemblePointGetPlay treats the point value as the total after the quest and subtracts
		// the quest's gain from it to find the start.
		this.beforeUserExp = beforeExp;
		this.beforeUserCoin = beforeCoin;
		this.beforeUserPoint = beforePoint;
	}

	public virtual IEnumerator Init(ResRQuestResult.QuestResult questResult, HERO.Net.ResRQuestList.QuestEx questData, System.Action onTapOK)
	{
		// 一応共通で、ここでOKが押されたので、ローディングステージへ行きます。
		SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Result>();
		// Everything below, including starting the result sequence, runs only when a result-scene
		// loader exists.
		if (loader != null)
		{
			// Every panel and popup is hidden first, so a repeated Init starts from a blank
			// screen.
			if (coinSet != null)
			{
				coinSet.gameObject.SetActive(false);
			}
			if (rankupPopup != null)
			{
				rankupPopup.SetActive(false);
			}
			if (assemblyPointPopup != null)
			{
				assemblyPointPopup.SetActive(false);
			}
			if (expSet != null)
			{
				expSet.gameObject.SetActive(false);
			}
			if (characterSet != null)
			{
				characterSet.gameObject.SetActive(false);
			}
			if (characterSet_One != null)
			{
				characterSet_One.gameObject.SetActive(false);
			}

			// Defaults used when questResult is null.
			int questType = 0;
			int questCN = 0;
			int result = 0;
			HERO.Net.ResRQuestResult.ExBattleRanking exData = null;
			if (questResult != null)
			{
				questType = questResult.quest_type;
				questCN = questResult.quest_cn;
				result = questResult.result;
				exData = questResult.ex_battle_ranking;
			}

			// The user's rank at clearing time is read from the loader under the key "userRank".
			int userRank = loader.GetInt("userRank");
			if (rankText != null)
			{
				rankText.text = userRank.ToString();
			}

			if (destroyRewardList != null)
			{
				foreach (GameObject reward in destroyRewardList)
				{
					Destroy(reward);
				}
			}

			// Listeners are cleared before the new one is added, so a repeated Init leaves exactly
			// one handler that calls onTapOK.
			GetComponentFromName<Button>("@OkButton", true).onClick.RemoveAllListeners();
			GetComponentFromName<Button>("@OkButton", true).onClick.AddListener(() => {
				if (onTapOK != null)
				{
					onTapOK();
				}
			});

			// キャラクター
			// 通話
			if (questType == 21)
			{
				// For quest type 21, the single-character panel shows the result banner and the
				// big icon of the model named by questData.SendModelId.
				if (characterSet_One != null)
				{
					characterSet_One.gameObject.SetActive(true);
				}
				SetSuccessType(result);

				// 率いている召還獣のIDを取得
				var question = HERONetwork.ModelInfo.GetDataFromID(questData.SendModelId);
				var icon = gameObject.FindObjectFromName<RawImage>("CharacterSet_One", "@Icon", true);
				LoadIconImage(icon, question.BigIconAssetPath);
			}
			else
			{
				List<SyncData_Character> syncdataList = new List<SyncData_Character>();

				// Collects the characters at positions 1 to 3 and skips empty positions. For
				// example, a team filling positions 1 and 3 gives a list of two.
				for (int indexOfPosition = 1; indexOfPosition <= TEAMPOSITION_MAX; ++indexOfPosition)
				{
					SyncData_Character syncdata = PhotonView_Character.GetCharacterDataFromTeamPosition(indexOfPosition);
					if (syncdata == null)
						continue;

					syncdataList.Add(syncdata);
				}

				// With exactly one character the single panel is used. With 0, 2 or 3 characters,
				// a relation list item is built instead and initialised with the leader.
				if (syncdataList.Count == 1)
				{
					if (characterSet_One != null)
					{
						characterSet_One.gameObject.SetActive(true);

						SyncData_Character syncdata = syncdataList[LEADER_NUM - 1];
						var icon = characterSet_One.gameObject.FindObjectFromName<RawImage>("@Icon", true);	

						if(syncdata != null)
							LoadIconImage(icon, syncdata.BigIconAssetPath);
					}
				}
				else
				{
					if (characterSet != null)
					{
						characterSet.gameObject.SetActive(true);
						resultRelationPrefab = InstantiatePrefab(characterSet.gameObject, "listitem_ResultRelation");
					}
					if (resultRelationPrefab != null)
					{
						relationItem = resultRelationPrefab.GetComponent<ResultCharacterListItem>();
					}
					if (relationItem != null)
					{
						// The leader is fetched again by team position rather than taken from the
						// list. If position 1 is empty, the item is left without data.
						SyncData_Character syncdata = PhotonView_Character.GetCharacterDataFromTeamPosition(LEADER_NUM);
						if (syncdata != null)
						{
							relationItem.Init(syncdata);
						}
					}
				}
			}

			// 絆
			for (int index = 1; index <= RELATION_MAX; index++)
			{
				// The bonus badges use the Relation campaign for this quest type. The loop stops
				// at once when no relation item exists.
				if (relationItem == null)
				{
					break;
				}
				Transform target = relationItem.gameObject.FindObjectFromName<Transform>(string.Format("Set{0}", index), true);
				if (target != null)
				{
					SetBonusInfo(target.gameObject, questType, CampaignType.Relation);
				}
			}

			var quest = HERO.QuestData.GetQuestDataFromQuestTypeAndQuestCN(questType, questCN);

			// ポイント
			int eventItemCN = quest.RankingPtItemCN;
			// Without the "PointdSet" area, Init ends here and ResultMain_IE is never started.
			Transform eventArea = GetComponentFromName<Transform>("PointdSet", true);
			if (eventArea == null)
			{
				yield break;
			}

			// A non-zero RankingPtItemCN marks a quest that awards ranking points.
			if (eventItemCN != 0)
			{
				eventArea.gameObject.SetActive(true);

				// total_energy_bonus is a percentage where 100 means no bonus. For example, 150
				// shows "+50%", and 100 or less hides the label.
				int plusSpecial = exData.total_energy_bonus - 100;
				Text plusEventSpecial = GetComponentFromName<Text>("@PlusEventSpecial", true);
				if (plusSpecial <= 0)
				{
					plusEventSpecial.gameObject.SetActive(false);
				}
				else
				{
					plusEventSpecial.gameObject.SetActive(true);
					plusEventSpecial.text = string.Format("+{0}%", plusSpecial);
				}

				Text plusPointNum = GetComponentFromName<Text>("@PlusPointNum", true);
				if (plusPointNum != null)
				{
					// This undoes the bonus to get the base points, using integer division. For
					// example, 1500 total at a bonus of 150 gives 1500 * 100 / 150 = 1000.
					int baseEventPoint = exData.total_ranking_pt * 100 / exData.total_energy_bonus;
					plusPointNum.text = string.Format("+{0:#,0}", baseEventPoint);
				}

				// 個人毎に貯める累計ポイント
				Text getPointNum = GetComponentFromName<Text>("@GetPointNum", true);
				if (getPointNum != null)
				{
					getPointNum.text = string.Format("+{0:#,0}", exData.total_ranking_pt);
				}

				// レスポンスに含まれた累計ポイント
				long serverTotalPoint = exData.total_ranking_pt;
				if (NetworkManager.ResponseCache.r_ranking != null)
				{
					if (NetworkManager.ResponseCache.r_ranking.ranking_self != null)
					{
						serverTotalPoint += NetworkManager.ResponseCache.r_ranking.ranking_self.ranking_pt;
					}
				}
				GetComponentFromName<Text>("@TotalPointNum", true).text = string.Format("{0:#,0}", serverTotalPoint);

				HERO.Net.Master.MstItem.Item itemInfo = MasterDataManager.Master.m_item.GetDataFromCN(eventItemCN);

				RawImage iconObj = eventArea.gameObject.FindObjectFromName<RawImage>("@icon", true);
				if (itemInfo != null && iconObj != null)
				{
					// The icon stays hidden until the asynchronous load succeeds.
					iconObj.gameObject.SetActive(false);
					AssetBundleManager.GetAssetAsync(HERO.ItemData.GetIconAssetPath(itemInfo.item_cn), (UnityEngine.Object asset, bool error) =>
					   {
						   // A destroyed Unity object compares equal to null, so the callback does
						   // nothing once this screen is gone.
						   if (this == null) return;
						   if (error)
						   {
							   Debug.LogError("画像読み込み失敗");
						   }
						   else
						   {
							   iconObj.gameObject.SetActive(true);
							   iconObj.texture = asset as Texture;
						   }
					   }, true);
				}
			}
			else
			{
				eventArea.gameObject.SetActive(false);
			}

			int gotExp = GetQuestGotExp(userRank, questType, questCN);
			int maxRank = MasterDataManager.Master.m_user.GetMaxRank();

			if (expGauge != null)
			{
				// GetExpRateFromExp gives the rank plus a fraction, so the integer part is dropped
				// to get the gauge fill. For example, 5.3 gives rank 5 and fill 0.3.
				int beforeRank = (int)MasterDataManager.Master.m_user.GetExpRateFromExp(beforeUserExp);
				expGauge.fillAmount = MasterDataManager.Master.m_user.GetExpRateFromExp(beforeUserExp) - beforeRank;
			}

			// The result sequence runs as its own coroutine, and Init's enumerator finishes right
			// after starting it.
			StartCoroutine(ResultMain_IE(gotExp, userRank, maxRank, questResult));
		}
	}



	/// <summary>
	/// The quest's ExpUser (0 if the quest is not found) is multiplied by the rate of the open
	/// RankExp campaign for the quest type. For example, 200 exp with rate 2 gives 400; with no
	/// campaign it stays 200.
	/// </summary>
	protected int GetQuestGotExp(int beforeClearingRank, int questType, int questCN)
	{
		int gotExp = 0;
		var refQuest = HERO.QuestData.GetQuestDataFromQuestTypeAndQuestCN(questType, questCN);
		if (refQuest != null)
		{
			gotExp = refQuest.ExpUser;
		}

		HERO.Net.Master.MstCampaign.Campaign campaign = MasterDataManager.Master.m_campaign.GetOpenCampaignFromQuestType(questType, (int)CampaignType.RankExp);
		if (campaign == null)
			return gotExp;

		return gotExp * campaign.rate;
	}

	/// <summary>
	/// IEReward
	/// </summary>
	/// <returns>The reware.</returns>
	/// <param name="heroCoin">Hero coin.</param>
	protected virtual IEnumerator IERewardPlay(ResRQuestResult.QuestResult questResult, System.Action<int> heroCoin)
	{
		// Shows the reward rows one at a time. It passes the summed amount of rewards whose
		// content_cn is 1 to heroCoin, then waits for the last row's animation.
		int addHeroCoin = 0;
		destroyRewardList = new List<GameObject>();

		int questType = 0;
		int questCN = 0;
		List<ResRQuestResult.QuestReward> quest_rewardList = null;
		if (questResult != null)
		{
			questType = questResult.quest_type;
			questCN = questResult.quest_cn;
			quest_rewardList = questResult.quest_reward;
		}

		// With no reward list it ends before calling heroCoin, so the caller's coin total stays at
		// its initial value.
		if (quest_rewardList == null)
			yield break;

		GridLayoutGroup parent = GetComponentFromName<GridLayoutGroup>("RewardGrid", true);
		Animation animation = null;

		int reward_num = 0;
		int content_cn = 0;
		int content_type = 0;

		if (coinSet != null)
		{
			// Sets the Coin campaign badge on the coin panel before it is shown.
			SetBonusInfo(coinSet.gameObject, questType, CampaignType.Coin);
		}

		foreach (var quest_reward in quest_rewardList)
		{
			Transform rewardObj = parent.gameObject.gameObject.FindObjectFromName<Transform>("@listitem_Reward_Bar", true);
			if(rewardObj == null)
			{
				rewardObj = InstantiatePrefab(parent.gameObject, "listitem_Reward_Bar").transform;
			}

			if (rewardObj == null)
				continue;

			// CommonIcon_In取ってきて、
			GameObject commonIconIn = rewardObj.gameObject.FindObjectFromName<Transform>("@CommonIcon_In", true).gameObject;

			// FindObjectFromName is called on its result before this check, so the check only
			// guards a null gameObject.
			if (commonIconIn == null)
				continue;

			// CommonIcon をInstantiate
			GameObject commonIconObj = InstantiatePrefab(commonIconIn.gameObject, "CommonIcon");
			if (commonIconObj == null)
				continue;

			// CommonIcon.cs を
			CommonIcon obj = commonIconObj.GetComponent<CommonIcon>();
			if (obj == null)
				continue;
			
			animation = rewardObj.GetComponent<Animation>();
			if (animation != null)
			{
				animation.Play();
			}

			// The shown amount is the base amount times the campaign rate. For example, num 10
			// with campaign_rate 2 shows 20.
			reward_num = quest_reward.num * quest_reward.campaign_rate;
			content_cn = quest_reward.content_cn;
			content_type = quest_reward.content_type;

			// アイコン参照先が特殊な召喚獣の体力報酬
			if (content_type == (int)CommonRewardType.special_call_point)
            {
				// 何かしらの方法でEnergyDataを作成
				var data = new EnergyData(content_cn, 1, 1);

				// 下記の方法で初期化することができる（MasetDataがあれば初期化可能なInitが他にもたくさんあります）
				obj.Init(data);

				// オブジェクトの更新
				obj.UpdateCount(reward_num, "枚");

				// 型に依存しない個数表示
				obj.IsCount = true;
			}
			else
			{
				// 初期化(アイコンの表示)
				// ※アイコンのみ表示したい場合には下記から1つ
				obj.Init(content_type, content_cn);
				// For an item reward whose master row is missing, continue skips the bonus badges,
				// the coin sum, the cleanup list and the pause for that row.
				if (content_type == (int)CommonRewardType.item)
				{
					HERO.Net.Master.MstItem.Item itemInfo = MasterDataManager.Master.m_item.GetDataFromCN(content_cn);
					if (itemInfo == null)
						continue;

					// オブジェクトの更新
					obj.UpdateCount(reward_num, itemInfo.unit);

					// 型に依存しない個数表示
					obj.IsCount = true;
				}
			}

			//NOTE:報酬が２重にならないようにする対応
			SetBonusInfo(rewardObj.gameObject, quest_reward.campaign_rate);
			SetHostBonusInfo(rewardObj.gameObject, quest_reward.reward_type);

			// Rewards with content_cn 1 add to the coin total, whatever their content_type.
			if (content_cn == 1)
			{
				addHeroCoin += reward_num;
			}

			// The row is recorded so that the next Init destroys it.
			destroyRewardList.Add(rewardObj.gameObject);

			// 何かしらの入力で飛ばせるように
			float startTime = Time.time;
			// Waits up to REWARD_VIEW_INTERVAL before the next row; a touch moves on at once.
			while (Time.time - startTime < REWARD_VIEW_INTERVAL)
			{
				if (AppUtil.GetTouchInfo(0) == TouchInfo.Began)
					break;

				yield return null;
			}
		}

		heroCoin(addHeroCoin);

		// Only the Animation of the last row that had one is waited on.
		if (animation != null)
		{
			while (true)
			{
				if (animation.isPlaying)
				{
					yield return null;
				}
				else
				{
					break;
				}
			}
		}

		yield break;
	}

	private IEnumerator IERewardMoneyPlay(int addHeroCoin)
	{
		// The balance shown is the coin total stored by BeforeNum, not the balance after the
		// rewards.
		string userMoney = string.Format("{0:#,0}", beforeUserCoin);

		Text userMoneyText = null;
		Text addMoneyText = null;
		float duration = 0.5f;
		Tweener counter = null;
		if (coinSet != null)
		{
			coinSet.gameObject.SetActive(true);
			userMoneyText = coinSet.gameObject.FindObjectFromName<Text>("@FreeCoinNum", true);
			addMoneyText = coinSet.gameObject.FindObjectFromName<Text>("@PlusCoinNum", true);
		}

		// において、開始前の値を作成して
		if (userMoneyText != null)
		{
			userMoneyText.text = userMoney;
		}
		if (addMoneyText != null)
		{
			// The added amount counts up from 0 to addHeroCoin over duration seconds, while a
			// sound loops for the same time.
			counter = countUp(addMoneyText, 0, addHeroCoin, duration);
		}

		{
			AudioSource audio = SEManager.Play("se108");
			audio.loop = true;

			yield return new WaitForSeconds(duration);

			audio.loop = false;
			audio.Stop();
		}

		if (addMoneyText != null)
		{
			// The final text is set explicitly with a "+" and digit grouping, while the tween
			// wrote plain digits.
			addMoneyText.text = string.Format("+{0:#,0}", addHeroCoin);
		}


		float startTime = Time.time;
		while (Time.time - startTime < CONTENT_VIEW_INTERVAL)
		{
			if (AppUtil.GetTouchInfo(0) == TouchInfo.Began)
				break;

			yield return null;
		}
	}

	private Tweener countUp(Text text, int initialValue, int finalValue, float duration, string operation = "")
	{
		return countUp(text, initialValue, finalValue, duration, operation, it => it.ToString());
	}

	/// <summary>
	/// DOTween.To animates an int from initialValue to finalValue over duration seconds. Each step
	/// writes operation plus the converted value. For example, 0 to 300 with prefix "+" ends
	/// showing "+300".
	/// </summary>
	private Tweener countUp(Text text, int initialValue, int finalValue, float duration, string operation, Func<int, string> convertor)
	{
		return DG.Tweening.DOTween.To(() => initialValue, it =>
		{
			text.text = operation + convertor(it);
		}, finalValue, duration);
	}


	/// <summary>
	/// Plays the event-point animation. It ends when "StageResult_Point_in" stops playing or on a
	/// touch, then holds for CONTENT_VIEW_INTERVAL.
	/// </summary>
	protected IEnumerator IEEventPointView()
	{
		Transform target = GetComponentFromName<Transform>("PointdSet", true);
		// Init deactivates this area for quests without a ranking item, so those quests skip the
		// stage.
		if (!target.gameObject.GetActive())
			yield break;

		Animation anim = target.GetComponent<Animation>();
		anim.Play();
		while (true)
		{
			if (AppUtil.GetTouchInfo(0) == TouchInfo.Began)
				break;
			if (!anim.IsPlaying("StageResult_Point_in"))
				break;

			yield return null;
		}

		float startTime = Time.time;
		while (Time.time - startTime < CONTENT_VIEW_INTERVAL)
		{
			if (AppUtil.GetTouchInfo(0) == TouchInfo.Began)
				break;

			yield return null;
		}
	}

	/// <summary>
	/// ボーナス対象のキャンペーン情報があれば表示をする
	/// </summary>
	protected void SetBonusInfo(GameObject parent, int questType, HERO.CampaignType campaignType)
	{
		MstCampaign mstCampaign = MasterDataManager.Master.m_campaign;
		if(mstCampaign == null)
			return;

		MstCampaign.Campaign campaign = mstCampaign.GetOpenCampaignFromQuestType(questType, (int)campaignType);
		if (campaign == null)
			return;

		if (campaign.type != (int)campaignType)
			return;

		SetBonusInfo(parent, campaign.rate);
	}

	protected void SetBonusInfo(GameObject parent, int bonusRate)
	{
		Transform bonusObj = parent.FindObjectFromName<Transform>("@Bonus", true);
		if (bonusObj != null)
		{
			// The badge shows only for rates above 1. A rate of 1 means no bonus and hides it.
			bonusObj.gameObject.SetActive(bonusRate > 1);
		}

		Text bonusText = parent.FindObjectFromName<Text>("@Bonus_Num", true);
		if (bonusText != null)
		{
			// The label's current text is the format pattern, so the rate appears only where that
			// text holds a {0} placeholder.
			bonusText.text = string.Format(bonusText.text, bonusRate);
		}
	}

	protected void SetHostBonusInfo(GameObject parent, string rewardType)
	{
		// Reward types missing from ResRQuestResult.RewardType are ignored.
		if (!ResRQuestResult.RewardType.ContainsKey(rewardType))
			return;

		ResRQuestResult.RewartTypeParams val = ResRQuestResult.RewardType[rewardType];
		// ホストのみボーナスパラメータがあれば表示
		if (val.isOnlyHostReward)
		{
			Transform bonusObj = parent.FindObjectFromName<Transform>("@Bonus", true);
			if (bonusObj != null)
			{
				bonusObj.gameObject.SetActive(true);
			}
			Text bonusText = parent.FindObjectFromName<Text>("Text", true);
			if (bonusText != null)
			{
				bonusText.text = "HOST\nBONUS";
			}
		}
	}


	/// <summary>
	/// The OK button stays disabled until every stage has finished. Each stage is yielded in turn,
	/// which runs it as a nested coroutine and waits for it to end.
	/// </summary>
	protected virtual IEnumerator ResultMain_IE(int gotExp, int beforeClearingRank, int maxRank, ResRQuestResult.QuestResult questResult)
	{
		int heroCoin = 0;

		Button okButton = GetComponentFromName<Button>("@OkButton", true);
		if (okButton != null)
		{
			okButton.interactable = false;
		}

		Animation anim = GetComponentFromName<Animation>("anim", true);
		if (anim != null)
		{
			// Waits for the "StageResult_in" intro animation to stop, or for a touch.
			while (true)
			{
				if (!anim.IsPlaying("StageResult_in"))
					break;
				if (AppUtil.GetTouchInfo(0) == TouchInfo.Began)
					break;

				yield return null;
			}
		}

		// 組織ポイント獲得演出
		yield return IEAssemblePointGetPlay(questResult);

		// EXP
		yield return IEExpPlay(gotExp, beforeClearingRank, maxRank, questResult.quest_type);

		// ランクアップのポップアップ内容演出
		yield return IERankUpPopUpPlay(maxRank, beforeClearingRank);

		// 報酬
		yield return IERewardPlay(questResult, (int coin) => heroCoin = coin);

		// 所有石
		yield return IERewardMoneyPlay(heroCoin);

		// イベントポイント
		yield return IEEventPointView();

		// 通話中のフォローリストを表示
		yield return IEAcallUserFollowPopup(questResult);

		if (okButton != null)
		{
			okButton.interactable = true;
		}

		yield break;
	}

	/// <summary>
	/// EXP表示(独自)
	/// </summary>
	/// <returns>The exp play.</returns>
	/// <param name="gotExp">Got exp.</param>
	protected virtual IEnumerator IEExpPlay(int gotExp, int beforeClearingRank, int maxRank, int questType)
	{
		Text plusExpText = null;

		if (expSet != null)
		{
			expSet.gameObject.SetActive(true);
			SetBonusInfo(expSet.gameObject, questType, CampaignType.RankExp);
			plusExpText = expSet.gameObject.FindObjectFromName<Text>("@PlusExpText", true);
		}

		// Both rates have the form rank plus a fraction. The integer parts select the user rows
		// for the rank before and after the gain.
		float startExpRate = MasterDataManager.Master.m_user.GetExpRateFromExp(this.beforeUserExp);
		float endExpRate = MasterDataManager.Master.m_user.GetExpRateFromExp(this.beforeUserExp + gotExp);

		// 開始前の時点でのユーザーデータと、経験取得後のユーザーデータを保持
		beforeUser = MasterDataManager.Master.m_user.GetDataFromRank((int)startExpRate);
		afterUser = MasterDataManager.Master.m_user.GetDataFromRank((int)endExpRate);

		float nowExp = startExpRate;
		int nowRank = beforeUser.rank;

		// A user already at the max rank shows the stored rank and "+0", and the loop below ends
		// on its first pass.
		if (beforeClearingRank >= maxRank)
		{
			nowRank = beforeClearingRank;
			gotExp = 0;
		}

		if (rankText != null)
		{
			rankText.gameObject.SetActive(false);
			rankText.text = string.Format("{0}", nowRank);
			rankText.gameObject.SetActive(true);
		}

		if (plusExpText != null)
		{
			plusExpText.text = string.Format("+{0}", gotExp);
		}

		// Waits one physics step before the animation starts.
		yield return new WaitForFixedUpdate();

		AudioSource audio = SEManager.Play("se108");
		audio.loop = true;

		while (true)
		{
			if (rankText != null)
			{
				rankText.text = string.Format("{0}", nowRank);
			}

			if (nowRank >= maxRank)
			{
				audio.Stop();
				yield break;
			}

			if (nowExp >= endExpRate)
			{
				break;
			}

			// The rate rises by Time.deltaTime each frame, so the gauge moves one rank per second.
			// For example, going from 3.4 to 5.2 takes about 1.8 seconds and plays two rank-ups.
			nowExp += Time.deltaTime;
			if (nowExp > endExpRate)
			{
				nowExp = endExpRate;
			}

			// Each time the rate crosses a whole number, the rank advances and the rank-up
			// animation plays before the gauge moves on.
			if ((int)nowExp > nowRank)
			{
				nowRank = (int)nowExp;

				SEManager.Play("se107");

				yield return StartCoroutine(SetRankUpInfo(expSet.gameObject, nowRank));
			}

			// The fill is the part above the current rank. If that reaches 1, the fractional part
			// of the rate is used instead.
			float rate = nowExp - nowRank;
			if (rate >= 1)
			{
				rate = nowExp - (int)nowExp;
			}
			if (expGauge != null)
			{
				expGauge.fillAmount = rate;
			}

			yield return null;
		}

		yield return null;

		// Turning loop off lets the current play of the sound finish instead of cutting it.
		audio.loop = false;
	}

	private IEnumerator SetRankUpInfo(GameObject expSetObj, int nextRank)
	{
		Text rankNumAfter = expSetObj.FindObjectFromName<Text>("@RankNum_after", true);
		if (rankNumAfter == null)
			yield break;

		rankNumAfter.gameObject.SetActive(true);

		Text rankNextText = rankNumAfter.gameObject.FindObjectFromName<Text>("@RankNextText", true);
		if (rankNextText != null)
		{
			rankNextText.text = string.Format("{0}", nextRank);
		}

		yield return StartCoroutine(WaitAnimFromObj(expSetObj, "StageResult_RankUp"));

		rankNumAfter.gameObject.SetActive(false);
	}

	// 指定のアニメーションを再生して待つ
	private IEnumerator WaitAnimFromObj(GameObject obj, string animName)
	{
		// With no Animation on the object, it returns at once without waiting.
		Animation anim = obj.GetComponent<Animation>();
		if (anim == null)
			yield break;

		anim.Play(animName);
		while (anim.IsPlaying(animName))
		{
			yield return null;
		}
	}

	// オブジェクトにあるアニメーションを再生して待つ
	private IEnumerator WaitAnimFromObj(GameObject obj)
	{
		// Plays the object's default animation and waits until nothing on it is playing.
		Animation anim = obj.GetComponent<Animation>();
		if (anim == null)
			yield break;

		anim.Play();
		while (anim.isPlaying)
		{
			yield return null;
		}
	}

	// ランクアップのポップアップ表示情報
	public IEnumerator IERankUpPopUpPlay(int maxRank, int beforeClearingRank)
    {
		// beforeUser and afterUser are set only by IEExpPlay, so the popup is skipped if that
		// stage has not run.
		if (beforeUser == null || afterUser == null || rankupPopup == null)
			yield break;

		// ランクがアップしていないのでreturn
		if (beforeUser.rank == afterUser.rank || beforeClearingRank >= maxRank)
			yield break;

		rankupPopup.SetActive(true);

		yield return SetRankUpPopUpInfo(rankupPopup, beforeUser, afterUser);
    }

	/// <summary>
	/// Fills in the rank, stamina and follow values. Only the stamina and follow lines that changed
	/// are shown. It then waits until the popup's OK button is pressed.
	/// </summary>
	private IEnumerator SetRankUpPopUpInfo(GameObject rankUpPopUp, HERO.Net.Master.MstUser.MUser beforeInfo, HERO.Net.Master.MstUser.MUser afterInfo)
	{
		// キー関係
		bool isNext = false;

		// 情報関係
		Transform infoStaminaFullCallObj = rankUpPopUp.FindObjectFromName<Transform>("@Info_StaminaFull", true);
		Transform infoStaminaMaxObj = rankUpPopUp.FindObjectFromName<Transform>("@Info_StaminaMax", true);
		Transform infoFollowMaxObj = rankUpPopUp.FindObjectFromName<Transform>("@Info_FollowMax", true);

		Button okButton = rankUpPopUp.FindObjectFromName<Button>("@OkButton", true);
		Text beforeRankText = rankUpPopUp.FindObjectFromName<Text>("@Before_Rank", true);
		Text afterRankText = rankUpPopUp.FindObjectFromName<Text>("@After_Rank", true);

		Text beforeStaminaMaxText = rankUpPopUp.FindObjectFromName<Text>("@Before_StaminaMAX", true);
		Text afterStaminaMaxText = rankUpPopUp.FindObjectFromName<Text>("@After_StaminaMAX", true);

		Text beforeFollowMaxText = rankUpPopUp.FindObjectFromName<Text>("@Before_FollowMAX", true);
		Text afterFollowMaxText = rankUpPopUp.FindObjectFromName<Text>("@After_FollowMAX", true);

		// ランク
		if (beforeRankText != null)
		{
			beforeRankText.text = beforeInfo.rank.ToString();
		}
		if (afterRankText != null)
		{
			afterRankText.text = afterInfo.rank.ToString();
		}

		// スタミナ
		if (infoStaminaMaxObj != null)
		{
			infoStaminaMaxObj.gameObject.SetActive(false);
		}

		// フォロー
		if (infoFollowMaxObj != null)
		{
			infoFollowMaxObj.gameObject.SetActive(false);
		}

		// ここで比較して
		// スタミナ
		if (beforeInfo.stamina_max != afterInfo.stamina_max)
		{
			SEManager.Play("se107");
			infoStaminaMaxObj.gameObject.SetActive(true);

			//開始時に体力が何かしらの理由で max を超えていた場合
			//本来の MAX に戻るので 表示を変えます。
			infoStaminaFullCallObj.gameObject.SetActive(true);

			if (beforeStaminaMaxText != null)
			{
				beforeStaminaMaxText.text = beforeInfo.stamina_max.ToString();
			}

			if (afterStaminaMaxText != null)
			{
				afterStaminaMaxText.text = afterInfo.stamina_max.ToString();
			}
		}

		// フォロー
		if (beforeInfo.follow_max != afterInfo.follow_max)
		{
			infoFollowMaxObj.gameObject.SetActive(true);

			if (beforeFollowMaxText != null)
			{
				beforeFollowMaxText.text = beforeInfo.follow_max.ToString();
			}
			if (afterFollowMaxText != null)
			{
				afterFollowMaxText.text = afterInfo.follow_max.ToString();
			}
		}

		// キー
		if (okButton != null)
		{
			okButton.interactable = true;
			okButton.onClick.RemoveAllListeners();
			okButton.onClick.AddListener(() => 
			{
				SEManager.Play("se101");
				rankUpPopUp.SetActive(false);
				isNext = true; 
			});
		}

		// isNext is captured by the OK handler, which sets it and closes the popup; this loop
		// polls it once per frame.
		while (true)
		{
			if (isNext)
				yield break;

			yield return null;
		}
	}

	public IEnumerator IEAssemblePointGetPlay(ResRQuestResult.QuestResult questResult)
	{
		if (assemblyPointPopup == null)
			yield break;
		int assemblePoint = 0;
		// Adds up num, without campaign_rate, for every reward whose master item has item_cn equal
		// to AssemblePoint.
		foreach (var qreward in questResult.quest_reward)
		{
			HERO.Net.Master.MstItem.Item itemInfo = MasterDataManager.Master.m_item.GetDataFromCN(qreward.content_cn);
			if(itemInfo != null && itemInfo.item_cn == (int)HERO.ItemCategory.AssemblePoint)
			{
				assemblePoint += qreward.num;
			}
		}

		// クエスト終了時のアイテム報酬が組織ポイント以外の場合はスルー
		if(assemblePoint <= 0)
			yield break;

		// 組織ポイント獲得演出で参照する組織ポイントのマスター情報
		HERO.Net.Master.MstItem.Item itemInfoFromAssemblePoint = MasterDataManager.Master.m_item.GetDataFromCN((int)HERO.ItemCategory.AssemblePoint);
		if (itemInfoFromAssemblePoint == null)
			yield break;

		assemblyPointPopup.SetActive(true);

		// The stored point total is treated as the total after the quest. For example, 500 stored
		// and 120 gained show 380 → 500.
		int beforeAssemblePt = this.beforeUserPoint - assemblePoint;

		// 処理上マイナスにならないように
		if(beforeAssemblePt <= 0)
        {
			beforeAssemblePt = 0;
        }

		int afterAssemblePt = this.beforeUserPoint;
		string itemUnit = itemInfoFromAssemblePoint.unit;

		yield return SetAssemblePtPopUpInfo(assemblyPointPopup, beforeAssemblePt, afterAssemblePt, itemUnit);
	}

	private IEnumerator SetAssemblePtPopUpInfo(GameObject assemblePointPopUp, int _beforeAssemblePt, int _afterAssemblePt, string unit)
	{
		if (assemblePointPopUp == null)
			yield break;

		// キー関係
		bool isNext = false;

		// 情報関係
		Text beforeAssemblePtText = assemblePointPopUp.FindObjectFromName<Text>("@Before_AssemblyPoint", true);
		Text afterAssemblePtText = assemblePointPopUp.FindObjectFromName<Text>("@After_AssemblyPoint", true);
		Button closeButtton = assemblePointPopUp.FindObjectFromName<Button>("@BtnClose", true);

		// 組織ポイント
		if (_beforeAssemblePt != _afterAssemblePt)
		{
			// 変化があれば
			assemblePointPopUp.SetActive(true);

			if (beforeAssemblePtText != null)
			{
				beforeAssemblePtText.text = string.Format("{0:#,0}{1}", _beforeAssemblePt, unit);
			}

			if (afterAssemblePtText != null)
			{
				afterAssemblePtText.text = string.Format("{0:#,0}{1}", _afterAssemblePt, unit);
			}
		}

		// キー
		if (closeButtton != null)
		{
			closeButtton.onClick.RemoveAllListeners();
			closeButtton.onClick.AddListener(() =>
			{
				SEManager.Play("se101");
				assemblePointPopUp.SetActive(false);
				isNext = true;
			});
		}

		// Polls isNext, which the close button's handler sets, once per frame; the stage ends only
		// after the popup is closed.
		while (true)
		{
			if (isNext)
				yield break;

			yield return null;
		}
	}

	/// <summary>
	/// 結果タイプを「通話」を表示させる
	/// </summary>
	/// <param name="result_type"></param>
	private void SetSuccessType(int result_type)
	{
		// Both banners are hidden first. If either one is missing, the method returns early; a
		// missing "@Success" leaves the great-success banner hidden too.
		RectTransform greatSuccessMoji = this.GetComponentFromName<RectTransform>("@GreatSuccess", false);
		if (greatSuccessMoji == null)
			return;
		greatSuccessMoji.gameObject.SetActive(false);

		RectTransform successMoji = this.GetComponentFromName<RectTransform>("@Success", false);
		if (successMoji == null)
			return;
		successMoji.gameObject.SetActive(false);


		// StageResultType.Well shows the great-success banner with its sound. Any other result
		// shows the normal success banner.
		if (result_type == (int)StageResultType.Well)
		{
			greatSuccessMoji.gameObject.SetActive(true);
			SEManager.Play("se255");
		}
		else
		{
			successMoji.gameObject.SetActive(true);
			SEManager.Play("se256");
		}
	}

	private IEnumerator IEAcallUserFollowPopup(ResRQuestResult.QuestResult questResult)
	{
		//通話の場合は自分と通話先の２人を渡して
		//通常依頼の場合は、アカウントIDが入っており個人IDは空
		//ロビーでlistにして渡している為、ここで自分以外をリスト化させる
		List<string> user_list = new List<string>();

		// For quest type 21, only the answering user is listed. For other quests, every character
		// with a non-empty UserID that is not the local one is listed.
		if (questResult.quest_type == 21)
		{
			// 通話
			if(questResult.acall_answer != null)
			{
				yield return null;
				user_list.Add(questResult.acall_answer.user_id);
			}
		}
		else
		{
			//通常依頼の場合は、アカウントIDが入っているので
			//フレンドボタンで一斉に追加する
			//(自分は除外する)
			foreach (var item in PhotonView_Character.CharacterList.Values)
			{
				if (string.IsNullOrEmpty(item.UserID))
					continue;

				if (item.IsOur)
					continue;

				user_list.Add(item.UserID);
			}
		}

		// The popup appears only when someone is listed. The loop waits until Unity destroys it,
		// since a destroyed object compares equal to null.
		if(user_list.Count > 0)
		{
			PopupFollowList popup = PopupManager.Create<PopupFollowList>("PopupFollowList");
			popup.Init(user_list);

			while(popup != null)
			{
				yield return null;
			}
		}
	}

	protected void LoadIconImage(RawImage target, string icon_path)
	{
		if (target == null)
			return;

		// The target stays hidden until a successful load. On a load error it remains hidden.
		target.gameObject.SetActive(false);

		AssetBundleManager.GetAssetAsync(
			icon_path,
			(UnityEngine.Object asset, bool error) =>
			{
				// シーンローダー側でバンドルーアセットを手動破棄してるため
				if (this == null)
					return;

				if (error)
				{
					return;
				}

				target.texture = asset as UnityEngine.Texture2D;
				target.gameObject.SetActive(true);
			}, false);
	}
}
