/*
 * Parameterless request for the "Follow/info" path; its IsValid override only forwards
 * ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqFollowInfo : ReqBase
    {
        public ReqFollowInfo()
        { }

        public override string ApiName()
        {
            return "Follow/info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
