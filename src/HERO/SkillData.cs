/*
 * Builds a skill's display and battle values from two master rows: the skill row looked up by CN
 * and the level row looked up by level ID or by CN and level, both copied into properties by Init.
 * The CN-and-level constructor also creates one child SkillData per level row returned for that CN
 * and level; a parent with children takes its Detail from them, and AddSkillData merges another
 * parent's children into its own by SeqNo. Children are built through the ID constructor, so they
 * have no children themselves. IsValidSkill checks the skill's character and model limits.
 */
using UnityEngine;
using System.Collections.Generic;
using static HERO.Net.Master.MstSkill;

namespace HERO
{
    /// <summary>
    /// スキルデータクラス
    /// </summary>
    public class SkillData
    {
        // Kind の値(int のまま比べる): 3 は必殺技(SP 全消費)、2 は SP 半分の技
        public static class KindEnum
        {
            public const int SPHALF = 2;
            public const int SPMAX = 3;
        }

        // スキル表示の種別(Kind と同じ値): 必殺技は攻撃、技は補助
        public static class KindType
        {
            public const int Buff = KindEnum.SPHALF;
            public const int Attack = KindEnum.SPMAX;
        }

        // ActivateType の値(int のまま比べる): 0 は条件なしのパッシブ
        public static class ActivateTypeEnum
        {
            public const int Passive = 0;
        }

        // 保持変数
        public float EffectValue = 0;
        /// <summary>
        /// Null when built from a level ID and a list (possibly empty) when built from CN and
        /// level; that difference picks the branch taken by Detail.
        /// </summary>
        private List<SkillData> m_skillDataList;

        // マスタデータ
        private Net.Master.MstSkill.Skill m_mstSkillData;
        private Net.Master.MstSkill.SkillLevel m_mstSkillLevelData;

        /// <summary>
        /// コンストラクタ(スキルレベルID指定)
        /// </summary>
        /// <param name="id">スキルレベルID</param>
        public SkillData(int id)
        {
            ID = id;
            // When no level row exists for the ID, CN and LV stay 0, so the skill row is then
            // looked up with CN 0.
            this.m_mstSkillLevelData = Net.Master.MasterDataManager.Master.m_skill.GetLevelDataFromID(ID);
            if (this.m_mstSkillLevelData != null)
            {
                CN = this.m_mstSkillLevelData.skill_cn;
                LV = this.m_mstSkillLevelData.level;
            }
            
            // マスタデータ取得
            this.m_mstSkillData = Net.Master.MasterDataManager.Master.m_skill.GetDataFromCN(CN);
            Init();
        }

        /// <summary>
        /// コンストラクタ(スキルデータCN,Lv指定)
        /// </summary>
        /// <param name="cn">スキルデータCN</param>
        /// <param name="lv">Lv</param>
        public SkillData(int cn, int lv)
        {
            CN = cn;
            LV = lv;

            // マスタデータ取得
            this.m_mstSkillData = Net.Master.MasterDataManager.Master.m_skill.GetDataFromCN(CN);
            // ID is taken from this level row when it exists and stays 0 otherwise.
            this.m_mstSkillLevelData = Net.Master.MasterDataManager.Master.m_skill.GetLevelDataFromCN(CN, LV, 1);
            if (this.m_mstSkillLevelData != null)
            {
                ID = this.m_mstSkillLevelData.id;
            }

            // ショック・ウェーブ演出
            this.m_skillDataList = new List<SkillData>();
            // Each child goes through the ID constructor, which leaves its own list null, so
            // Detail and AddSkillData recurse only one level deep.
            List<Net.Master.MstSkill.SkillLevel> skillLevelList = Net.Master.MasterDataManager.Master.m_skill.GetAllLevelDataFromCN(CN, LV);
            foreach (Net.Master.MstSkill.SkillLevel skillLevelData in skillLevelList)
            {
                this.m_skillDataList.Add(new SkillData(skillLevelData.id));
            }

            Init();
        }

        /// <summary>
        /// スキルデータのリストを取得
        /// </summary>
        public List<SkillData> SkillList
        {
            get
            {
                if (this.m_skillDataList == null)
                {
                    return null;
                }
                return this.m_skillDataList;
            }
        }
        

        /// <summary>
        /// スキルデータのキーを取得
        /// </summary>
        public string Key
        {
            // Joins seven fields with underscores, e.g. ActivateType 0, ActivateValue 1.5,
            // EffectType 12, EffectTime 10, TargetType 1 and both quest fields 0 give
            // "0_1.5_12_10_1_0_0". AddSkillData changes ActivateValue and EffectTime, so a child's
            // key can change after merging.
            get { return string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}", ActivateType, ActivateValue, EffectType, EffectTime, TargetType, TargetQuestType, TargetQuestNo); }
        }

        /// <summary>
        /// スキルレベルID取得
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// スキルデータCN取得
        /// </summary>
        public int CN { get; private set; }
        
        /// <summary>
        /// スキルLv取得
        /// </summary>
        public int LV { get; private set; }

        /// <summary>
        /// 消費SP取得
        /// </summary>
        public int SP { get; private set; }
        
        /// <summary>
        /// 必殺技フラグ取得
        /// </summary>
        public bool IsUltimate
        {
            get
            {
                if (this.m_mstSkillData == null)
                {
                    return false;
                }
                // Requires both kind 3 and sp_kind 2; Kind and SpKind hold copies of the same
                // columns after Init.
                if (this.m_mstSkillData.kind == 3 && this.m_mstSkillData.sp_kind == 2)
                {
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// ショック・ウェーブ演出フラグ
        /// </summary>
        public bool IsShockWave
        {
            get
            {
                if (this.m_mstSkillData == null)
                {
                    return false;
                }
                // Any non-zero shock_wave value counts as set.
                return this.m_mstSkillData.shock_wave == 0 ? false : true;
            }
        }

        // 名前
        public string Name
        {
            get { return this.m_mstSkillData != null ? this.m_mstSkillData.skill_name : "No Name"; }
        }

        /// <summary>
        /// 詳細取得
        /// </summary>
        public string Detail
        {
            get
            {
                string detail = string.Empty;
                // A parent with a list, even an empty one, returns its children's details joined
                // with no separator, or an empty string when it has no children.
                if (SkillList != null)
                {
                    foreach (SkillData skillData in SkillList)
                    {
                        detail += skillData.Detail;
                    }
                }
                else
                {
                    // Leaf path: needs the level row, since a null row throws here. Each
                    // placeholder token in the text is replaced with its value; "F" prints two
                    // decimals in the current culture, so ActivateValue 1.5 becomes 1.50, while
                    // power, interval and correction values use plain ToString.
                    detail = m_mstSkillLevelData.skill_detail;
                    detail = detail.Replace("power", AttackPower.ToString());
                    detail = detail.Replace("activate_value", ActivateValue.ToString("F"));
                    detail = detail.Replace("effect_value", EffectValue.ToString("F"));
                    detail = detail.Replace("effect_time", EffectTime.ToString("F"));
                    detail = detail.Replace("effect_interval", EffectInterval.ToString());
                    detail = detail.Replace("correction_avoid", CorrectionAvoid.ToString());
                    detail = detail.Replace("correction_guard", CorrectionGuard.ToString());
                    detail = detail.Replace("correction_critical", CorrectionCritical.ToString());
                }
                return detail;
            }
        }

        /// <summary>
        /// 関連編成ボーナス詳細取得
        /// </summary>
        public string RelationDetail
        {
            // EffectType is padded to four digits to build the localization key, e.g. 12 gives
            // "Relation_EffectType_0012", and the fetched text is used as a format string with
            // EffectValue as argument 0.
            get { return string.Format(Localization.Get("Relation_EffectType_" + EffectType.ToString("d4")), EffectValue); }
        }

        /// <summary>
        /// 使用キャラクター限定チャレンジの使用可能キャラCN取得
        /// </summary>
        public int CharacterCN
        {
            // 0, also returned without a skill row, means no character limit in IsValidSkill;
            // ModelCN below follows the same rule.
            get { return this.m_mstSkillData != null ? this.m_mstSkillData.char_cn : 0; }
        }

        /// <summary>
        /// 使用キャラクター限定機体の使用可能機体CN取得
        /// </summary>
        public int ModelCN
        {
            get { return this.m_mstSkillData != null ? this.m_mstSkillData.model_cn : 0; }
        }

        // 保持変数
        public int Attr { get; private set; }
        public int Kind { get; private set; }
        public int SpKind { get; private set; }
        public int Range { get; private set; }
        public float AttackPower { get; private set; }
        public string IconPath { get; private set; }
        public string EffectPath { get; private set; }
        public string MotionPath { get; private set; }
        public string PlayableName { get; private set; }
        public int ActivateType { get; private set; }
        public float ActivateValue { get; private set; }
        public int TargetType { get; private set; }
        public int TargetQuestType { get; private set; }
        public int TargetQuestNo { get; private set; }
        public int EffectType { get; private set; }
        public float EffectTime { get; private set; }
        public float EffectInterval { get; private set; }
        public int CorrectionAvoid { get; private set; }
        public int CorrectionGuard { get; private set; }
        public int CorrectionCritical { get; private set; }
        public int SeqNo { get; private set; }

        /// <summary>
        /// 攻撃範囲セット
        /// </summary>
        public float AttackRange
        {
            // Maps Range 1, 2 and 3 to 1.6, 4 and 8; any other value, including 0 when Init found
            // no skill row, gives 999.
            get
            {
                if (this.Range == 1)
                {
                    return 1.6f;
                }
                else if (this.Range == 2)
                {
                    return 4.0f;
                }
                else if (this.Range == 3)
                {
                    return 8.0f;
                }
                return 999.0f;
            }
        }

        /// <summary>
        /// 属性更新
        /// </summary>
        /// <param name="attr">属性(AttrCodeを参照)</param>
        public void UpdateAttr(int attr)
        {
            Attr = attr;
        }

        /// <summary>
        /// ショック・ウェーブ演出用 Skill データ追加
        /// </summary>
        /// <param name="skillData"></param>
        public void AddSkillData(SkillData skillData)
        {
            // The argument must have a child list (built from CN and level), or this foreach
            // throws. Each of its children is matched to this skill's child with the same SeqNo
            // and its ActivateValue, EffectValue and EffectTime are added in, e.g. EffectValue 10
            // plus 5 gives 15; children without a match, or every child when this skill has no
            // list, are skipped.
            foreach (SkillData data in skillData.SkillList)
            {
                SkillData origSkillData = GetSkillDataFromSeqNo(data.SeqNo);
                if (origSkillData == null)
                {
                    continue;
                }
                origSkillData.ActivateValue += data.ActivateValue;
                origSkillData.EffectValue += data.EffectValue;
                origSkillData.EffectTime += data.EffectTime;
            }
        }

        public SkillData GetSkillDataFromSeqNo(int seq_no)
        {
            if (SkillList == null)
            {
                return null;
            }

            // Returns the first child with that SeqNo, so with duplicate numbers only the first
            // one is ever found or merged into.
            SkillData skillData = SkillList.Find(i => i.SeqNo == seq_no);
            return skillData;
        }

        /// <summary>
        /// データ複製
        /// </summary>
        /// <returns>SkillData</returns>
        public SkillData Clone()
        {
            // Rebuilds from master data using CN and LV, so values merged by AddSkillData or other
            // EffectValue changes are lost, the ID is looked up again instead of copied, and only
            // Attr is carried over.
            SkillData skillData = new SkillData(CN, LV);
            skillData.UpdateAttr(Attr);
            return skillData;
        }

        /// <summary>
        /// 保持変数を初期化
        /// </summary>
        private void Init()
        {
            // Without a skill row every property keeps its default, even when a level row was
            // found.
            if (this.m_mstSkillData == null)
            {
                return;
            }

            SP = this.m_mstSkillData.sp;
            Kind = this.m_mstSkillData.kind;
            SpKind = this.m_mstSkillData.sp_kind;
            Range = this.m_mstSkillData.range;  
            MotionPath = this.m_mstSkillData.motion_path;
            // PlayableName is filled from the same motion_path column as MotionPath.
            PlayableName = this.m_mstSkillData.motion_path;
            // When the skill row exists but the level row does not, the level-based values keep
            // their defaults.
            if (this.m_mstSkillLevelData == null)
            {
                return;
            }
            IconPath = this.m_mstSkillLevelData.icon_path;
            EffectPath = this.m_mstSkillLevelData.effect_path;
            AttackPower = this.m_mstSkillLevelData.power;
            ActivateType = this.m_mstSkillLevelData.activate_type;
            ActivateValue = this.m_mstSkillLevelData.activate_value;
            EffectType = this.m_mstSkillLevelData.effect_type;
            EffectValue = (float)this.m_mstSkillLevelData.effect_value;
            EffectTime = this.m_mstSkillLevelData.effect_time;
            EffectInterval = this.m_mstSkillLevelData.effect_interval;
            TargetType = this.m_mstSkillLevelData.target;
            TargetQuestType = this.m_mstSkillLevelData.target_quest_type;
            TargetQuestNo = this.m_mstSkillLevelData.target_quest_no;
            CorrectionAvoid = this.m_mstSkillLevelData.correction_avoid;
            CorrectionGuard = this.m_mstSkillLevelData.correction_guard;
            CorrectionCritical = this.m_mstSkillLevelData.correction_critical;
            // SeqNo is the number GetSkillDataFromSeqNo and AddSkillData match children by.
            SeqNo = this.m_mstSkillLevelData.seq_no;
        }

        /// <summary>
        /// チャレンジ使用可能判定
        /// </summary>
        /// <param name="characterData">キャラクターデータ</param>
        /// <returns>true.可能, false.不可能</returns>
        public bool IsValidSkill(CharacterData characterData)
        {
            // A skill without a master row is never usable.
            if (m_mstSkillData == null)
            {
                return false;
            }

            // A non-zero CharacterCN must equal the character's CN; 0 skips the check.
            if (CharacterCN != 0 && characterData.CharacterCN != CharacterCN)
            {
                return false;
            }

            if (ModelCN != 0)
            {
                // A model limit needs the character to have model data with the same ModelCN; a
                // character without model data fails whenever a limit is set.
                if (characterData.ModelData == null)
                {
                    return false;
                }

                if (ModelCN != characterData.ModelData.ModelCN)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// チャレンジ使用可能判定
        /// </summary>
        /// <param name="modelData">機体データ</param>
        /// <returns>true.可能, false.不可能</returns>
        public bool IsValidSkill(ModelData modelData)
        {
            if (this.m_mstSkillData == null)
            {
                return false;
            }

            // Same rules as the character overload, but the limits are checked against the model
            // data itself, so there is no missing-model case.
            if (CharacterCN != 0 && modelData.CharacterCN != CharacterCN)
            {
                return false;
            }

            if (ModelCN != 0)
            {
                if (ModelCN != modelData.ModelCN)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
