/*
 * Request for the "Energy/rankUp" API path, carrying one base_energy_id; IsValid adds no check
 * beyond ReqBase.IsValid.
 */
namespace HERO.Net
{
    public class ReqEnergyRankUp : ReqBase
    {
        public int base_energy_id;

        public ReqEnergyRankUp()
        { }

        public override string ApiName()
        {
            return "Energy/rankUp";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
