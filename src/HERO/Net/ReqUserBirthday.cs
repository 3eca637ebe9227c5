/*
 * Request for "User/birthday" carrying a birthday string; it has no IsValid override.
 */
namespace HERO.Net
{
    public class ReqUserBirthday : ReqBase
    {
        public ReqUserBirthday()
        { }

        public override string ApiName()
        {
            return "User/birthday";
        }

        public string birthday { get; set; }
    }
}
