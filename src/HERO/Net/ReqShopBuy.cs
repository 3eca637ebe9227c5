/*
 * Request for "Shop/buy" carrying shop_cn, approach and change_cnt as ints, each 0 unless set;
 * IsValid adds no check beyond ReqBase.
 */
namespace HERO.Net
{
    public class ReqShopBuy : ReqBase
    {
        public int shop_cn;
        public int approach;
        public int change_cnt;
        public ReqShopBuy()
        { }

        public override string ApiName()
        {
            return "Shop/buy";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
