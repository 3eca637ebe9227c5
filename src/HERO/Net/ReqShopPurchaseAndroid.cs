/*
 * Request for "Shop/purchaseAndroid" holding an int receipt and a string signature; it shares its
 * path with ReqPurchaseAndroid, and IsValid adds no check.
 */
namespace HERO.Net
{
    public class ReqShopPurchaseAndroid : ReqBase
    {
        public int receipt;
        public string signature;
        public ReqShopPurchaseAndroid()
        { }

        public override string ApiName()
        {
            return "Shop/purchaseAndroid";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
