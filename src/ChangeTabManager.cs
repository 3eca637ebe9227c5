/*
 * Selects a starting tab in the gasha tab group and brings the matching content panel to the
 * front. InitTabs must run before ChangeTabs or CheckLimitedGasha, because it fills the CashaTabs
 * array both of them read.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTabManager : UIBase
{
    private Toggle[] CashaTabs;

    /// <summary>
    /// インスペクターから指定されていたらそこから開く
    /// </summary>
    public void InitTabs(int tab = 0)
    {
        var parent = GetComponentFromName<ToggleGroup>("@TabIcons", true);
        CashaTabs = parent.GetComponentsInChildren<Toggle>();

        //初期は通常ガシャ
        GameObject onToggleObj = null;

        // The first TabIconManager found becomes the default; a later one replaces it only when
        // its Tab equals the requested tab. For example, with children whose tabs are 0, 1 and 2,
        // a request for 2 picks the third, and a request for 5 keeps the first.
        foreach (TabIconManager item in GetComponentsInChildren(typeof(TabIconManager), true))
        {
            TabIconManager tm = item as TabIconManager;

            if (onToggleObj != null)
            {
                if (tm.Tab != tab)
                {
                    continue;
                }
            }

            onToggleObj = tm.gameObject;
        }

        if (onToggleObj == null)
        {
            return;
        }

        onToggleObj.GetComponent<Toggle>().isOn = true;
        // Turning off raycasts on the selected tab stops it from taking clicks while it is already
        // selected.
        onToggleObj.GetComponent<Image>().raycastTarget = false;

        ChangeTabs();
    }

    /// <summary>
    /// 限定ガシャがあるかどうか
    /// </summary>
    /// <returns></returns>
    private bool CheckLimitedGasha()
    {
        bool isLimited = false;

        // Returns true when any toggle's name matches the first entry of
        // TabIconManager.GashaTab_name.
        foreach (var item in CashaTabs)
        {
            if (item.name == TabIconManager.GashaTab_name[0])
            {
                isLimited = true;
            }
        }

        return isLimited;
    }

    public void ChangeTabs()
    {
        foreach (Toggle cashTab in CashaTabs)
        {
            if (cashTab.isOn)
            {
                // Each toggle has a panel named after it plus "Contents". The selected panel moves
                // to the last sibling slot, so it draws on top; the others move to the front of
                // the sibling order.
                this.GetComponentFromName<RectTransform>(cashTab.gameObject.name + "Contents", true).SetAsLastSibling();
            }
            else
            {
                this.GetComponentFromName<RectTransform>(cashTab.gameObject.name + "Contents", true).SetAsFirstSibling();
            }
        }
    }
}
