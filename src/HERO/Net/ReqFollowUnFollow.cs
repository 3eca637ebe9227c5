/*
 * Request for "Follow/unfollow", with a lower-case path, carrying a string user_id; IsValid adds
 * nothing to ReqBase's check.
 */
namespace HERO.Net
{
    public class ReqFollowUnFollow : ReqBase
    {
        public string user_id;

        public ReqFollowUnFollow()
        { }

        public override string ApiName()
        {
            return "Follow/unfollow";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
