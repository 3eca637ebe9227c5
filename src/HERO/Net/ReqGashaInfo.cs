/*
 * Parameterless request for "Gasha/info"; its IsValid override only forwards ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqGashaInfo : ReqBase
    {
        public ReqGashaInfo()
        { }

        public override string ApiName()
        {
            return "Gasha/info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
