/*
 * Extends PopupYN to show a present's icon, name and amount, with an OK button that runs DidTapYes
 * and then sets CloseFlg.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;
using HERO;

public class PopupPresentSend : PopupYN
{
	public void Init(int contentType,int contentCN, int num)
	{
		// Stays false until OK is tapped, and is set only after DidTapYes returns.
		CloseFlg = false;
		GetComponentFromName<Button>("@OkButton").gameObject.SetActive(true);
		GetComponentFromName<Button>("@OkButton").onClick.AddListener(() => {
			DidTapYes();
			CloseFlg = true;
		});
		
		Transform iconRoot = GetComponentFromName<Transform>("@ItemIcon");
		if (iconRoot == null)
		{
			// Without @ItemIcon, only the OK button is set up.
			return;
		}
		MstContentBase itemMst = MstContentBase.GetContentMst(contentType, contentCN);
		LoadApplyImage li = GetComponentFromName<LoadApplyImage>("@icon");
		if (li != null) li.LoadIcon(itemMst, null);

		// Thousands separators are added: 12345 becomes "12,345", and 0 becomes "0".
		string valueText = string.Format("{0:#,0}", num);

		Text titleText = GetComponentFromName<Text>("@ItemTitleText");
		if (titleText != null) titleText.text = itemMst.Name + " " + valueText + itemMst.Unit;

		Text numText = GetComponentFromName<Text>("@IconNum");
		if (numText != null) numText.text = "×" + valueText;
	}

	public bool CloseFlg{ get; private set; }
}
