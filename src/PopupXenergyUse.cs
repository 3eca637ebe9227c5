/*
 * Prepares a confirm popup for using one Xenergy item, showing the count before and after use. If
 * the item is missing, or its count is zero or less, the popup hides and destroys itself and opens
 * a shop prompt instead. Otherwise Yes passes the data to DidTapYes, and No plays a sound and
 * closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using HERO;
using HERO.Net;

public class PopupXenergyUse : ItemUseBase
{

    public void Init(int count = 1)
    {
        base.Init(count);

        ItemData data = HERONetwork.ItemInfo.GetDataFromCN( (int)ItemCN.Xenergy);
        
        if ( data == null) {
            data = new ItemData((int)ItemCN.Xenergy, 0);
        }
        if (data.Count <= 0) {
            // まだ未保有の場合は購入ダイアログを表示して終了する
            gameObject.SetActive(false);
            string strMsg = string.Format("{0}がありません。\nショップで購入しますか?", data.Name);
            
            PopupYN popupYN = PopupManager.Create<PopupYN>("PopupYN");
            // The No callback is null, so declining only closes the shop prompt.
            popupYN.Init(
                strMsg,
                () => {
                                SceneLoader_Shop_Exchange.Load();
                        },
                        null
                );
            Destroy(gameObject);
            return;
        }

        
        {
            var val = GetComponentFromName<RectTransform>("@PriceRoot", true).gameObject;

            AppUtil.FindObjectFromName<Text>(val, "@ItemCountBeforeText", true).text = ((int)(data.Count)).ToString();

            // Owning 3 shows 3 before and 2 after.
            int afterItemNum = ((int)(data.Count)) -1;

            AppUtil.FindObjectFromName<Text>(val, "@ItemCountAfterText", true).text = ((int)(afterItemNum)).ToString();

            GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(() => { DidTapYes(data); });
            GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(() => { SEManager.Play("se102"); Destroy(gameObject);
             });
        }
    }
}
