/*
 * Request for "User/passwd" carrying a user_passwd string; it has no IsValid override.
 */
namespace HERO.Net
{
    public class ReqUserPasswd : ReqBase
    {
        public ReqUserPasswd()
        { }

        public override string ApiName()
        {
            return "User/passwd";
        }

        public string user_passwd { get; set; }
    }
}
