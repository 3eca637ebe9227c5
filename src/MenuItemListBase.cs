/*
 * Fills one row of the item scroll view. On each Reload it asks MenuItemList for the item at the
 * row's index and writes that item's icon, name, detail and held count.
 */
using HERO;
using HERO.Net;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;

public class MenuItemListBase : InfinityBaseItem
{
    // プレハブからCommonIconobjを取る
    [SerializeField]
    private GameObject commomIcon_In;

    // データ読み込みはMenuItemListからする
    [SerializeField]
    private MenuItemList ItemData;

    public override void Reload(InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);

        ReloadIcon(_index);
    }
    private void ReloadIcon(int index)
    {
        var icon = commomIcon_In.GetComponentInChildren<CommonIcon>(true);
        ItemData itemdata = ItemData.GetItemDataFromIndex(index);
        // Rows are reused, so the icon is reactivated before a null entry can hide it again; a
        // null entry leaves the texts as they were.
        icon.gameObject.SetActive(true);
        if (itemdata == null)
        {
            icon.gameObject.SetActive(false);
            return;
        }

        icon.name = itemdata.ItemID.ToString();
        var name = AppUtil.FindObjectFromName<Text>(gameObject, "@name", true);
        if (name != null)
        {
            name.text = itemdata.Name;
        }
        var detail = AppUtil.FindObjectFromName<Text>(gameObject, "@detail", true);
        if (detail != null)
        {
            detail.text = itemdata.Detail;
        }
        var num = AppUtil.FindObjectFromName<Text>(gameObject, "@num", true);
        if (num != null)
        {
            // Groups thousands, so 12345 becomes 12,345, followed by the item's unit.
            var countText = string.Format("{0:#,0}", itemdata.Count);
            num.text = string.Format("所持数 {0} {1}", countText, itemdata.Unit);
        }
        icon.Init(itemdata, null, null);
    }
}
