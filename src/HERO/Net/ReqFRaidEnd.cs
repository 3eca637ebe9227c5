/*
 * Request for "FRaid/end" carrying quest identifiers, acall and clear values, SkillInfo entries
 * and DisconnectUser entries; it does not override IsValid.
 */
using HERO.Net.Classes;

namespace HERO.Net
{
    public class ReqFRaidEnd : ReqBase
    {
        public int quest_type;

        public int quest_cn;

        public int acall;

        public int clear;

        public SkillInfo[] skill_info;

        public DisconnectUser[] disconnect_user;

        public ReqFRaidEnd()
        { }

        public override string ApiName()
        {
            return "FRaid/end";
        }
    }
}
