/*
 * Team-build request for Team/build, sending type, team_no, name and an equip array through its
 * public properties. Each Equip describes one position with a model, an attr value and ten energy
 * slots, three skill and seven equip. GetEnergyID and SetEnergyID reach those slots through a
 * single index, so callers can loop over all ten.
 */
namespace HERO.Net
{
    /// <summary>
    /// team build api.
    /// Teamを作成<br>.
    /// </summary>
    public class ReqTeamBuild : ReqBase
    {
        public override string ApiName()
        {
            return "Team/build";
        }

        /// <summary>
        /// All Equip properties are public, so each appears in the request JSON under its own name.
        /// </summary>
        public class Equip
        {
            public int position { get; set; }
            public int model_id { get; set; }
            public int attr { get; set; }

            public int skill_energy_id1 { get; set; }
            public int skill_energy_id2 { get; set; }
            public int skill_energy_id3 { get; set; }

            public int equip_energy_id1 { get; set; }
            public int equip_energy_id2 { get; set; }
            public int equip_energy_id3 { get; set; }
            public int equip_energy_id4 { get; set; }
            public int equip_energy_id5 { get; set; }
            public int equip_energy_id6 { get; set; }
            public int equip_energy_id7 { get; set; }

            public Equip()
            {

            }

            /// <summary>
            /// Indexes 0 to 2 map to the skill slots and 3 to 9 to the equip slots; for example 4
            /// returns equip_energy_id2. Any other index returns 0, the same value as an empty
            /// slot.
            /// </summary>
            public int GetEnergyID(int energyIndex)
            {
                switch(energyIndex)
                {
                    case 0: return skill_energy_id1;
                    case 1: return skill_energy_id2;
                    case 2: return skill_energy_id3;
                    case 3: return equip_energy_id1;
                    case 4: return equip_energy_id2;
                    case 5: return equip_energy_id3;
                    case 6: return equip_energy_id4;
                    case 7: return equip_energy_id5;
                    case 8: return equip_energy_id6;
                    case 9: return equip_energy_id7;
                    default: return 0;
                }
            }
            
            /// <summary>
            /// Uses the same index mapping as GetEnergyID; an index outside 0 to 9 changes nothing.
            /// </summary>
            public void SetEnergyID( int energyIndex , int value )
            {
                switch(energyIndex)
                {
                    case 0: skill_energy_id1 = value; break;
                    case 1: skill_energy_id2 = value; break;
                    case 2: skill_energy_id3 = value; break;
                    case 3: equip_energy_id1 = value; break;
                    case 4: equip_energy_id2 = value; break;
                    case 5: equip_energy_id3 = value; break;
                    case 6: equip_energy_id4 = value; break;
                    case 7: equip_energy_id5 = value; break;
                    case 8: equip_energy_id6 = value; break;
                    case 9: equip_energy_id7 = value; break;
                    default: break;
                }
            }

            /// <summary>
            /// Zeros all ten energy slots but leaves position, model_id and attr unchanged.
            /// </summary>
            public void ClearEnergy()
            {
                skill_energy_id1 = 0;
                skill_energy_id2 = 0;
                skill_energy_id3 = 0;
                equip_energy_id1 = 0;
                equip_energy_id2 = 0;
                equip_energy_id3 = 0;
                equip_energy_id4 = 0;
                equip_energy_id5 = 0;
                equip_energy_id6 = 0;
                equip_energy_id7 = 0;
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public int type { get; set; }

        /// <summary>
        /// Gets the team no.
        /// </summary>
        /// <value>The team no.</value>
        public int team_no { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string name { get; set; }

        /// <summary>
        /// Gets the equip.
        /// </summary>
        /// <value>The equip.</value>
        public Equip[] equip { get; set; }

        /// <summary>
        /// Adds no checks; the base IsValid returns true.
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
