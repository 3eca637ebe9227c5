/*
 * Request for "Model/unlock" carrying one model_cn; IsValid adds no check beyond ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqModelUnlock : ReqBase
    {
        public int model_cn;

        public ReqModelUnlock()
        { }

        public override string ApiName()
        {
            return "Model/unlock";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
