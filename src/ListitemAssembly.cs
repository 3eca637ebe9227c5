/*
 * A help-request list item that shows the requester's icon, name, case text and reward points, and
 * counts down the case's remaining time. When the time runs out it removes the request from
 * NotificationManager and closes itself. Tapping respond stops the countdown and sends
 * ReqAcallAnswer, then shows a result popup whose OK closes the item. Close destroys the object
 * and then calls the callback given to Init.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ListitemAssembly : UIBase
{
	[SerializeField]
	private string defaultRestMinuteText = "{0}分";

	[SerializeField]
	private string defaultRestSecondText = "{0:D2}秒";

	private Action m_didTapClose;

	private Coroutine m_closeCountDownCoroutine;

	private MstItem.Item m_mstItemAssemblePoint;

	public void Init(ResDAcallHelp.AcallHelp helpUserData, Action didTapClose)
	{
		LoadCharaIcon(helpUserData.BigIconAssetPath);
		m_closeCountDownCoroutine = StartCoroutine(IECountDownCaseTime(helpUserData));
		// The item master entry with CN 3 supplies the point unit and limit_num used in the texts
		// below.
		m_mstItemAssemblePoint = MasterDataManager.Master.m_item.GetDataFromCN(3);
		this.GetComponentFromName<Text>("@TextPoint").text = helpUserData.point.ToString() + m_mstItemAssemblePoint.unit;
		this.GetComponentFromName<Text>("@case").text = helpUserData.detail;
		this.GetComponentFromName<Text>("@username").text = helpUserData.name;
		this.GetComponentFromName<Button>("@BtnResponse").onClick.AddListener(delegate
		{
			SEManager.Play("se101");
			// Stopped so the countdown cannot close the item while the request is in flight.
			if (m_closeCountDownCoroutine != null)
			{
				StopCoroutine(m_closeCountDownCoroutine);
				m_closeCountDownCoroutine = null;
			}
			StartCoroutine(IEReqReqAcallAnswer(helpUserData));
		});
		m_didTapClose = didTapClose;
	}

	private void LoadCharaIcon(string iconPath)
	{
		AssetBundleManager.GetAssetAsync(iconPath, delegate(UnityEngine.Object asset, bool error)
		{
			if (!(this == null))
			{
				if (!error)
				{
					this.GetComponentFromName<RawImage>("@icon").texture = (asset as Texture2D);
				}
			}
		});
	}

	private IEnumerator IECountDownCaseTime(ResDAcallHelp.AcallHelp helpUserData)
	{
		TimeSpan restTimeSpan = helpUserData.CaseRestTime;
		// Remaining time is read again from the help data every 0.1 seconds. The minute part is
		// left out when it is zero: for example, 125 seconds shows 2 with the minute unit and 05
		// with the second unit, while 45 seconds shows only 45 with the second unit.
		while ((int)restTimeSpan.TotalSeconds > 0)
		{
			int restMinute = restTimeSpan.Minutes;
			int restSecond = restTimeSpan.Seconds;
			string restMinuteStr = string.Empty;
			if (restMinute > 0)
			{
				restMinuteStr = string.Format(defaultRestMinuteText, restMinute);
			}
			string restSecondStr = string.Empty;
			restSecondStr = string.Format(defaultRestSecondText, restSecond);
			this.GetComponentFromName<Text>("@time").text = string.Format("{0}{1}", restMinuteStr, restSecondStr);
			yield return new WaitForSeconds(0.1f);
			restTimeSpan = helpUserData.CaseRestTime;
		}
		if (helpUserData.EndTime >= NetworkManager.ServerTime)
		{
			NotificationManager.SharedInstance.RemoveHelpUserData(helpUserData);
		}
		Close();
	}

	private IEnumerator IEReqReqAcallAnswer(ResDAcallHelp.AcallHelp helpUserData)
	{
		// Another blocking operation is in progress, so this tap is ignored.
		if (TapBlockManager.IsEnabled)
		{
			yield break;
		}
		// Points are read before and after the request to show the gain and the old and new
		// totals.
		int bfAssemblePoint = HERONetwork.ItemInfo.GetCountFromCN(3);
		NowLoadingManager.IsEnabled = true;
		TapBlockManager.IsEnabled = true;
		bool isError = false;
		ReqAcallAnswer api = new ReqAcallAnswer();
		api.help_info_id = helpUserData.help_info_id;
		api.OnFinishEvent += ((bool bError) => isError = bError);
		NetworkManager.ConnectBy(api);
		while (NetworkManager.IsExec)
		{
			yield return null;
		}
		if (!isError)
		{
			NotificationManager.SharedInstance.RemoveHelpUserData(helpUserData);
			int afAssemblePoint = HERONetwork.ItemInfo.GetCountFromCN(3);
			string str = helpUserData.point + m_mstItemAssemblePoint.unit;
			string supportTxt = string.Empty;
			// There are three messages: already at the limit both before and after, limit reached
			// by this gain, or a normal gain of helpUserData.point.
			if (bfAssemblePoint >= m_mstItemAssemblePoint.limit_num && afAssemblePoint >= m_mstItemAssemblePoint.limit_num)
			{
				supportTxt = string.Format("サポートしました。\n\nアッセンブルポイントが\n上限に達しています。\n\n{0:#,0}{1} → {2:#,0}{1}", bfAssemblePoint, m_mstItemAssemblePoint.unit, afAssemblePoint);
			}
			else if (afAssemblePoint >= m_mstItemAssemblePoint.limit_num)
			{
				supportTxt = string.Format("サポートしました。\n\nアッセンブルポイント{0}{2}獲得\nアッセンブルポイントが\n上限に達しました。\n\n{1:#,0}{2} → {3:#,0}{2}", afAssemblePoint - bfAssemblePoint, bfAssemblePoint, m_mstItemAssemblePoint.unit, afAssemblePoint);
			}
			else
			{
				supportTxt = string.Format("サポートしました。\n\nアッセンブルポイント{0}獲得\n\n{1:#,0}{2} → {3:#,0}{2}", str, bfAssemblePoint, m_mstItemAssemblePoint.unit, afAssemblePoint);
			}
			PopupManager.Create<PopupOK>("PopupOK").Init(supportTxt, Close);
		}
		else
		{
			// On a failed request the popup reports that the case is already over, and its OK
			// closes the item.
			PopupManager.Create<PopupOK>("PopupOK").Init("この事件はすでに沈静化されました。", Close);
		}
		NowLoadingManager.IsEnabled = false;
		TapBlockManager.IsEnabled = false;
		yield return !isError;
	}

	private void Close()
	{
		// Destroy is deferred until after the current update loop, so the callback still runs
		// while this item exists.
		UnityEngine.Object.Destroy(base.gameObject);
		if (m_didTapClose != null)
		{
			m_didTapClose();
		}
	}
}
