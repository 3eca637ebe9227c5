/*
 * Builds the ranking screen from the cached ranking response and the ranking master data. Start
 * first checks that master data and a ranking event exist; if either is missing, BackHome hides
 * the screen and shows an end notice. Otherwise Start derives the player's order, points, rate and
 * class, and passes them to the RankingMyInfo, RankingPoint and RankingTriangleInfoManager
 * children, which it finds by name. The current ranking CN is kept in a field, so button handlers
 * read it when they are clicked. Flags on the SceneLoader_Ranking loader decide which buttons are
 * enabled, and GetRankingConfig supplies the class colours and textures.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using HERO;
using HERO.Net;
using HERO.Net.Master;

public class RankingManager : UIBase
{

	/// <summary>
	/// Divisor that turns the integer ranking_rate into the float the panels display; a rate of
	/// 1234 becomes 0.1234.
	/// </summary>
	private const float RANKING_PERCENT = 10000f;
	public static readonly float RANKING_MAX_PERCENT = 100f;

	/// <summary>
	/// Filled from the cached response in Start. Both stay null when no ranking response is cached,
	/// which leaves order, points and rate at 0.
	/// </summary>
	private HERO.Net.ResRRanking.RankingSelf rankingSelf;
	private HERO.Net.ResRRanking.RankingUpClass rankingUpClass;
	private Color rankingClassColor;
	private Texture rankingClassTexture;
	private DateTime endTime;
	private SceneLoader loader;

	// ランキング開催CN.
	private int m_currentRankingCN = 0;

	/// <summary>
	/// Always rounds up to two decimals: 0.1234 gives Ceil(12.34) = 13, so the result is 0.13.
	/// </summary>
	public static float RoundRankingPercentage(float percentage)
	{
		return Mathf.Ceil(percentage * 100) / 100f;

	}

	// ランキングポイントを取得
	private void Start()
	{
		var ranking = NetworkManager.ResponseCache.r_ranking;
		var m_ranking = MasterDataManager.Master.m_ranking;

		// マスタデータがすでに終了している場合、ホームに戻る.
		if (m_ranking == null)
		{
			this.BackHome();
			return;
		}

		bool isAggregating = false;
		// The loader must be stored before IsActiveObjEachScene starts, because that coroutine
		// reads its flags.
		this.loader = SceneLoader.GetLoader<SceneLoader_Ranking>();
		isAggregating = this.loader.GetBool(SceneLoader_Ranking.sceneFlag_IsAggregating);

		var eventData = MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();

		// それもナシの場合.
		if (eventData == null)
		{
			this.BackHome();
			return;
		}

		string endTimeStr = string.Empty;
		int getPoint = 0;
		int maxPoint = 0;
		int rankingRemainPoint = 0;
		int rankingClass = 0;

		if (ranking != null)
		{
			getPoint = ranking.ranking_count;
			// ランキング上位す.
			rankingUpClass = ranking.GetRankingUpClassInfo();
			// ランキング順位.
			rankingSelf = ranking.GetRankingMyInfo();
		}

		// maxPoint holds an item CN, not a point total. It identifies the ranking point item, and
		// the player's count of that item is what RankingPoint shows.
		maxPoint = eventData.ranking_pt_item_cn;
		rankingRemainPoint = HERO.Net.HERONetwork.ItemInfo.GetCountFromCN(maxPoint);
		m_currentRankingCN = eventData.ranking_cn ?? 0;

		// ランキング自分情報.
		int ranking_order = 0;
		long ranking_my_point = 0;
		int ranking_percentage = 0;

		if (rankingSelf != null)
		{
			ranking_order = rankingSelf.ranking;
			ranking_my_point = rankingSelf.ranking_pt;
			// 0ならランキング外なので何もしない.
			if (getPoint > 0)
			{
				ranking_percentage = rankingSelf.ranking_rate;
			}
		}

		// 開催中のランキングの情報を取得する.
		var rankingData = m_ranking.GetRankingFromCN(m_currentRankingCN);
		if (rankingData != null)
		{
			// DateTime.Parse uses the current culture and throws on an end_time it cannot read.
			// Because one second is subtracted, an end_time of midnight on day N is shown as day
			// N-1 23:59.
			this.endTime = DateTime.Parse(rankingData.end_time);
			// 1秒前を指定しないと、次の日が表示されてしまう。
			endTimeStr = string.Format("開催期間 : {0} まで", this.endTime.Subtract(new TimeSpan(0, 0, 1)).ToString("yyyy/MM/dd HH:mm"));

			// otherに配信対象ランキングを格納
			GrowthPushManager.SharedInstance.TrackEvent(GrowthPushManager.Event.RankingCN, rankingData.ranking_cn.ToString());
		}

		// 開催中のランキング・ランク一覧.
		var rankingClassList = m_ranking.GetRankingClassFromCN(m_currentRankingCN);
		long upClassPoint = 0;
		string upRankingClassName = string.Empty;

		if (this.rankingUpClass != null)
		{
			// Points still needed to reach the entry from GetRankingUpClassInfo: 5000 held there
			// and 3200 held by the player gives 1800. The value stays 0 when that entry is null.
			upClassPoint = this.rankingUpClass.ranking_pt - ranking_my_point;
			var upClass = HERO.Net.Master.MasterDataManager.Master.m_ranking.GetRankingClassFromRankingInfo(this.rankingUpClass.ranking_rate, this.rankingUpClass.ranking, getPoint);
			if (upClass != null)
			{
				upRankingClassName = upClass.name;
			}
		}

		// クラス情報.
		var classData = m_ranking.GetRankingClassFromRankingInfo(ranking_percentage, ranking_order, getPoint);
		if (classData != null)
		{
			rankingClass = classData.ranking_class;
		}

		// さらに RankingConfig を取得する.
		var rankingConfig = this.GetRankingConfig();
		if (rankingConfig != null)
		{
			this.rankingClassColor = rankingConfig.GetClassColor(rankingClass);
			this.rankingClassTexture = rankingConfig.GetClassTexture(rankingClass);
		}

		// ランク表示.
		RankingMyInfo rankingMyInfo = this.GetComponentFromName<RankingMyInfo>("@MyRankingSet");
		if (rankingMyInfo != null)
		{
			// maxPoint is passed as the item CN, which RankingMyInfo uses to look up the item's
			// name and unit.
			rankingMyInfo.SetRankingMyInfo(ranking_order, ranking_my_point, upClassPoint, rankingClass, upRankingClassName, (ranking_percentage / RANKING_PERCENT), this.rankingClassColor, this.rankingClassTexture, isAggregating, maxPoint);
		}

		RankingPoint rankingPoint = this.GetComponentFromName<RankingPoint>("@Exchange_set");
		if (rankingPoint != null)
		{
			rankingPoint.SetRankingPtInfo(rankingRemainPoint, maxPoint);
		}

		if (rankingClassList.Count >= 0)
		{
			RankingTriangleInfoManager triangle = this.GetComponentFromName<RankingTriangleInfoManager>("RankingTriangle_set");
			if (triangle != null)
			{
				triangle.Init(ranking_order, getPoint, (ranking_percentage / RANKING_PERCENT), rankingClass, rankingClassList);
			}
		}

		// タイトルの下にランキングの終了期間を表示.
		var rankingPeriod = this.GetComponentFromName<Text>("@RankingPeriod");
		if (rankingPeriod != null)
		{
			rankingPeriod.text = endTimeStr;
		}

		// タイトルの画像を指定のやつにする.
		var titleSet = this.GetComponentFromName<RankingTitleInfo>("RankingTitleSet");
		if (titleSet != null)
		{
			titleSet.SetRankingTitleInfo(eventData.image_path);
		}

		// 現在開催シーンによって表示を変えるコルーチン.
		this.StartCoroutine(this.IsActiveObjEachScene());

		// ボタンを設定する.
		InitPushButtons();

		// フォロー情報を取得.
		StartCoroutine(ReqFollowData());

		FadeManager.FadeIn(0.3f);

		// Runs only while the ranking tutorial is not yet cleared.
		if (!TutorialManager.IsClear(Tutorial.Ranking))
		{
			TutorialManager.Play(Tutorial.Ranking);
		}
	}

	/// <summary>
	/// Called when master data or event data is missing. It hides this screen, fades in, and passes
	/// SceneLoader.Back as the popup's OK handler.
	/// </summary>
	private void BackHome()
	{
		this.gameObject.SetActive(false);
		FadeManager.FadeIn(0.3f);

		var popup = PopupManager.Create<PopupOK>("PopupOK");
		string strTemp = "ランキングが終了しました。";
		popup.Init(strTemp, SceneLoader.Back);
	}

	/// <summary>
	/// 現在開催シーンによって表示を変えるコルーチン.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator IsActiveObjEachScene()
	{
		// All three lookups must succeed, or no branch changes anything. EventOpen is checked
		// first, so it wins over IsAggregating when both are set. When open, both buttons are
		// enabled; when aggregating, both are disabled and the aggregate mark shows; otherwise the
		// end mark shows and only the table button works. With no yield before yield break,
		// StartCoroutine runs this to the end at once.
		var rankingTitleInfo = this.GetComponentFromName<RankingTitleInfo>("RankingTitleSet");
		var exbattleButton = this.GetComponentFromName<MultiImageButton>("@EXbattle");
		var tableButton = this.GetComponentFromName<MultiImageButton>("@RankingTableButton");

		// 現在開催中のランキング情報を見ている場合.
		if (this.loader.GetBool(SceneLoader_Ranking.sceneFlag_EventOpen))
		{
			if (rankingTitleInfo != null && exbattleButton != null && tableButton != null)
			{
				rankingTitleInfo.SetActiveAggregate(false);
				rankingTitleInfo.SetActiveEnd(false);
				exbattleButton.interactable = true;
				tableButton.interactable = true;
			}
		}
		// 前回のランキング情報を見ている場合.
		else if (this.loader.GetBool(SceneLoader_Ranking.sceneFlag_IsAggregating))
		{
			if (rankingTitleInfo != null && exbattleButton != null && tableButton != null)
			{
				rankingTitleInfo.SetActiveAggregate(true);
				rankingTitleInfo.SetActiveEnd(false);
				exbattleButton.interactable = false;
				tableButton.interactable = false;
			}
		}
		else
		{
			if (rankingTitleInfo != null && exbattleButton != null && tableButton != null)
			{
				rankingTitleInfo.SetActiveAggregate(false);
				rankingTitleInfo.SetActiveEnd(true);
				exbattleButton.interactable = false;
				tableButton.interactable = true;
			}

		}
		yield break;
	}

	/// <summary>
	/// Each call adds the listeners again, so a second call would make every button act twice.
	/// Handlers read m_currentRankingCN when clicked, not when they are added.
	/// </summary>
	public void InitPushButtons()
	{
		// 交換ボタン.
		var exchangeButton = this.GetComponentFromName<Button>("@ExchangesButton");
		if (exchangeButton != null)
		{
			exchangeButton.onClick.AddListener(() =>
			{
				SceneLoader_Shop_Exchange.Load(Shop_ExchangeScene.ShopExchangeSceneTabType.Exchange, PageManagerExchange.ExchangePageTabType.Limited, SceneLoader_Shop_Exchange.BackSceneType.Ranking);
				SEManager.Play("se101");
			});
		}

		// 説明ボタン.
		var ruleButton = this.GetComponentFromName<Button>("@Rule");
		if (ruleButton != null)
		{
			ruleButton.onClick.AddListener(() =>
			{
				SEManager.Play("se101");
				WebViewManager.Open(WebViewURLType.SportsFestival);
			});
		}

		// ランキング一覧ボタン.
		var tableButton = this.GetComponentFromName<Button>("@RankingTableButton");
		if (tableButton != null)
		{
			tableButton.onClick.AddListener(() =>
			{
				SceneLoader_RankingTable.Load(m_currentRankingCN);
			});
		}

		// ランキング報酬ボタン.
		var rewardButton = this.GetComponentFromName<Button>("@RewardSetButton");
		if (rewardButton != null)
		{
			rewardButton.onClick.AddListener(() =>
			{
				SceneLoader_RankingReward.Load();
				SEManager.Play("se101");
			});
		}

		// EXバトル遷移ボタン.
		var exBattleButton = this.GetComponentFromName<MultiImageButton>("@EXbattle");
		if (exBattleButton != null)
		{
			exBattleButton.onClick.AddListener(() =>
			{
				var questList = HERO.QuestData.GetExBattleQuestDataListFromRankingCN(this.m_currentRankingCN, true);
				GameObject quest = this.InstantiatePrefab(null, "Town_EX");
				quest.GetComponent<TownQuestExBattle>().Init(questList);
				SEManager.Play("se101");
			});
		}

		// After the ranking scene unloads, the town scene loads only when at least one finished
		// free agent quest exists.
		var closeRanking = this.GetComponentFromName<RankingClose>("CloseRanking");
		if (closeRanking != null)
		{
			closeRanking.UnLoadScene(() =>
			{
				SceneLoader.Unload<SceneLoader_Ranking>();
				// 開拓先シーンへ向かう.
				if (HERO.QuestData.GetFinishFreeAgentQuestDataCount() > 0)
				{
					SceneLoader_Town.Load();
				}
			});
		}
	}

	// フォロー情報を要求.
	private IEnumerator ReqFollowData()
	{
		// Sends the follow-info request and then waits as long as NetworkManager reports a request
		// running. The response is not read here.
		var api = new ReqFollowInfo();
		NetworkManager.ConnectBy(api);
		while (NetworkManager.IsExec)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Rangkingのランクの表示色や、バナー画像が格納されているコンフィグを取得する。
	/// </summary>
	/// <returns>Rangkingのランクコンフィグ.</returns>
	public RankingConfig GetRankingConfig()
	{
		// 対象のランキングのインスタンスを作成
		const string target = "RankingConfig";
		// Looks for a RankingConfig on an object named RankingConfig under this object. If none is
		// found, it instantiates the prefab of that name as a child, and it returns null when that
		// also fails.
		RankingConfig config = AppUtil.FindObjectFromName<RankingConfig>(this.gameObject, target);
		if (config != null)
		{
			return config;
		}

		// 見つからないのでインスタンスを生成.
		GameObject inst = this.InstantiatePrefab(this.gameObject, target);
		if (inst != null)
		{
			RankingConfig retconfig = inst.GetComponent<RankingConfig>();
			return retconfig;
		}
		return null;
	}

}
