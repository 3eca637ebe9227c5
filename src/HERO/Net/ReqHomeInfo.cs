/*
 * Parameterless request for "Home/Info"; its IsValid override only forwards ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqHomeInfo : ReqBase
    {
        public ReqHomeInfo()
        { }

        public override string ApiName()
        {
            return "Home/Info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
