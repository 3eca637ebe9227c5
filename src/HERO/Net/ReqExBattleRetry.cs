/*
 * Parameterless request for "ExBattle/retry"; the class only supplies the path, and its IsValid
 * returns whatever ReqBase.IsValid returns.
 */
namespace HERO.Net
{
    public class ReqExBattleRetry : ReqBase
    {
        public ReqExBattleRetry()
        { }

        public override string ApiName()
        {
            return "ExBattle/retry";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
