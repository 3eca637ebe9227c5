/*
 * Request for "ExBattle/start" carrying quest_type, quest_cn, team_no and acall_help as plain
 * ints, each 0 unless set; IsValid adds no check beyond ReqBase.
 */
namespace HERO.Net
{
    public class ReqExBattleStart : ReqBase
    {
        public int quest_type;
        public int quest_cn;
        public int team_no;
        public int acall_help;

        public ReqExBattleStart()
        { }

        public override string ApiName()
        {
            return "ExBattle/start";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
