/*
 * Request for "Model/rarityUp" carrying one model_id; IsValid adds no check beyond
 * ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqModelRarityUp : ReqBase
    {
        public int model_id;

        public ReqModelRarityUp()
        { }

        public override string ApiName()
        {
            return "Model/rarityUp";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
