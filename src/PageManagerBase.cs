/*
 * Base for list page managers: it forwards filter toggles to the owning scene when one is set and
 * gives subclasses an empty purchase-count hook.
 */
using UnityEngine;
using HERO;

public class PageManagerBase : UIBase
{
    public Shop_ExchangeScene ParentScene { get; protected set; }

    public void FilterSwitch(bool flg)
    {
        if ( ParentScene == null )
            return;

        ParentScene.FilterSwitch(flg);
    }

    public virtual void IncrementBuyCount(int shop_id, int changeCount)
    {
        // オーバーライド用
    }

}
