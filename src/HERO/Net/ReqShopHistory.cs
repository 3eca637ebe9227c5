/*
 * Parameterless request for "Shop/history"; its IsValid override only forwards ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqShopHistory : ReqBase
    {
        public ReqShopHistory()
        { }

        public override string ApiName()
        {
            return "Shop/history";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
