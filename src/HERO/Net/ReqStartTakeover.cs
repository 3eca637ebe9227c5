/*
 * Request for "takeover/StartTakeover" carrying old and new user ids, old and new login passwords
 * and an int code_reset. Like ReqGetTakeoverTargetID, it answers true to IsTakeoverUrl and
 * IsIgnoreSession, and its IsValid only returns ReqBase's result.
 */
namespace HERO.Net
{
    public class ReqStartTakeover : ReqBase
    {
        public string user_id_old { get; set; }
        public string user_id_new { get; set; }
        public string login_password_old { get; set; }
        public string login_password_new { get; set; }
        public int code_reset { get; set; }

        public ReqStartTakeover()
        { }

        public override string ApiName()
        {
            return "takeover/StartTakeover";
        }

        public override bool IsTakeoverUrl()
        {
            return true;
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public override bool IsValid()
        {
            if (false == base.IsValid())
            {
                return false;
            }

            return true;
        }
    }
}
