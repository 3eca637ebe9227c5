/*
 * Parameterless request for "Present/info"; its IsValid override only forwards ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqPresentInfo : ReqBase
    {
        public ReqPresentInfo()
        { }

        public override string ApiName()
        {
            return "Present/info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
