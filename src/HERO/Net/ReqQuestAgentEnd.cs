/*
 * Parameterless request for "Quest/agentEnd"; its IsValid override returns ReqBase.IsValid's
 * result and nothing more.
 */
namespace HERO.Net
{
    public class ReqQuestAgentEnd : ReqBase
    {
        public ReqQuestAgentEnd()
        { }

        public override string ApiName()
        {
            return "Quest/agentEnd";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
