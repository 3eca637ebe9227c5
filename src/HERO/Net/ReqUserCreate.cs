/*
 * Request for "User/create" carrying create_code, endemic_code, platform, platform_user_id, ad_id
 * and client_version. It answers true to IsIgnoreSession, and IsValid adds no checks, so unset
 * strings stay null and unset ints stay 0.
 */
namespace HERO.Net
{
    public class ReqUserCreate : ReqBase
    {
        public ReqUserCreate()
        { }

        public override string ApiName()
        {
            return "User/create";
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public string create_code { get; set; }
        public string endemic_code { get; set; }
        public int platform { get; set; }
        public string platform_user_id { get; set; }
        public string ad_id { get; set; }
        public int client_version { get; set; }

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
