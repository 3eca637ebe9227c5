/*
 * Sets up one gasha page. Init reads the master entries for the page and wires a single-roll and a
 * multi-roll button by draw count, showing prices, discount marks, remaining draw limits and the
 * event period. A roll click goes through RollButton_OnClick, which checks the cost and opens
 * either a confirm popup that starts DrawRequest or a shortage popup. The IsPopUp flag and the
 * SinglePrice and MultiplePrice fields are shared between these steps, so Init must run before any
 * click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

using HERO;
using HERO.Net;
using HERO.Net.Master;

public class GashaPageManager : GashaPageBase {

	MultiImageButton SingleButton, MultipleButton;

	/// <summary>
	/// Entries for this page; index 0 supplies the pick-up, tab, period and the targets of the
	/// purchase and rate buttons, so the list must not be empty.
	/// </summary>
	private List<MstGasha.Gasha> GashaData = new List<MstGasha.Gasha>();

	/// <summary>
	/// Each entry with draw 1 sets up the single button and each with draw 2 to 11 the multiple
	/// button; entries outside that range set up no button but still reach SetLimitDraw.
	/// </summary>
	public void Init(List<MstGasha.Gasha> g_data) {
		GashaData = g_data;

		GashaPickUp(GashaData[0].lot_cn);

		SingleButton = this.GetComponentFromName<MultiImageButton>("@SingleRollButton");
		MultipleButton = this.GetComponentFromName<MultiImageButton>("@MultipleRollButton");

		foreach (MstGasha.Gasha data in GashaData) {
			if (data.draw == 1) {
				SinglePrice = new MstPrice.Price();
				SinglePrice = MasterDataManager.Master.m_price.GetDataFromCN(data.price_cn);
				SingleButton.gameObject.SetActive(true);

				// Copied into a local so the click closure carries this entry.
				MstGasha.Gasha gashaData = data;
				ButtonEx btn;
				btn = SingleButton.GetComponent<ButtonEx>();
				btn.AddOnClickAction(()=>{
					RollButton_OnClick(gashaData);
				});

				Transform img = SingleButton.gameObject.FindObjectFromName<Transform>("image", false);
				// A discount_rate of 0 shows the plain image and 1 shows the Discount mark; any
				// other value hides both.
				if (img != null) img.gameObject.SetActive(data.discount_rate == 0);
				Transform discount = SingleButton.gameObject.FindObjectFromName<Transform>("Discount", false);
				if (discount != null) discount.gameObject.SetActive(data.discount_rate == 1);

			}
			else if (data.draw <= 11  && data.draw > 1) {
				MultiplePrice = new MstPrice.Price();
				MultiplePrice = MasterDataManager.Master.m_price.GetDataFromCN(data.price_cn);
				MultipleButton.gameObject.SetActive(true);

				MstGasha.Gasha gashaData = data;
				ButtonEx btn;
				btn = MultipleButton.GetComponent<ButtonEx>();
				btn.AddOnClickAction(()=>{
					RollButton_OnClick(gashaData);
				});

				Transform img = MultipleButton.gameObject.FindObjectFromName<Transform>("image", false);
				if (img != null) img.gameObject.SetActive(data.discount_rate == 0);
				Transform discount = MultipleButton.gameObject.FindObjectFromName<Transform>("Discount", false);
				if (discount != null) discount.gameObject.SetActive(data.discount_rate == 1);
			}

			// Runs for every entry; SetLimitDraw decides which button, if any, shows the count.
			SetLimitDraw(data);
		}

		// Only tab 0 shows the period, and only when both times are set; a missing time leaves the
		// background as it was, while any other tab hides it.
		if (GashaData[0].tab == 0) {
			if (!string.IsNullOrEmpty(GashaData[0].start_time) && !string.IsNullOrEmpty(GashaData[0].end_time)) {
				System.DateTime dt;
				if (System.DateTime.TryParse(GashaData[0].end_time, out dt)) {
					// One second is taken off, so an end at midnight shows as 23:59 of the day
					// before; if parsing fails, the text is left unchanged but the background
					// still appears.
					dt = dt.Subtract(new System.TimeSpan(0, 0, 1));
					this.GetComponentFromName<Text>("@GashaPeriodText").text = string.Format("開催期間 : {0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2} まで", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
				}
				this.GetComponentFromName<RectTransform>("@GashaPeriodBg").gameObject.SetActive(true);
			}
		}
		else {
			this.GetComponentFromName<RectTransform>("@GashaPeriodBg").gameObject.SetActive(false);
		}

		if (SinglePrice != null) DrawPrice(SinglePrice, SingleButton);
		if (MultiplePrice != null) DrawPrice(MultiplePrice, MultipleButton);

		CreatePickUpSlide(g_data[0]);
		ButtonEvent();
	}

	/// <summary>
	/// The draw count picks the price: 1 uses SinglePrice and any other count uses MultiplePrice.
	/// If the player can pay, a confirm popup offers the draw; if not, the shortage popup depends
	/// on the price's content type.
	/// </summary>
	void RollButton_OnClick(MstGasha.Gasha gashaData) {

		Debug.Log(string.Format("RollButton_OnClick id:{0}, gasha_cn:{1}, drawCount:{2}", gashaData.id, gashaData.gasha_cn, gashaData.draw));

		// Blocks a second popup while one is open; each cancel or close callback below resets the
		// flag and restores the UI.
		if (IsPopUp) return;
		IsPopUp = true;

		bool isAchieved = false;
		MstPrice.Price price;
		if (gashaData.draw == 1) {
			isAchieved = CheckAchievedCondition(SinglePrice);
			price = SinglePrice;
		}
		else {
			isAchieved = CheckAchievedCondition(MultiplePrice);
			price = MultiplePrice;
		}

		if (isAchieved) {


			SEManager.Play("se101");
			var popUp = PopupManager.Create<RollPopUp>("@RollConfirmPopUp");
			popUpObject = popUp.gameObject;
			popUp.Init(gashaData, 
			           price, 
			           () => {
				// The UI is locked during the request, and when it finishes SetLimitDraw refreshes
				// this entry's remaining count.
				UIBehavior(false);
				StartCoroutine(DrawRequest(gashaData, () => {
					SetLimitDraw(gashaData);
				}));
			},
                () => {
				IsPopUp = false;
				UIBehavior(true);
			});
		}
		else {
			SEManager.Play("se103");
			var priceData = MasterDataManager.Master.m_price.GetDataFromCN(gashaData.price_cn);
			switch (priceData.content_type) {
			case MstPrice.ContentType.Hero:
			case MstPrice.ContentType.Koin:
				var pickUpPopUp = PopupManager.Create<PopupOK> ("PopupOK");
				popUpObject = pickUpPopUp.gameObject;
				pickUpPopUp.Init (MasterDataManager.Master.m_item.GetDataFromCN (priceData.content_cn).name + "が\n不足しています。",
					() => {
						IsPopUp = false;
						UIBehavior (true);
					});
				break;
			case MstPrice.ContentType.Gem:
				var lackConfirmPopUp = PopupManager.Create<PopupYN>("@LackConfirmPopUp");
				popUpObject = lackConfirmPopUp.gameObject;
				// For content_cn 1 the body text names the paid currency from the user data;
				// accepting opens the shop exchange for this entry.
				if (priceData.content_cn == 1) {
					popUpObject.FindObjectFromName<Text>("@Bodytext").text = string.Format("{0}が足りません", HERONetwork.UserData.GetPayMoneyPaidName);
				}
				lackConfirmPopUp.Init("確認",
					() => {
						SceneLoader_Shop_Exchange.Load(gashaData);
					},
					() => {
						IsPopUp = false;
						UIBehavior(true);
					});
				break;
			}
		}
		Debug.Log("RollButton_OnClick End");
	}

	/// <summary>
	/// Uses the single button for a draw count of 1 or less and the multiple button for 2 to 11.
	/// For example, a limit of 3 with 3 draws recorded gives 0, which disables the button; nothing
	/// here enables it again. An entry with no limit or no player draw info changes nothing.
	/// </summary>
	void SetLimitDraw(MstGasha.Gasha data) {
		if (data.limit_draw == null) return;

		MultiImageButton btn = null;
		if (data.draw <= 1) {
			btn = SingleButton;
		} else if (data.draw <= 11 && data.draw > 1) {
			btn = MultipleButton;
		}

		var gachaData = HERONetwork.GashaInfo.GetDataFromID(data.id);
		if (gachaData == null || btn == null) return;

		var timesLimited = btn.gameObject.FindObjectFromName<RectTransform>("TimesLimited");
		timesLimited.gameObject.SetActive(true);

		int availableCount = data.limit_draw.Value - gachaData.DrawCount;
		if (availableCount <= 0) btn.interactable = false;

		timesLimited.gameObject.FindObjectFromName<Text>("@num").text = availableCount.ToString();
	}

	protected override void ButtonEvent () {
		base.ButtonEvent();
		ButtonEx btn = this.GetComponentFromName<ButtonEx>("@PurchaseButton");
		// Old actions are removed first, so repeated calls leave one handler on each button.
		btn.RemoveAllOnClickAction();
		btn.AddOnClickAction(()=>{
			SEManager.Play("se101");
			SceneLoader_Shop_Exchange.Load(GashaData[0]);
		});

		btn = this.GetComponentFromName<ButtonEx>("@EmissionRateButton");
		btn.RemoveAllOnClickAction();
		btn.AddOnClickAction(()=>{
			SEManager.Play("se101");
			WebViewManager.OpenGasha(GashaData[0].id);
		});
	}

	/// <summary>
	/// Fixed master id of the tutorial gasha; GashaScene looks up the same value.
	/// </summary>
	private const int tutorial_ID = 99999999;

	/// <summary>
	/// Shows only the tutorial draw. The multiple button calls TutorialGasha with the fixed entry,
	/// the purchase, rate, slide and back controls are hidden, and page sliding is turned off. Init
	/// is not called, so SingleButton and MultipleButton stay unset.
	/// </summary>
	public void Init_Tutorial() {
		MstGasha.Gasha data = MasterDataManager.Master.m_gasha.GetDataFromID(tutorial_ID);

		this.GetComponentFromName<RectTransform>("@MultipleRollButton").gameObject.SetActive(true);
		this.GetComponentFromName<Button>("@MultipleRollButton").onClick.AddListener(()=>{
			TutorialGasha(data);
		});
		this.GetComponentFromName<Text>("@MultipleGashaText").text = "10+1<size=24>連</size>\n<size=28>ガシャ</size>";

		this.GetComponentFromName<Text>("@GashaPeriodText").text = "初回無料、チュートリアル10+1連ガシャ";

		this.GetComponentFromName<RectTransform>("@TransactionLawButton").gameObject.SetActive(false);
		this.GetComponentFromName<RectTransform>("@PurchaseButton").gameObject.SetActive(false);
		this.GetComponentFromName<RectTransform>("@EmissionRateButton").gameObject.SetActive(false);
		this.GetComponentFromName<Transform>("@SlideButtons").gameObject.SetActive(false);

		this.GetComponentFromName<SlideJudgeManager>("@GashaPage").enabled = false;
		this.GetComponentFromName<SelectPageMarker>("@SelectPageMarks").Init(0);

		StartCoroutine(this.GetComponentFromName<PickUpImageManager>("@GashaMainPanel").Init_NonPickUp(data));

		BGMManager.Play("1");

		this.GetComponentFromName<Button>("@BackBtn").gameObject.SetActive(false);
	}
}
