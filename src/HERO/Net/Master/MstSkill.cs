/*
 * Holds the skill master: base skill rows keyed by skill_cn, and per-level rows keyed by skill_cn,
 * level and seq_no that carry activation, targeting, effect and cost data. Lookups filter the two
 * lists with Find or FindAll. GetSkillDataFromTargetQuestNo links them: it finds level rows aimed
 * at given quests, then maps those to their base skill rows. Parse builds a new instance from JSON
 * with LitJson.
 */
using LitJson;
using System.Collections.Generic;

namespace HERO.Net.Master
{
    /// <summary>
    /// スキルマスター
    /// </summary>
    public class MstSkill : MasterDataMember
    {
        #region プロパティ
        public string ver { get; set; }
        public MstSkill.Data data { get; set; }
        #endregion プロパティ

        #region クラス定義
        /// <summary>
        /// スキルデータ定義
        /// </summary>
        public class Data
        {
            public List<Skill> skill { get; set; }
            public List<SkillLevel> skill_level { get; set; }
        }

        /// <summary>
        /// スキルデータ定義
        /// </summary>
        public class Skill
        {
            public int id { get; set; }
            public int skill_cn { get; set; }
            public int kind { get; set; }
            public int sp_kind { get; set; }
            public int char_cn { get; set; }
            public int model_cn { get; set; }
            public string motion_path { get; set; }
            public string skill_name { get; set; }
            public int sp { get; set; }
            public int range { get; set; }
            public int shock_wave { get; set; }
        }

        /// <summary>
        /// スキルレベルデータ定義
        /// </summary>
        public class SkillLevel
        {
            public int id { get; set; }
            public int skill_cn { get; set; }
            public int level { get; set; }
            public int seq_no { get; set; }
            public string skill_detail { get; set; }
            public int activate_type { get; set; }
            public float activate_value { get; set; }
            public int target { get; set; }
            public int target_quest_type { get; set; }
            public int target_quest_no { get; set; }
            public int power { get; set; }
            public int correction_avoid { get; set; }
            public int correction_guard { get; set; }
            public int correction_critical { get; set; }
            public int effect_type { get; set; }
            public float effect_value { get; set; }
            public float effect_time { get; set; }
            public int effect_interval { get; set; }
            [NetworkUtil.ArrowNullAttribute]
            public string effect_path { get; set; }
            [NetworkUtil.ArrowNullAttribute]
            public string icon_path { get; set; }
            public int pow_item_price_cn { get; set; }
            public int pow_price_cn { get; set; }
        }
        #endregion クラス定義

        #region 関数
        public MstSkill.Skill GetDataFromCN(int skill_cn)
        {
            // Returns the first base row with that skill_cn, or null; GetAllDataFromCN returns
            // every one.
            return this.data.skill.Find(i => i.skill_cn == skill_cn);
        }

        public SkillLevel GetLevelDataFromCN(int skill_cn, int level = 1, int seq_no = 1)
        {
            // With the defaults this fetches the level 1, sequence 1 row; a skill with several
            // sequences per level needs seq_no to reach the others.
            return this.data.skill_level.Find(i => i.skill_cn == skill_cn && i.level == level && i.seq_no == seq_no);
        }

        public MstSkill.SkillLevel GetLevelDataFromID(int id)
        {
            return this.data.skill_level.Find(i => i.id == id);
        }

        public List<MstSkill.SkillLevel> GetAllLevelDataFromCN(int cn)
        {
            return this.data.skill_level.FindAll(i => i.skill_cn == cn);
        }

        /// <summary>
        /// Narrows the previous overload to one level, giving every sequence row of that level.
        /// </summary>
        public List<MstSkill.SkillLevel> GetAllLevelDataFromCN(int cn, int level)
        {
            return this.data.skill_level.FindAll(i => i.skill_cn == cn && i.level == level);
        }

        public List<MstSkill.Skill> GetAllDataFromCN(int skill_cn)
        {
            return this.data.skill.FindAll(i => i.skill_cn == skill_cn);
        }
        
        /// <summary>
        /// クエストから発動されるスキルの一覧を取得する
        /// </summary>
        /// <param name="questList"></param>
        /// <param name="isActivateTypeEventQuest"></param>
        /// <returns></returns>
        public List<MstSkill.Skill> GetSkillDataFromTargetQuestNo( List<ResRQuestList.QuestEx> questList, bool isActivateTypeEventQuest)
        {
            // The first pass collects, for each quest, the level rows whose target quest type and
            // number match it. The list keeps first-seen order while the set rejects repeats.
            // SkillLevel does not override equality, so the set compares references and a row
            // targeted by two quests appears once.
            List<MstSkill.SkillLevel> skillLevelList = new List<SkillLevel>();
            HashSet<MstSkill.SkillLevel> skillLevelHashSet = new HashSet<SkillLevel>();
            foreach (ResRQuestList.QuestEx questData in questList)
            {
                List<MstSkill.SkillLevel> list = this.data.skill_level.FindAll
                (
                    delegate (MstSkill.SkillLevel x)
                    {
                        // When isActivateTypeEventQuest is false the activate_type test is skipped
                        // entirely; when true, only rows with activate_type 90 pass.
                        return x.target_quest_type == questData.quest_type && x.target_quest_no == questData.quest_no &&
                           (!isActivateTypeEventQuest || x.activate_type == 90);
                    }
                );

                if (list != null && list.Count > 0)
                {
                    foreach (MstSkill.SkillLevel skilllevel in list)
                    {
                        if (skilllevel != null && !skillLevelHashSet.Contains(skilllevel))
                        {
                            skillLevelList.Add(skilllevel);
                            skillLevelHashSet.Add(skilllevel);
                        }
                    }
                }
            }


            // The second pass maps each collected level row back to every base row with the same
            // skill_cn, again deduplicated by reference, so several level rows of one skill add
            // that skill only once. Example: level rows for skill 7 at levels 1 and 2 both match a
            // quest, and the result holds skill 7's base row once.
            List<MstSkill.Skill> skillList = new List<MstSkill.Skill>();
            HashSet<MstSkill.Skill> skillHashSet = new HashSet<MstSkill.Skill>();
            foreach (MstSkill.SkillLevel skillLevel in skillLevelList)
            {
                List<MstSkill.Skill> list = this.data.skill.FindAll
                (
                    delegate (MstSkill.Skill x)
                    {
                        return x.skill_cn == skillLevel.skill_cn;
                    }
                );

                if (list != null && list.Count > 0)
                {
                    foreach (MstSkill.Skill skill in list)
                    {
                        if (skill != null && !skillHashSet.Contains(skill))
                        {
                            skillList.Add(skill);
                            skillHashSet.Add(skill);
                        }
                    }
                }
            }

            return skillList;
        }

        public List<SkillLevel> GetSkillLevelDataFromSkillCN(int skillCN)
        {
            // Gives the same result as the one-argument GetAllLevelDataFromCN.
            return this.data.skill_level.FindAll(x => x.skill_cn == skillCN);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstSkill>(json);
        }
        #endregion 関数
    }
}
