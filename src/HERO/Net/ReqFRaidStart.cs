/*
 * Request for "FRaid/start" that carries quest_type, quest_cn and team_no; the IsValid override
 * simply returns ReqBase.IsValid's result.
 */
namespace HERO.Net
{
    public class ReqFRaidStart : ReqBase
    {
        public int quest_type;
        public int quest_cn;
        public int team_no;

        public ReqFRaidStart()
        { }

        public override string ApiName()
        {
            return "FRaid/start";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
