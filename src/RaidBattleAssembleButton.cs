/*
 * Shows a raid banner button only while a raid is open, and opens the raid quest popup when tapped
 * or when NotificationManager asks for it. CheckOpenRaid shows the banner if a raid is open now.
 * Otherwise it polls server time each second until the most recent raid from master data starts,
 * shows the banner, waits for the raid's end, hides it and checks again. Opening the popup first
 * fetches the quest list if the response cache lacks it, and a rank limitation on the button shows
 * its own popup instead.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBattleAssembleButton : UIBase
{
	[SerializeField]
	private GameObject popupParentNode;

	[SerializeField]
	private GameObject rootObj;

	private bool questInfoApiError;

	private bool Visible
	{
		get
		{
			return rootObj.gameObject.GetActive();
		}
		set
		{
			rootObj.gameObject.SetActive(value);
		}
	}

	private void OnEnable()
	{
		StartCoroutine(ChangeToLoopAnimation_IE());
	}

	private void Start()
	{
		rootObj.GetComponent<ButtonEx>().AddOnClickAction(OnTapThis, 0);
		CheckOpenRaid();
	}

	private void CheckOpenRaid()
	{
		// Hidden until one of the checks below shows it; with no open raid and no raid in master
		// data it stays hidden.
		Visible = false;
		if (QuestData.IsOpenRaid())
		{
			Visible = true;
			return;
		}
		List<MstRaid.Raid> mostRecentRaidQuestDataListFromMaster = QuestData.GetMostRecentRaidQuestDataListFromMaster();
		if (mostRecentRaidQuestDataListFromMaster != null && mostRecentRaidQuestDataListFromMaster.Count > 0)
		{
			StartCoroutine(CheckOpenRaid_IE(mostRecentRaidQuestDataListFromMaster[0]));
		}
	}

	private IEnumerator CheckOpenRaid_IE(MstRaid.Raid nextRaidQuestData)
	{
		DateTime openTimeDT = nextRaidQuestData.StartTimeDT;
		while (NetworkManager.ServerTime < openTimeDT)
		{
			yield return new WaitForSeconds(1f);
		}
		Visible = true;
		yield return CheckCloseRaid_IE(nextRaidQuestData);
	}

	private IEnumerator CheckCloseRaid_IE(MstRaid.Raid nextRaidQuestData)
	{
		DateTime closeTimeDT = nextRaidQuestData.EndTimeDT;
		while (NetworkManager.ServerTime < closeTimeDT)
		{
			yield return new WaitForSeconds(1f);
		}
		Visible = false;
		// Restarts the cycle for the next raid.
		CheckOpenRaid();
	}

	private IEnumerator ChangeToLoopAnimation_IE()
	{
		Animation animation = rootObj.GetComponent<Animation>();
		string introAnimationName = "PopupAssembleBanner_in";
		string loopAnimationName = "PopupAssembleBanner_Loop";
		// The intro is not restarted if it is already playing, and the loop plays once it ends.
		if (!animation.IsPlaying(introAnimationName))
		{
			animation.Play(introAnimationName);
		}
		while (animation.IsPlaying("PopupAssembleBanner_in"))
		{
			yield return null;
		}
		animation.Play(loopAnimationName);
	}

	private void OnTapThis()
	{
		TownLimitationByRank component = rootObj.GetComponent<TownLimitationByRank>();
		if (component == null || !component.CurrentLimitation)
		{
			EventBonusGetter.ResetEventBonusEnergyList();
			ShowRaidQuestPopup();
		}
		else
		{
			component.ShowLimitationPopup(null, null);
		}
	}

	private void ShowRaidQuestPopup()
	{
		StartCoroutine(ShowRaidQuestPopup_IE());
		// Cleared at once so Update does not start a second popup on the next frame.
		NotificationManager.SharedInstance.NeedsOpenRaidPopup = false;
	}

	private IEnumerator ShowRaidQuestPopup_IE()
	{
		if (NetworkManager.ResponseCache == null || NetworkManager.ResponseCache.r_quest_list == null || NetworkManager.ResponseCache.r_quest_list.questList == null)
		{
			yield return StartCoroutine(GetQuestInfo_IE());
			// A failed quest info request ends here with no popup.
			if (questInfoApiError)
			{
				yield break;
			}
		}
		SEManager.Play("se101");
		TeamData teamData = HERONetwork.TeamInfo.GetDataFromMain(1);
		// Plays a voice line for the character in position 1 of main team 1.
		CharacterVoice.Play(CharacterVoice.Voice.villains, teamData.GetCharacterDataFromPosition(1).CharacterCN);
		List<ResRQuestList.QuestEx> openRaidQuestDataList = QuestData.GetOpenRaidQuestDataList();
		if (openRaidQuestDataList == null || openRaidQuestDataList.Count == 0)
		{
			PopupManager.Create<PopupOK>("PopupOK").Init("開催中のXクライシスがありません。");
		}
		else
		{
			EventBonusGetter.CreateEventBonusDataFromQuest(openRaidQuestDataList);
			this.InstantiatePrefab(popupParentNode, "MultiRaid_DifficultChoice3").GetComponent<TownQuestRaid>().Init(openRaidQuestDataList, true);
		}
	}

	private IEnumerator GetQuestInfo_IE()
	{
		questInfoApiError = false;
		ReqQuestInfo api = new ReqQuestInfo();
		api.OnFinishEvent += ((bool bError) => questInfoApiError = bError);
		NowLoadingManager.IsEnabled = true;
		NetworkManager.ConnectBy(api);
		while (NetworkManager.IsExec)
		{
			yield return null;
		}
		NowLoadingManager.IsEnabled = false;
	}

	private void Update()
	{
		// A pending request is handled only when taps are not blocked, so it waits for other
		// operations to finish.
		if (!TapBlockManager.IsEnabled && NotificationManager.SharedInstance.NeedsOpenRaidPopup)
		{
			TownLimitationByRank component = rootObj.GetComponent<TownLimitationByRank>();
			if (component == null || !component.CurrentLimitation)
			{
				ShowRaidQuestPopup();
			}
			else
			{
				component.ShowLimitationPopup(null, null);
				// The request is consumed even when only the limitation popup appears.
				NotificationManager.SharedInstance.NeedsOpenRaidPopup = false;
			}
		}
	}
}
