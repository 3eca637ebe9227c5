/*
 * Fills one reward row. Each call adds one reward icon with its count under the serialized parent,
 * writes the class bounds into the rank label, and shows or hides the You mark for the player's
 * class.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;

public class RankingRewardInfo : UIBase
{

	[SerializeField]
	private GameObject commonIconPrefab;

	[SerializeField]
    private GameObject commonIconPrefabParent;

	public void SetRewardInfo(MstRanking.RankingReward _rankingReward, MstRanking.RankingClass _rankingClass, bool isRankingMyClass)
	{
		// オブジェクトをインスタンス化する.
		GameObject iconObject = InstantiatePrefab(this.commonIconPrefabParent, this.commonIconPrefab);
		CommonIcon commonIcon = iconObject.GetComponent<CommonIcon>();
		commonIcon.Init(_rankingReward.content_type, _rankingReward.content_cn, null);

		// ランクを表示させる.
		Text rank = this.GetComponentFromName<Text>("@Rank");
		string upperStr = _rankingClass.upper.ToString("0.01");
		string lowerStr = _rankingClass.lower.ToString("0.00");
	
		// The label is a format template replaced in place, so only the first matching call writes
		// the bounds. A lower bound of 5 prints as "5.00".
		if (rank != null && _rankingClass.ranking_class == _rankingReward.ranking_class)
		{
			rank.text = string.Format(rank.text, upperStr, lowerStr);
		}

		// 個数を表示させる.
		commonIcon.IsCount = true;
		commonIcon.UpdateCount(_rankingReward.num);

		// もし自分のランキングに該当する場合、自分のアイコンを表示させる.
		Transform you = this.GetComponentFromName<Transform>("@YouIcon");
		if (you != null)
		{
			// もし自分のランキングに該当する場合.
			if (isRankingMyClass == true)
			{
				you.gameObject.SetActive(true);
			}
			else
			{
				you.gameObject.SetActive(false);
			}
		}
	}

}
