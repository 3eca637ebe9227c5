/*
 * Request sent to "Ranking/realtime" with type and ranking_cn. IsValid lacks override, so it hides
 * ReqBase.IsValid and runs only through a ReqRankingInfo-typed reference.
 */
namespace HERO.Net
{
    public class ReqRankingInfo : ReqBase
    {
        public int type;
        public int ranking_cn;

        public ReqRankingInfo()
        { }

        public override string ApiName()
        {
            return "Ranking/realtime";
        }

        public bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
