/*
 * Request for "Quest/agentStart" carrying quest_type, quest_cn, send_model_id and acall_help as
 * ints, each 0 unless set; IsValid adds no check beyond ReqBase.
 */
namespace HERO.Net
{
    public class ReqQuestAgentStart : ReqBase
    {
        public int quest_type;

        public int quest_cn;

        public int send_model_id;

        public int acall_help;

        public ReqQuestAgentStart()
        { }

        public override string ApiName()
        {
            return "Quest/agentStart";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
