/*
 * Fills the player's own ranking panel: class image, acquired points, rate, points needed for the
 * next class, order and background colour. Start saves the order label's initial text as a format
 * template. SetRankingMyInfo, called by RankingManager, formats the label templates in place using
 * the ranking point item's name and unit from item master data.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net.Master;

public class RankingMyInfo : UIBase
{
	/// <summary>
	/// Format template for the order label, taken from its text before any value is written. It
	/// stays empty if the label is missing.
	/// </summary>
	string defaultRankingPlaceStr = string.Empty;
	private void Start()
	{
		defaultRankingPlaceStr = string.Empty;
		var rankingPlaceText = this.GetComponentFromName<Text>("@RankingPlace");
		if (rankingPlaceText != null)
		{
			defaultRankingPlaceStr = rankingPlaceText.text;
		}
	}

	public void SetRankingMyInfo(int _ranking, long _point, long _upClassPoint, long _rankingClass, string _rankingUpClassName, float _rankingPercent, Color classColor, Texture classTexture, bool isAggregating, int rankingPtItemCN)
	{
		string percentStr;

		// A value of 0.1234 rounds up to 0.13 and prints as "0.13".
		float roundedRankingPercent = RankingManager.RoundRankingPercentage(_rankingPercent);
		percentStr = roundedRankingPercent.ToString("0.00");

		// それぞれを格納する.
		RawImage rankingClass = this.GetComponentFromName<RawImage>("@RankingClass");
		Text acquiredPoint = this.GetComponentFromName<Text>("@AcquiredPoint");
		Text rankingPercentage = this.GetComponentFromName<Text>("@RankingPercentage");
		Text needPoint = this.GetComponentFromName<Text>("@NeedPoint");
		Text upPointText = this.GetComponentFromName<Text>("@NextClassPointSet");
		Text rankingPlace = this.GetComponentFromName<Text>("@RankingPlace");
		Image rankingBack = this.GetComponentFromName<Image>("@MyRankingSet");
		if (rankingClass != null)
		{
			rankingClass.texture = classTexture;
			// During aggregation the texture is still set, but the class image is hidden.
			if (isAggregating == true)
			{
				rankingClass.gameObject.SetActive(false);
			}
		}

		// 獲得ポイント名取得.
		// ranking_pt_item_cn 取得.
		string itemName = string.Empty;
		string itemUnit = string.Empty;
		MstItem.Item _ranking_pt_item = MasterDataManager.Master.m_item.GetDataFromCN(rankingPtItemCN);
		if (_ranking_pt_item != null)
		{
			itemName = _ranking_pt_item.name;
			itemUnit = _ranking_pt_item.unit;
		}

		if (acquiredPoint != null)
		{
			Text acquiredPointText = null;
			Transform child = acquiredPoint.transform.Find("AcquiredPointText");
			if (child != null)
			{
				acquiredPointText = child.GetComponent<Text>();
			}
			if (acquiredPointText != null)
			{
				// Label texts act as format templates and are replaced in place, so their
				// placeholders are used up by the first call.
				acquiredPointText.text = string.Format(acquiredPointText.text, itemName);
			}

			Text pointText = null;
			child = acquiredPoint.transform.Find("Point");
			if (child != null)
			{
				pointText = child.GetComponent<Text>();
			}
			if (pointText != null)
			{
				pointText.text = string.Format(pointText.text, itemUnit);
			}
		}

		// ランキング情報を指定する.
		if (_ranking > 0)
		{
			// An order of 0 or less means the player is outside the ranking, so rate and points
			// show " - ". Otherwise points use group separators: 1234567 prints as "1,234,567".
			if (rankingPercentage != null)
			{
				rankingPercentage.text = string.Format(rankingPercentage.text, percentStr);
			}
			if (acquiredPoint != null)
			{
				acquiredPoint.text = string.Format("{0:#,0}", _point);
			}
		}
		else
		{
			if (rankingPercentage != null)
			{
				rankingPercentage.text = string.Format(rankingPercentage.text, " - ");
			}
			if (acquiredPoint != null)
			{
				acquiredPoint.text = " - ";
			}
		}

		// 上のランクまで必要.
		if (needPoint != null)
		{
			// Class 1 has no class above it, so the needed points show as "0" and the next-class
			// label is hidden.
			if (1 != _rankingClass)
			{
				string upClassPoint = string.Format("{0:#,0}", _upClassPoint);
				needPoint.text = string.Format(needPoint.text, upClassPoint, itemUnit);
			}
			else
			{
				needPoint.text = string.Format(needPoint.text, "0", itemUnit);
			}
		}
		if (upPointText != null)
		{
			// A gap of zero or less hides the label, but its text is still formatted below for any
			// class other than 1.
			if (_upClassPoint <= 0)
			{
				upPointText.gameObject.SetActive(false);
			}
			if (1 != _rankingClass)
			{
				upPointText.text = string.Format(upPointText.text, _rankingUpClassName);
			}
			else
			{
				upPointText.gameObject.SetActive(false);
			}
		}

		// プレイヤーおよびパーティの順位.
		string rankingPlaceStr = string.Empty;
		// With no order, the label is set to empty rather than left showing its template.
		if (0 < _ranking && rankingPlace != null)
		{
			rankingPlaceStr = string.Format(this.defaultRankingPlaceStr, _ranking);
		}
		if (rankingPlace != null)
		{
			rankingPlace.text = rankingPlaceStr;
		}

		// 自分のランキング.
		if (rankingBack != null)
		{
			rankingBack.color = classColor;
		}

	}
}
