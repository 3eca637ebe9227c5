/*
 * Request for "Energy/skillUp" that names a target energy_id, an approach value and an array of
 * material entries, each wrapping one energy_id; IsValid defers entirely to ReqBase.
 */
namespace HERO.Net
{
    public class ReqEnergySkillUp : ReqBase
    {
        public int energy_id;
        public int approach;
        public MaterialEnergyList[] material_energy_list;

        // Inner Class
        public class MaterialEnergyList
        {
            public int energy_id; }

        public ReqEnergySkillUp()
        { }

        public override string ApiName()
        {
            return "Energy/skillUp";
        }

        public override bool IsValid()
        {
            if (false == base.IsValid()) { return false; }

            return true;
        }
    }
}
