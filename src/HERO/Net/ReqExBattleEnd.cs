/*
 * Request for "ExBattle/end" carrying quest identifiers, a clear value and SkillInfo entries; it
 * keeps ReqBase's IsValid without an override.
 */
using HERO.Net.Classes;

namespace HERO.Net
{
    public class ReqExBattleEnd : ReqBase
    {
        public int quest_type;

        public int quest_cn;

        public int clear;

        public SkillInfo[] skill_info;

        public ReqExBattleEnd()
        { }

        public override string ApiName()
        {
            return "ExBattle/end";
        }
    }
}
