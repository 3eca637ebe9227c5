/*
 * Request for "Follow/search" keyed by a string user_id; IsValid returns ReqBase's verdict without
 * looking at user_id.
 */
namespace HERO.Net
{
    public class ReqFollowSearch : ReqBase
    {
        public string user_id;

        public ReqFollowSearch()
        { }

        public override string ApiName()
        {
            return "Follow/search";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
