/*
 * Parameterless request for "Tutorial/info"; its IsValid override returns ReqBase.IsValid's result
 * unchanged.
 */
namespace HERO.Net
{
    public class ReqTutorialInfo : ReqBase
    {
        public ReqTutorialInfo()
        { }

        public override string ApiName()
        {
            return "Tutorial/info";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
