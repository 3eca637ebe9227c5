/*
 * Request for "Ranking/fixed" with type and ranking_cn. Its IsValid is declared without override,
 * so it hides ReqBase.IsValid and runs only through a ReqRankingFixed-typed reference.
 */
namespace HERO.Net
{
    public class ReqRankingFixed : ReqBase
    {
        public int type;
        public int ranking_cn;

        public ReqRankingFixed()
        { }

        public override string ApiName()
        {
            return "Ranking/fixed";
        }

        public bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
