/*
 * Request for "Shop/purchaseAndroid" carrying receipt, signature and TransactionID strings; it
 * shares that path with ReqShopPurchaseAndroid and keeps ReqBase's IsValid.
 */
namespace HERO.Net
{
    public class ReqPurchaseAndroid : ReqBase
    {
        public ReqPurchaseAndroid()
        { }

        public override string ApiName()
        {
            return "Shop/purchaseAndroid";
        }

        public string receipt { get; set; }

        public string signature { get; set; }

        public string TransactionID { get; set; }
    }
}
