/*
 * Request for "Mission/receive" carrying one mission_cn; IsValid passes ReqBase's result through
 * unchanged.
 */
using HERO.Net.Master;

namespace HERO.Net
{
    public class ReqMissionReceive : ReqBase
    {
        public int mission_cn;
        public ReqMissionReceive()
        { }

        public override string ApiName()
        {
            return "Mission/receive";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
