/*
 * Drives a step-up gasha page. From a list of gasha master entries sharing one gasha_cn, it
 * selects the user's current step and shows the step counter, price, period and discount, then
 * wires the buttons. GetNowStepGashaData reads the completed step from GashaStepInfo and picks the
 * next one; past the last step it follows step_type, and it returns to step 1 when CheckResetTime
 * reports a reset. The draw button opens a confirmation popup when the price condition is met, or
 * a shortage popup otherwise. A completed draw reselects the step and refreshes the UI after a
 * short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net;
using static HERO.Net.Master.MstGasha;
using static HERO.Net.Master.MstItem;
using static HERO.Net.Master.MstPrice;
using UnityEngine;
using UnityEngine.UI;

public class StepUpGashaManager : GashaPageBase
{
	private List<Gasha> m_mstGashaList;
	private Gasha m_mstGashaData;
	private int m_gashaCN;
	private MultiImageButton m_gashaBotton;
	private BannerImageManager m_banner;
	private Price m_mstPrice = new Price();

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(List<Gasha> data, BannerImageManager banner)
	{
		// The list must be non-empty, and its first entry's gasha_cn identifies the step progress
		// for all steps.
		m_mstGashaList = data;
		m_banner = banner;
		m_gashaCN = m_mstGashaList[0].gasha_cn;
		m_gashaBotton = GetComponentFromName<MultiImageButton>("@ContinuityButton", true);

		// m_gashaBotton is assigned before this call because step selection may change its
		// interactable state. Every later call reads the selected m_mstGashaData.
		GetNowStepGashaData();
		GashaPickUp(m_mstGashaData.lot_cn);

		AppUtil.FindObjectFromName<Text>(m_gashaBotton.gameObject, "@NowText", true).text = m_mstGashaData.step_no.ToString();
		// The maximum shown is the number of entries, so step 2 of a 5-entry list reads "2" and
		// "/5".
		AppUtil.FindObjectFromName<Text>(m_gashaBotton.gameObject, "@MaxText", true).text = string.Format("/{0}", m_mstGashaList.Count);

		m_mstPrice = HERO.Net.Master.MasterDataManager.Master.m_price.GetDataFromCN(m_mstGashaData.price_cn);
		DrawPrice(m_mstPrice, m_gashaBotton);

		SetLimitTime();
		CreatePickUpSlide(m_mstGashaData);

		ButtonEvent();
	}

	/// <summary>
	/// ガシャボタンが押された時
	/// </summary>
	private void GashaButton()
	{
		if (IsPopUp)
		{
			return;
		}
		// Set before any popup opens, so further taps are ignored until a cancel or close callback
		// clears it.
		IsPopUp = true;
		bool achieved = CheckAchievedCondition(m_mstPrice);
		if (achieved)
		{
			SEManager.Play("se101");
			RollPopUp popUp = PopupManager.Create<RollPopUp>("@RollConfirmPopUp", null);
			popUpObject = popUp.gameObject;
			// Yes disables the UI and sends the draw request. When the request completes, it
			// reselects the step from the updated step info, refreshes the labels and changes the
			// top image.
			popUp.Init(m_mstGashaData, m_mstPrice, delegate
			{
				UIBehavior(false);
				StartCoroutine(DrawRequest(m_mstGashaData, delegate
				{
					GetNowStepGashaData();
					StartCoroutine(RefreshUI());
					ChangeTopImage(m_mstGashaData);
				}));
			}, delegate
			{
				IsPopUp = false;
				UIBehavior(true);
			});
		}
		else
		{
			SEManager.Play("se103");
			// Type 10 offers a route to the shop exchange, and type 30 shows an OK popup naming
			// the missing item.
			switch (m_mstPrice.content_type)
			{
			case 10:
			{
				PopupYN popup = PopupManager.Create<PopupYN>("@LackConfirmPopUp", null);
				popUpObject = popup.gameObject;
				popup.Init("確認", delegate
				{
					SceneLoader_Shop_Exchange.Load(m_mstGashaData);
				}, delegate
				{
					IsPopUp = false;
					UIBehavior(true);
				});
				break;
			}
			case 30:
			{
				Item item = HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(m_mstPrice.content_cn);
				PopupOK popup = PopupManager.Create<PopupOK>("PopupOK", null);
				popUpObject = popup.gameObject;
				popup.Init(item.name + "が\n不足しています。", delegate
				{
					IsPopUp = false;
					UIBehavior(true);
				});
				break;
			}
			}
		}
	}

	/// <summary>
	/// 開催期間を設定する
	/// </summary>
	private void SetLimitTime()
	{
		// Only tab 0 shows a period, and only when both times are set. With tab 0 and a missing
		// time, the background's active state is left unchanged.
		if (m_mstGashaData.tab == 0)
		{
			if (!string.IsNullOrEmpty(m_mstGashaData.start_time) && !string.IsNullOrEmpty(m_mstGashaData.end_time))
			{
				DateTime result;
				if (DateTime.TryParse(m_mstGashaData.end_time, out result))
				{
					// One second is subtracted so an end exactly on the hour reads as the minute
					// before; an end_time of 00:00 displays as 23:59 of the previous day. If
					// parsing fails, the background is still shown with its existing text.
					result = result.Subtract(new TimeSpan(0, 0, 1));
					GetComponentFromName<Text>("@GashaPeriodText", true).text = string.Format("開催期間 : {0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2} まで", result.Year, result.Month, result.Day, result.Hour, result.Minute);
				}
				GetComponentFromName<RectTransform>("@GashaPeriodBg", true).gameObject.SetActive(true);
			}
		}
		else
		{
			GetComponentFromName<RectTransform>("@GashaPeriodBg", true).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ボタンにイベント追加
	/// </summary>
	protected override void ButtonEvent()
	{
		base.ButtonEvent();

		m_gashaBotton.gameObject.SetActive(true);
		ButtonEx button = m_gashaBotton.GetComponent<ButtonEx>();
		button.RemoveAllOnClickAction();
		button.AddOnClickAction(GashaButton);

		SetDiscountImage();

		button = GetComponentFromName<ButtonEx>("@PurchaseButton", true);
		button.RemoveAllOnClickAction();
		button.AddOnClickAction(delegate
		{
			SEManager.Play("se101");
			SceneLoader_Shop_Exchange.Load(m_mstGashaData);
		});

		button = GetComponentFromName<ButtonEx>("@EmissionRateButton", true);
		button.RemoveAllOnClickAction();
		button.AddOnClickAction(delegate
		{
			SEManager.Play("se101");
			WebViewManager.OpenGasha(m_mstGashaData.id);
		});
	}

	/// <summary>
	/// 割引画像を表示する
	/// </summary>
	private void SetDiscountImage()
	{
		if (m_gashaBotton == null) { return; }

		if (m_mstGashaData == null) { return; }

		var image = AppUtil.FindObjectFromName<Transform>(m_gashaBotton.gameObject, "image");
		// discount_rate 0 shows the normal "image" child and 1 shows "Discount"; any other value
		// hides both.
		if (image != null) { image.gameObject.SetActive(m_mstGashaData.discount_rate == 0); }

		var Discount = AppUtil.FindObjectFromName<Transform>(m_gashaBotton.gameObject, "Discount");
		if (Discount != null) { Discount.gameObject.SetActive(m_mstGashaData.discount_rate == 1); }
	}

	/// <summary>
	/// UIを更新する
	/// </summary>
	private IEnumerator RefreshUI()
	{
		// Waits half a second before rereading the step data and updating the labels.
		yield return new WaitForSeconds(0.5f);

		AppUtil.FindObjectFromName<Text>(m_gashaBotton.gameObject, "@NowText", true).text = m_mstGashaData.step_no.ToString();

		m_mstPrice = HERO.Net.Master.MasterDataManager.Master.m_price.GetDataFromCN(m_mstGashaData.price_cn);
		DrawPrice(m_mstPrice, m_gashaBotton);

		SetLimitTime();

		m_banner.RefreshUI(m_mstGashaData);

		SetDiscountImage();
	}

	/// <summary>
	/// 現在のステップガシャのデータを取得する
	/// </summary>
	private void GetNowStepGashaData()
	{
		GashaStepData data = HERONetwork.GashaStepInfo.GetDataFromCN(m_gashaCN);
		// StepNO is the last completed step, so the next one is StepNO + 1; for example, StepNO 2
		// selects step 3. A null result means the list has been finished.
		m_mstGashaData = GetGashaDataFromStepNO(data.StepNO + 1);

		if (m_mstGashaData == null)
		{
			int? step_type = m_mstGashaList[0].step_type;
			if (step_type.HasValue)
			{
				switch (step_type.Value)
				{
				// At the end of the list, step_type 1 stays on the last step and disables the
				// button, and 2 wraps to step 1. A null or other type leaves m_mstGashaData null.
				case 1:
					m_mstGashaData = GetGashaDataFromStepNO(data.StepNO);
					m_gashaBotton.interactable = false;
					break;
				case 2:
					m_mstGashaData = GetGashaDataFromStepNO(1);
					break;
				}
			}
		}

		// A reset overrides the choice above, returns to step 1 and re-enables a button disabled
		// by step_type 1.
		bool flag = HERONetwork.GashaStepInfo.CheckResetTime(data);
		if (flag)
		{
			m_mstGashaData = GetGashaDataFromStepNO(1);
			if (!m_gashaBotton.interactable)
			{
				m_gashaBotton.interactable = true;
			}
		}
	}

	/// <summary>
	/// 指定したステップ番号のガシャを返す
	/// </summary>
	private Gasha GetGashaDataFromStepNO(int stepNo)
	{
		// Matches only entries whose nullable step_no has a value equal to stepNo; Find returns
		// null when none matches.
		return m_mstGashaList.Find((Gasha i) => { int? step_no = i.step_no; return step_no.GetValueOrDefault() == stepNo && step_no.HasValue; });
	}
}
