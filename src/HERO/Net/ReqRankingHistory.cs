/*
 * Request for "Ranking/history" with type and ranking_cn. IsValid lacks override, so it hides
 * ReqBase.IsValid and runs only through a ReqRankingHistory-typed reference.
 */
namespace HERO.Net
{
    public class ReqRankingHistory : ReqBase
    {
        public int type;
        public int ranking_cn;

        public ReqRankingHistory()
        { }

        public override string ApiName()
        {
            return "Ranking/history";
        }

        public bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
