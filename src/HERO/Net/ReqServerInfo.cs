/*
 * Request for "Server/info" that answers true to IsIgnoreSession and carries an optional
 * client_version; being int?, that value stays null unless set. IsValid just forwards ReqBase.
 */
namespace HERO.Net
{
    public class ReqServerInfo : ReqBase
    {
        public ReqServerInfo()
        { }

        public override string ApiName()
        {
            return "Server/info";
        }

        public override bool IsIgnoreSession()
        {
            return true;
        }

        public int? client_version { get; set; }
        
        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
