/*
 * Shows the player's count of the ranking point item together with the item's name, unit and icon,
 * all looked up from the item CN. The icon stays hidden until its asset bundle finishes loading
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net.Master;
using HERO;

public class RankingPoint : UIBase
{

	public void SetRankingPtInfo(int _rankingPt, int rankingPtItemCN)
	{
		// ranking_pt_item_cn 取得.
		MstItem.Item _ranking_pt_item = MasterDataManager.Master.m_item.GetDataFromCN(rankingPtItemCN);

		// マスタデータから名前と単位を取得して格納する.
		Text nameText = this.GetComponentFromName<Text>("@rankingPtName");
		string itemName = string.Empty;
		string itemUnit = string.Empty;
		if (_ranking_pt_item != null)
		{
			itemName = _ranking_pt_item.name;
			itemUnit = _ranking_pt_item.unit;
		}

		if (nameText != null)
		{
			nameText.text = string.Format(nameText.text, itemName);
		}

		Text ptText = this.GetComponentFromName<Text>("@Point");
		if (ptText != null)
		{
			// A count of 1500 with unit U prints as "1,500U".
			ptText.text = string.Format("{0:#,0}{1}", _rankingPt, itemUnit);
		}

		// アイコン画像を取得.
		RawImage iconImage = this.GetComponentFromName<RawImage>("@icon");
		if (iconImage != null)
		{
			ItemData modelData = new ItemData(rankingPtItemCN, 1);
			if (modelData != null)
			{
				iconImage.gameObject.SetActive(false);

				// 非同期に画像を取得.
				AssetBundleManager.GetAssetAsync(modelData.IconAssetPath, (UnityEngine.Object asset, bool error) =>
				{
					Debug.Log(string.Format("RankingPoint.SetRankingPtInfo : {0} load assetBundle. [{1}][{2}], [{3}]\n{4}", error ? "Failed" : "Success", modelData.IconAssetPath, (asset != null ? asset.ToString() : "null"), this.ToString(), AppUtil.GetFullPathInHierarchy(iconImage.transform)));

					// Unity's overloaded equality treats a destroyed component as null, so the
					// callback stops if this panel was destroyed while the asset loaded. On an
					// error the icon stays hidden.
					if (this == null)
					{
						return;
					}

					if (error)
					{
						return;
					}

					iconImage.gameObject.SetActive(true);
					iconImage.texture = asset as Texture;
				});
			}
		}

	}

}
