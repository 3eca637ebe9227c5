using UnityEngine;

namespace HERO.Net
{
    /// <summary>
    /// EnergyLimitUp. energy limit up api
    /// エナジー上限UP
    /// POST /energy/limitup
    /// </summary>
    public class ReqEnergyLimitUp : ReqBase
    {
        /// <summary>
        /// ベースになるエナジーID
        /// </summary>
        public int base_energy_id;

        /// <summary>
        /// 素材になるエナジーID
        /// </summary>
        public int material_energy_id;

        public ReqEnergyLimitUp()
        {

        }

        /// <summary>
        /// The path is "Energy/limitUp", with different casing from the summary above.
        /// </summary>
        public override string ApiName()
        {
            return "Energy/limitUp";
        }

        /// <summary>
        /// Adds no checks beyond the base.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }

            return true;
        }


    }
}
