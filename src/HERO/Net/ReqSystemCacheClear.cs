/*
 * Parameterless request for "System/cacheClear" that answers true to IsIgnoreSession; its IsValid
 * override only returns ReqBase.IsValid's result.
 */
namespace HERO.Net
{
    public class ReqSystemCacheClear : ReqBase
    {
        public ReqSystemCacheClear()
        { } 

        public override string ApiName()
        {
            return "System/cacheClear";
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
