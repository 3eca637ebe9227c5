/*
 * Request for "User/transfer" carrying user id and password, endemic_code, platform,
 * platform_user_id, ad_id and client_version. It answers true to IsIgnoreSession, and its IsValid
 * adds nothing beyond ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqUserTransfer : ReqBase
    {
        public ReqUserTransfer()
        { }

        public override string ApiName()
        {
            return "User/transfer";
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public string user_id { get; set; }
        public string user_passwd { get; set; }
        public string endemic_code { get; set; }
        public int platform { get; set; }
        public string platform_user_id { get; set; }
        public string ad_id { get; set; }
        public int  client_version { get; set;}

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
