/*
 * Request for "Team/main" carrying type and team_no as int properties, both 0 unless set; IsValid
 * adds no check beyond ReqBase.
 */
namespace HERO.Net
{
    public class ReqTeamMain : ReqBase
    {
        public ReqTeamMain()
        { }

        public override string ApiName()
        {
            return "Team/main";
        }

        public int type { get; set; }

        public int team_no { get; set; }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
