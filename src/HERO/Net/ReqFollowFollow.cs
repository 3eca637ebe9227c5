/*
 * Request for "Follow/follow" carrying the target user_id string; IsValid never inspects user_id,
 * so only ReqBase can reject a null one.
 */
namespace HERO.Net
{
    public class ReqFollowFollow : ReqBase
    {
        public string user_id;

        public ReqFollowFollow()
        { }

        public override string ApiName()
        {
            return "Follow/follow";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
