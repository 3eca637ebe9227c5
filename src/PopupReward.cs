/*
 * Lists rewards for reward lot codes as rows under "Grid". The array overload adds everything as
 * one block; the RewardCNInfo overload adds a title row and then that group's rewards. Within each
 * block, codes of 0 are skipped, lots are merged and deduplicated by content type and code, and
 * entries with no content are skipped. InitCommon then wires close and scrolls to the top.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PopupReward : UIBase
{
	public class RewardCNInfo
	{
		public RewardCNInfo(string name, List<int> cnList)
		{
			RewardName = name;
			RewardCNList = cnList;
		}
		public string RewardName { get; private set; }
		public List<int> RewardCNList { get; private set; }
	}

	public void Init(params int[] rewardCNList)
	{
		AddRewards(new List<int>(rewardCNList));
		InitCommon();
	}

	public void Init(List<RewardCNInfo> rewardCNInfoList)
	{
		var parent = GetComponentFromName<RectTransform>("Grid").gameObject;
		foreach (RewardCNInfo info in rewardCNInfoList)
		{
			var titleObj = InstantiatePrefab(parent, "Bonus_Reward_Title");
			Text title = AppUtil.FindObjectFromName<Text>(titleObj, "Text", true);
			title.text = info.RewardName;
			AddRewards(info.RewardCNList);
		}
		InitCommon();
	}

	private void AddRewards(List<int> rewardCNList)
	{
		List<MstRewardLot.RewardLot> rewardLotList = new List<MstRewardLot.RewardLot>();
		MstRewardLot mstRewardLot = MasterDataManager.Master.m_reward_lot;
		// With no reward lot master, the block adds nothing, though a title row may already have
		// been added.
		if (mstRewardLot == null)
		{
			return;
		}
		foreach (int rewardCN in rewardCNList)
		{
			if (rewardCN != 0) rewardLotList.AddRange(mstRewardLot.GetDataFromRewardLotCNAll(rewardCN));
		}
		// Duplicates are removed only within one call. Codes [5,5] show each reward once, but a
		// reward in two groups appears in both.
		var distinctRewardList = rewardLotList.Distinct(MstRewardLot.CompareFromContentTypeAndContentCN);
		var parent = GetComponentFromName<RectTransform>("Grid").gameObject;
		foreach (var data in distinctRewardList)
		{
			HeroContent content = HeroContent.CreateContentInfo(data.content_type, data.content_cn);
			if (content == null) continue;
			var rewardObj = InstantiatePrefab(parent, "listitem_Reward");
			var iconRoot = AppUtil.FindObjectFromName<RectTransform>(rewardObj, "CommonIcon_in", true);
			CommonIcon icon = InstantiatePrefab(iconRoot.gameObject, "CommonIcon").GetComponent<CommonIcon>();
			AppUtil.FindObjectFromName<Text>(rewardObj, "@name", true).text = content.Name;
			AppUtil.FindObjectFromName<Text>(rewardObj, "@detail", true).text = content.Detail;
			icon.Init(content);
		}
	}

	private void InitCommon()
	{
		GetComponentFromName<Button>("@CloseButton").onClick.AddListener(() => {
			SEManager.Play(AppDefine.SE_ID.PUSH_NO);
			Destroy(this.gameObject);
		});
		
		// スクロールを一番上に移動
		GetComponentFromName<ScrollRect>("ScrollView").verticalNormalizedPosition = 1f;
	}
}
