/*
 * Request for "User/preCreate" carrying only endemic_code; it answers true to IsIgnoreSession and
 * keeps ReqBase's IsValid.
 */
namespace HERO.Net
{
    public class ReqUserPreCreate : ReqBase
    {
        public ReqUserPreCreate()
        { }

        public override string ApiName()
        {
            return "User/preCreate";
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public string endemic_code { get; set; }
    }
}
