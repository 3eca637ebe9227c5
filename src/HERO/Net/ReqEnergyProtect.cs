/*
 * Request for Energy/protect; each energy_list entry pairs an energy_id with a protect integer and
 * is sent as one JSON object, and IsValid adds no check.
 */
namespace HERO.Net
{
    /// <summary>
    /// energyprotect.energy protection api
    /// エナジープロテクト
    /// POST /energy/protect
    /// </summary>
    public class ReqEnergyProtect : ReqBase
    {
        public ReqEnergyProtect()
        {

        }

        public override string ApiName()
        {
            return "Energy/protect";
        }

        /// <summary>
        /// 保護するエナジー
        /// </summary>
        public EnergyList[] energy_list;

        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }

            return true;
        }

        public class EnergyList
        {
            public int energy_id;
            public int protect;
        }
    }
}
