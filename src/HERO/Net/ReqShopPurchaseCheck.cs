/*
 * Request for "Shop/purchaseCheck" carrying shop_cn and approach as ints; IsValid returns
 * ReqBase's result and checks neither field.
 */
namespace HERO.Net
{
    public class ReqShopPurchaseCheck : ReqBase
    {
        public int shop_cn;
        public int approach;

        public ReqShopPurchaseCheck()
        { }

        public override string ApiName()
        {
            return "Shop/purchaseCheck";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
