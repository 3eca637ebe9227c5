/*
 * Parameterless request whose ApiName returns "Model/into"; IsValid only defers to ReqBase.
 */
namespace HERO.Net
{
    public class ReqModelInfo : ReqBase
    {
        public ReqModelInfo()
        { }

        public override string ApiName()
        {
            return "Model/into";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
