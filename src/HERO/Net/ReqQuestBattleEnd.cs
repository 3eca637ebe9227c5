/*
 * Request for "Quest/battleEnd" carrying quest identifiers, a clear value and SkillInfo entries;
 * it keeps ReqBase's IsValid without an override.
 */
using HERO.Net.Classes;

namespace HERO.Net
{
    public class ReqQuestBattleEnd : ReqBase
    {
        public int quest_type;

        public int quest_cn;

        public int clear;

        public SkillInfo[] skill_info;

        public ReqQuestBattleEnd()
        { }

        public override string ApiName()
        {
            return "Quest/battleEnd";
        }
    }
}
