/*
 * Parameterless request for "Shop/info"; its IsValid override only forwards ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqShopInfo : ReqBase
    {
        public ReqShopInfo()
        { }

        public override string ApiName()
        {
            return "Shop/info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
