/*
 * Parameterless request for "Team/info"; its IsValid override only forwards ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqTeamInfo : ReqBase
    {
        public ReqTeamInfo()
        { }

        public override string ApiName()
        {
            return "Team/info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
