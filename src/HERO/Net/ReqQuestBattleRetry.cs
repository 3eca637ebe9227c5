/*
 * Parameterless request for "Quest/battleRetry"; the class supplies only the path, and IsValid
 * returns ReqBase's verdict.
 */
namespace HERO.Net
{
    public class ReqQuestBattleRetry : ReqBase
    {
        public ReqQuestBattleRetry()
        { }

        public override string ApiName()
        {
            return "Quest/battleRetry";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
