/*
 * Request for "Shop/purchaseIOS" holding an int receipt; it shares its path with ReqPurchaseIOS,
 * and IsValid adds no check.
 */
namespace HERO.Net
{
    public class ReqShopPurchaseIOS : ReqBase
    {
        public int receipt;
        public ReqShopPurchaseIOS()
        { }

        public override string ApiName()
        {
            return "Shop/purchaseIOS";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
