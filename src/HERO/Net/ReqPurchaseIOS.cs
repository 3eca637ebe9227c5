/*
 * Request for "Shop/purchaseIOS" carrying receipt and TransactionID strings; it keeps ReqBase's
 * IsValid.
 */
namespace HERO.Net
{
    public class ReqPurchaseIOS : ReqBase
    {
        public ReqPurchaseIOS()
        { }

        public override string ApiName()
        {
            return "Shop/purchaseIOS";
        }

        public string receipt { get; set; }

        public string TransactionID { get; set; }
    }
}
