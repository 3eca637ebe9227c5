/*
 * Builds the reward list screen. For each class of the latest ranking it instantiates a row,
 * colours it, sets the class texture and adds every reward of that class, highlighting the row for
 * the player's class. The player's class comes from the cached ranking response and master data.
 * Colours and textures come from a RankingConfig found or instantiated under this object, and the
 * close button unloads this scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

public class RankingRewardManager : UIBase
{
	// 報酬一覧を並べる親オブジェクト.
	[SerializeField]
	private GameObject content;

	/// <summary>
	/// These fields hold lookups made in RewardInfoPlay; rankingRewardInfo and rankingClassImage
	/// are overwritten for each row.
	/// </summary>
	private RankingConfig r_config;
	private HERO.Net.ResRRanking.RankingSelf rankingSelf;
	private MstRanking.RankingClass rankingClass;
	private RankingRewardInfo rankingRewardInfo;
	private RawImage rankingClassImage;

	// ボタンを押したらシーンをアンロードする.
	private void Start()
	{
		// 報酬情報を流す.
		if (this.content != null)
		{
			// The coroutine has no yield before it finishes, so StartCoroutine builds the whole
			// list at once.
			StartCoroutine(this.RewardInfoPlay());
		}

		var closeRanking = this.GetComponentFromName<RankingClose>("CloseRanking");
		if (closeRanking != null)
		{
			closeRanking.UnLoadScene(() =>
			{
				SceneLoader.Unload<SceneLoader_RankingReward>();
			});
		}
	}

	// 報酬情報再生.
	// クラスごとの報酬一覧を生成する.
	private IEnumerator RewardInfoPlay()
	{
		var m_ranking = MasterDataManager.Master.m_ranking;
		if (m_ranking == null)
		{
			yield break;
		}

		var ranking = NetworkManager.ResponseCache.r_ranking;

		// ランキングで使用するコンテンツをアタッチする.
		var viewPort = this.GetComponentFromName<Transform>("Viewport");
		if (viewPort == null)
		{
			yield break;
		}
		var scrollView = this.GetComponentFromName<ScrollRect>("Scroll View");
		if (scrollView == null)
		{
			yield break;
		}

		// 自分のランキング情報格納変数.
		int rankingOrder = 0;
		// rankingClass stays 0 when there is no cached response or no matching class, so it can
		// then match only a class numbered 0.
		int rankingClass = 0;
		int ranking_pt_persent = 0;

		// 自分のクラスかどうか.
		bool highLight = false;

		// 最新ランキング.
		var latestRankingData = m_ranking.GetLatestRankingData();

		// ranking情報取得.
		int ranking_cn = 0;
		if (latestRankingData != null)
		{
			// ranking_cn stays 0 when there is no latest ranking data.
			ranking_cn = latestRankingData.ranking_cn;
		}

		if (ranking != null)
		{
			this.rankingSelf = ranking.GetRankingMyInfo();
			if (this.rankingSelf != null)
			{
				ranking_pt_persent = rankingSelf.ranking_rate;
				rankingOrder = this.rankingSelf.ranking;
				this.rankingClass = m_ranking.GetRankingClassFromRankingInfo(ranking_pt_persent, rankingOrder, ranking.ranking_count);
			}
		}

		if (this.rankingClass != null)
		{
			rankingClass = this.rankingClass.ranking_class;
		}

		// ランキング一覧取得.
		var rankingClassList = m_ranking.GetRankingClassFromCN(ranking_cn);
		if (rankingClassList == null)
		{
			yield break;
		}

		// ランキングコンフィグ取得.
		this.r_config = this.GetRankingConfig();
		if (this.r_config == null)
		{
			yield break;
		}


		for (int i = 0; i < rankingClassList.Count; i++)
		{
			// ランキング報酬一覧.
			var rankingRewardList = m_ranking.GetRewardListFromClass(ranking_cn, rankingClassList[i].ranking_class);
			// A missing reward list ends the whole loop, so no later class gets a row.
			if (rankingRewardList == null)
			{
				break;
			}

			highLight = (rankingClass == rankingClassList[i].ranking_class);

			// ランキング報酬が報酬内容を追加していく.
			GameObject rankingObj = this.InstantiatePrefab(this.content, "listitem_RankingReward");
			if (rankingObj != null)
			{
				this.rankingRewardInfo = rankingObj.GetComponent<RankingRewardInfo>();
				this.rankingClassImage = AppUtil.FindObjectFromName<RawImage>(rankingObj, "@RankingClass");
			}

			// シーン内からランキングのクラスの色を引っ張ってくる.
			Color classColor = this.r_config.GetClassColor(rankingClassList[i].ranking_class);

			// テクスチャを取得する.
			Texture classTexture = this.r_config.GetClassTexture(rankingClassList[i].ranking_class);

			// ランキングのクラスイメージをランキングの順位に応じて格納させる.
			if (this.rankingClassImage != null)
			{
				this.rankingClassImage.texture = classTexture;
			}

			if (this.rankingRewardInfo != null)
			{
				// 報酬情報セッティングメソッドを使用.
				if (classColor != default(Color))
				{
					this.rankingRewardInfo.GetComponent<Image>().color = new Color(classColor.r, classColor.g, classColor.b);
				}

				for (int j = 0; j < rankingRewardList.Count; j++)
				{
					this.rankingRewardInfo.SetRewardInfo(rankingRewardList[j], rankingClassList[i], highLight);
				}
			}
			rankingObj.SetActive(true);
		}

		yield break;
	}


	/// <summary>
	/// Rangkingのランクの表示色や、バナー画像が格納されているコンフィグを取得する。
	/// </summary>
	/// <returns>Rangkingのランクコンフィグ.</returns>
	public RankingConfig GetRankingConfig()
	{
		// 対象のランキングのインスタンスを作成.
		const string target = "RankingConfig";
		// Same lookup as RankingManager.GetRankingConfig: a child named RankingConfig, otherwise a
		// new instance of that prefab, otherwise null.
		RankingConfig config = AppUtil.FindObjectFromName<RankingConfig>(this.gameObject, target);
		if (config != null)
		{
			return config;
		}

		// 見つからないのでインスタンスを生成.
		GameObject inst = this.InstantiatePrefab(this.transform.gameObject, target);
		if (inst != null)
		{
			RankingConfig retconfig = inst.GetComponent<RankingConfig>();
			return retconfig;
		}
		return null;
	}

}
