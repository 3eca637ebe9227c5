/*
 * Request for "Quest/battleStart" with quest_type, quest_cn, team_no, acall_help and an acall_attr
 * array of ACallAttr entries, each holding one int attr; IsValid adds no check of its own, so a
 * null acall_attr passes this override.
 */
namespace HERO.Net
{
    public class ReqQuestBattleStart : ReqBase
    {
        public int quest_type;

        public int quest_cn;

        public int team_no;

        public int acall_help;

        public ACallAttr[] acall_attr;

        // Inner Class
        public class ACallAttr
        {
            public int attr; }

        public ReqQuestBattleStart()
        { }

        public override string ApiName()
        {
            return "Quest/battleStart";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
