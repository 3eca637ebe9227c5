/*
 * Assembles one character's combat stats, skill tables and asset paths from one of three sources:
 * an EquipData (through UpdateFrom), a server answer, or a master enemy record looked up by CN and
 * level. The equip and answer paths run the same steps: copy base stats from a ModelData, sum the
 * stats of every attached EnergyData, route each energy's cloned skill into special-move, passive
 * or character-skill slots, count attributes and skill CNs, then add model and energy stats and
 * set combo skills from the model. The enemy path instead interpolates each stat between its
 * master minimum and maximum by level. Each path first replaces the shared dictionaries, and the
 * query methods only read what that path left behind.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using static HERO.Net.Master.MstEnemy;
using static HERO.Net.ResDAcallAnswer;
using UnityEngine;
using System.Collections.Generic;

using Enemy = HERO.Net.Master.MstEnemy.Enemy;
using MasterDataManager = HERO.Net.Master.MasterDataManager;

// ------------------------------------------------
// キャラクターデータ
//
// 2016/07/22
// ------------------------------------------------
namespace HERO
{
    /// <summary>
    /// Holds the outcome of one build; every property has a private setter, so values change only
    /// through the constructors and UpdateFrom.
    /// </summary>
    public class CharacterData
    {
        #region [Constructor]
        // ------------------------------------------------
        // コンストラクタ
        //
        // 2016/04/29
        // ------------------------------------------------
        public CharacterData(EquipData equip)
        {
            // All field setup is delegated so the same code can later rebuild an existing instance
            // from other equipment.
            this.UpdateFrom(equip);
        }

        // ------------------------------------------------
        // コンストラクタ
        //
        // 2016/07/22
        // ------------------------------------------------
        public CharacterData(int cn, int lv)
        {
            // Each dictionary is created before anything can return early, so the Get* helpers can
            // be called even when the enemy lookup below fails.
            AttrMatchedList          = new Dictionary<int, int>();
            SkillMatchedList         = new Dictionary<int, int>();
            SkillComboList           = new Dictionary<int, SkillData>();
            SkillSpecialMoveList     = new Dictionary<int, SkillData>();
            SkillPassiveList         = new Dictionary<string, SkillData>();
            EnergySpecialMoveList    = new Dictionary<int, EnergyData>();

            // モデルデータのCNを保持
            this.CN    = cn;
            this.LV    = lv;

            // When no master record matches the CN, construction stops here: CN and LV are set,
            // but stats, name, asset paths and skill tables stay at their defaults or empty.
            Enemy enemyData = Net.Master.MasterDataManager.Master.m_enemy.GetDataFromCN(cn);
            if (enemyData == null) return;

            // Each stat is placed on a straight line from its master minimum at level 1 to its
            // maximum at level_max; the curve exponent 1.0 keeps it linear.
            this.HP    = this.CalcParam((int)(lv), (int)enemyData.level_max, (int)enemyData.hp_min,  (int)enemyData.hp_max ,      1.0f);
            this.SP    = this.CalcParam((int)(lv), (int)enemyData.level_max, (int)enemyData.sp_min,  (int)enemyData.sp_max ,      1.0f);
            this.Atk   = this.CalcParam((int)(lv), (int)enemyData.level_max, (int)enemyData.atk_min, (int)enemyData.atk_max,      1.0f);
            this.Def   = this.CalcParam((int)(lv), (int)enemyData.level_max, (int)enemyData.def_min, (int)enemyData.def_max,      1.0f);
            this.Hit   = this.CalcParam((int)(lv), (int)enemyData.level_max, (int)enemyData.hit_min, (int)enemyData.hit_max,      1.0f);
            this.Avo   = this.CalcParam((int)(lv), (int)enemyData.level_max, (int)enemyData.avo_min, (int)enemyData.avo_max,      1.0f);
            this.Luk   = this.CalcParam((int)(lv), (int)enemyData.level_max, (int)enemyData.luk_min, (int)enemyData.luk_max,      1.0f);

            // The weighted sum gives SP no weight and HP a lighter weight than the equip path
            // uses; for example HP 2000, Atk 150, Def 100 and Hit, Avo, Luk 50 each give 3 + 1.5 +
            // 1 + 0.15 = 5.65, truncated to 5.
            float totalPower = 0;
            totalPower += (int)HP       * 0.0015f;
            totalPower += (int)SP       * 0.000f;
            totalPower += (int)Atk      * 0.010f;
            totalPower += (int)Def      * 0.010f;
            totalPower += (int)Hit      * 0.001f;
            totalPower += (int)Avo      * 0.001f;
            totalPower += (int)Luk      * 0.001f;
            TotalPower = (ObscuredInt)(int)totalPower;

            // Uses the same weights as TotalPower, so both values come out equal on this path.
            float totalPowerMulti = 0;
            totalPowerMulti += (int)HP       * 0.0015f;
            totalPowerMulti += (int)SP       * 0.000f;
            totalPowerMulti += (int)Atk      * 0.010f;
            totalPowerMulti += (int)Def      * 0.010f;
            totalPowerMulti += (int)Hit      * 0.001f;
            totalPowerMulti += (int)Avo      * 0.001f;
            totalPowerMulti += (int)Luk      * 0.001f;
            TotalPowerMulti = (ObscuredInt)(int)totalPowerMulti;

            this.Name = enemyData.name;
            this.Attr = enemyData.attr;
            // Seeds the count for the enemy's own attribute with 5; the energy paths instead count
            // one per energy of that attribute.
            this.SetAttrMatchedCount((int)this.Attr, 5);

            // The same icon_path feeds both icons and only the suffix differs, so "abc" yields
            // ".../abc_256.png" and ".../abc_Assemble.png".
            this.IconAssetPath    = string.Format("UI/icon/chara_icon/{0}_256.png" , enemyData.icon_path);
            this.BigIconAssetPath = string.Format("UI/icon/chara_icon/{0}_Assemble.png" , enemyData.icon_path);
            this.ModelAssetPath   = string.Format("Character/{0}.prefab", enemyData.model_path );
            
            // コンボスキルの設定
            this.SkillComboList = new Dictionary<int, SkillData>();
            // Slots whose master CN is 0 are skipped by SetComboSkillData, so an enemy can leave
            // gaps among combo slots 1 to 6.
            this.SetComboSkillData(1, enemyData.atk_skill_cn1 );
            this.SetComboSkillData(2, enemyData.atk_skill_cn2 );
            this.SetComboSkillData(3, enemyData.atk_skill_cn3 );
            this.SetComboSkillData(4, enemyData.atk_skill_cn4 );
            this.SetComboSkillData(5, enemyData.atk_skill_cn5 );
            this.SetComboSkillData(6, enemyData.atk_skill_cn6 );

            //スペシャル技のレベルは固定
            this.SkillSpecialMoveList = new Dictionary<int, SkillData>();
            // Each special move is given the enemy's attribute right after creation, matching what
            // SetSpecialMoveSkillData does.
            if ( enemyData.sp_skill_cn1 != 0) { this.SkillSpecialMoveList[1] = new SkillData(enemyData.sp_skill_cn1, 1); this.SkillSpecialMoveList[1].UpdateAttr((int)this.Attr); }
            if ( enemyData.sp_skill_cn2 != 0) { this.SkillSpecialMoveList[2] = new SkillData(enemyData.sp_skill_cn2, 1); this.SkillSpecialMoveList[2].UpdateAttr((int)this.Attr); }
            if ( enemyData.sp_skill_cn3 != 0) { this.SkillSpecialMoveList[3] = new SkillData(enemyData.sp_skill_cn3, 1); this.SkillSpecialMoveList[3].UpdateAttr((int)this.Attr); }
            // The entries of each passive skill are merged by Key: a Key seen before has its
            // EffectValue added onto the stored entry, so entries with values 5 and 3 under one
            // Key end up as one entry worth 8. Activate types 90 and 999 are left out on this
            // path.
            if ( enemyData.passive_skill_cn1 != 0) {
                var skilldata = new SkillData(enemyData.passive_skill_cn1, 1);
                foreach (var data in skilldata.SkillList) {
                    if (data.ActivateType == 90 || data.ActivateType == 999) continue;
                    if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                    else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                }
            }
            // Merged into the same dictionary as the first passive, so entries sharing a Key
            // across passives add up.
            if ( enemyData.passive_skill_cn2 != 0) {
                var skilldata = new SkillData(enemyData.passive_skill_cn2, 1);
                foreach (var data in skilldata.SkillList) {
                    if (data.ActivateType == 90 || data.ActivateType == 999) continue;
                    if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                    else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                }
            }
            // Same merge rule as the two passives above.
            if ( enemyData.passive_skill_cn3 != 0) {
                var skilldata = new SkillData(enemyData.passive_skill_cn3, 1);
                foreach (var data in skilldata.SkillList) {
                    if (data.ActivateType == 90 || data.ActivateType == 999) continue;
                    if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                    else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                }
            }

            // Model Asset Pathの更新
            {       
                // The character CN comes from the model master matched by model path; without a
                // match CharacterCN keeps its default.
                var mst_model = Net.Master.MasterDataManager.Master.m_model.GetDataFromModelPath(enemyData.model_path);
                if (mst_model != null) {
                    CharacterCN = (int)mst_model.char_cn;
                }
            }
        }

        // ------------------------------------------------
        // コンストラクタ
        //
        // 2016/08/04
        // ------------------------------------------------
        public CharacterData(AcallAnswer acall)
        {
            // The server answer is built into the same tables as UpdateFrom, but the energy list
            // is built here from the answer instead of taken from an equip.
            AttrMatchedList          = new Dictionary<int, int>();
            SkillMatchedList         = new Dictionary<int, int>();
            SkillComboList           = new Dictionary<int, SkillData>();
            SkillSpecialMoveList     = new Dictionary<int, SkillData>();
            SkillPassiveList         = new Dictionary<string, SkillData>();
            EnergySpecialMoveList     = new Dictionary<int, EnergyData>();

            // ModelData supplies base stats, names, asset paths and the combo and character skill
            // CNs used further down.
            this.ModelData = new ModelData(acall.model.model_cn, acall.model.rarity);
            this.Attr      = (ObscuredInt)acall.attr;

            this.EnergyList = new Dictionary<int, EnergyData>();
            // Keys start at 1 and rise only for non-zero energy CNs, so answers with CNs [10, 0,
            // 12] give keys 1→10 and 2→12; the key later selects the special-move slot, so a zero
            // entry shifts later energies into earlier slots.
            int index = 1;
            foreach(Energy e in acall.energy) {
                if (e.energy_cn == 0) continue;
                this.EnergyList[index] = new EnergyData(e.energy_cn, e.level, e.skill_lv);
                ++index;
            }

            this.CN = (ObscuredInt)this.ModelData.ModelCN;
            this.Rarity = (ObscuredInt)this.ModelData.Rarity;
            CharacterCN = (ObscuredInt)this.ModelData.CharacterCN;

            this.Name                = this.ModelData.Name;
            this.IconAssetPath       = this.ModelData.IconAssetPath;
            this.BigIconAssetPath    = this.ModelData.BigIconAssetPath;
            this.ModelAssetPath      = this.ModelData.ModelAssetPath; 

            this.ModelHP             = this.ModelData.HP;
            this.ModelSP             = this.ModelData.SP;
            this.ModelAtk            = this.ModelData.Atk;
            this.ModelDef            = this.ModelData.Def;
            this.ModelHit            = this.ModelData.Hit;
            this.ModelAvo            = this.ModelData.Avo;
            this.ModelLuk            = this.ModelData.Luk;

            // The character skill exists only when the model names one; kind 7 energies below can
            // only merge into it when it exists.
            if (this.ModelData.CharacterSkillCN != 0)
            {
                this.SkillCharacter = new SkillData(this.ModelData.CharacterSkillCN, 1);
            }

            // Energy totals restart at zero before the loop adds each energy's stats onto them.
            this.EnergyHP            = (ObscuredInt)0;
            this.EnergySP            = (ObscuredInt)0;
            this.EnergyAtk           = (ObscuredInt)0;
            this.EnergyDef           = (ObscuredInt)0;
            this.EnergyHit           = (ObscuredInt)0;
            this.EnergyAvo           = (ObscuredInt)0;
            this.EnergyLuk           = (ObscuredInt)0;

            // Iteration follows the dictionary, and each step reads AttrMatchedList and
            // SkillMatchedList only as they stand after earlier energies, because the current
            // energy's counts are added at the end of its step.
            foreach(KeyValuePair<int, EnergyData> kvEnergy in this.EnergyList) {
                var energy = kvEnergy.Value;
                if (energy == null) continue;

                this.EnergyHP  += energy.HP;
                this.EnergySP  += energy.SP;
                this.EnergyAtk += energy.Atk;
                this.EnergyDef += energy.Def;
                this.EnergyHit += energy.Hit;
                this.EnergyAvo += energy.Avo;
                this.EnergyLuk += energy.Luk;

                // All merging below works on this clone rather than on energy.SkillData directly;
                // a null SkillData on an energy would fail here.
                var skillData = energy.SkillData.Clone();

                //有効スキル所持しているかチェック
                if (skillData.IsValidSkill(this))
                {
                    // Kinds 2 and 3 go to the special-move slot equal to the energy's key, and
                    // only keys 1 to 3 have a slot; kind 4 merges entries into the passive table;
                    // kind 7 folds into the character skill. Other kinds add nothing in this
                    // switch.
                    switch (skillData.Kind)
                    {
                        case 2:
                        case 3:
                            //スペシャル技
                            if (kvEnergy.Key == 1)
                            {
                                // The energy is kept beside its skill so GetSpecialMoveEnergyData
                                // can return the source of each special move.
                                this.SkillSpecialMoveList[1] = skillData;
                                this.EnergySpecialMoveList[1] = kvEnergy.Value;
                            }
                            else if (kvEnergy.Key == 2)
                            {
                                this.SkillSpecialMoveList[2] = skillData;
                                this.EnergySpecialMoveList[2] = kvEnergy.Value;
                            }
                            else if (kvEnergy.Key == 3)
                            {
                                this.SkillSpecialMoveList[3] = skillData;
                                this.EnergySpecialMoveList[3] = kvEnergy.Value;
                            }
                            break;
                        case 4:
                            //パッシブスキル
                            foreach (var data in skillData.SkillList) {
                                // Activate types 90 and 999 are skipped here because the two loops
                                // after the switch merge them for every energy.
                                if (data.ActivateType == 90 || data.ActivateType == 999) continue;
                                if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                                else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                            }
                            break;
                        case 7:
                            //キャラクタースキル
                            if (this.SkillCharacter == null) break;

                            this.SkillCharacter.AddSkillData(skillData);
                            break;
                    }
                }

                //パッシブスキル
                foreach (var data in skillData.SkillList) {
                    if (data.ActivateType != 90) continue;
                    if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                    else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                }
                //プラスウルトラスキル
                foreach (var data in skillData.SkillList) {
                    if (data.ActivateType != 999) continue;
                    if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                    else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                }

                // Counts one per energy; three energies with attribute 2 leave AttrMatchedList[2]
                // at 3, and the skill CN count grows the same way.
                this.SetAttrMatchedCount((int)energy.Attr, this.GetAttrMatchedCount((int)energy.Attr) + 1);
                this.SetSkillMatchedCount(energy.SkillCN, this.GetSkillMatchedCount(energy.SkillCN) + 1);
            }

            // このキャラクターの最終的な能力値
            this.HP  = this.ModelHP  + this.EnergyHP;
            this.SP  = this.ModelSP  + this.EnergySP;
            this.Atk = this.ModelAtk + this.EnergyAtk;
            this.Def = this.ModelDef + this.EnergyDef;
            this.Hit = this.ModelHit + this.EnergyHit;
            this.Avo = this.ModelAvo + this.EnergyAvo;
            this.Luk = this.ModelLuk + this.EnergyLuk;

            // Combo skills come only from the model, so energies never change them.
            this.SetComboSkillData(1, this.ModelData.ComboSkillCN1);
            this.SetComboSkillData(2, this.ModelData.ComboSkillCN2);
            this.SetComboSkillData(3, this.ModelData.ComboSkillCN3);
            this.SetComboSkillData(4, this.ModelData.ComboSkillCN4);
            this.SetComboSkillData(5, this.ModelData.ComboSkillCN5);
            this.SetComboSkillData(6, this.ModelData.ComboSkillCN6);
        }
        #endregion

        #region [Member Variables]
        /// <summary>
        /// CN is the model CN on the equip and answer paths and the enemy CN on the enemy path.
        /// </summary>
        public ObscuredInt CN                       { get; private set; }
        /// <summary>
        /// LV is set only by the enemy constructor.
        /// </summary>
        public ObscuredInt LV                       { get; private set; }
        public ObscuredInt Rarity                   { get; private set; }
        public ObscuredInt CharacterCN              { get; private set; }

        /// <summary>
        /// Final stats: level-interpolated on the enemy path, model plus energy totals on the other
        /// two.
        /// </summary>
        public ObscuredInt HP                       { get; private set; }
        public ObscuredInt SP                       { get; private set; }
        public ObscuredInt Atk                      { get; private set; }
        public ObscuredInt Def                      { get; private set; }
        public ObscuredInt Hit                      { get; private set; }
        public ObscuredInt Avo                      { get; private set; }
        public ObscuredInt Luk                      { get; private set; }
        /// <summary>
        /// Truncated weighted sum of the final stats; its HP weight depends on which path built the
        /// object.
        /// </summary>
        public ObscuredInt TotalPower               { get; private set; }
        public ObscuredInt TotalPowerMulti          { get; private set; }

        /// <summary>
        /// Base stats copied from ModelData before any energy is added.
        /// </summary>
        public ObscuredInt ModelHP                  { get; private set; }
        public ObscuredInt ModelSP                  { get; private set; }
        public ObscuredInt ModelAtk                 { get; private set; }
        public ObscuredInt ModelDef                 { get; private set; }
        public ObscuredInt ModelHit                 { get; private set; }
        public ObscuredInt ModelAvo                 { get; private set; }
        public ObscuredInt ModelLuk                 { get; private set; }

        /// <summary>
        /// Sums of the matching stat over every non-null energy in EnergyList.
        /// </summary>
        public ObscuredInt EnergyHP                 { get; private set; }
        public ObscuredInt EnergySP                 { get; private set; }
        public ObscuredInt EnergyAtk                { get; private set; }
        public ObscuredInt EnergyDef                { get; private set; }
        public ObscuredInt EnergyHit                { get; private set; }
        public ObscuredInt EnergyAvo                { get; private set; }
        public ObscuredInt EnergyLuk                { get; private set; }

        public ObscuredInt Attr                     { get; private set; }
        /// <summary>
        /// Maps an attribute to how many energies carry it, or to 5 for the enemy's own attribute.
        /// </summary>
        public Dictionary<int,int> AttrMatchedList  { get; private set; }

        /// <summary>
        /// Maps an energy's skill CN to how many energies share that skill CN.
        /// </summary>
        public Dictionary<int,int> SkillMatchedList { get; private set; }

        public ObscuredInt Spd                      { get; private set; }
        public ObscuredInt Cri                      { get; private set; }
        /// <summary>
        /// Only UpdateFrom sets this, from the equip's position.
        /// </summary>
        public ObscuredInt Position                 { get; private set; }

        public ModelData ModelData                  { get; private set;  }
        /// <summary>
        /// Keys start at 1; UpdateFrom stores the equip's own dictionary here rather than a new
        /// one.
        /// </summary>
        public Dictionary<int, EnergyData> EnergyList       { get; private set; }

        public Dictionary<int, SkillData> SkillComboList         { get; private set; }
        /// <summary>
        /// Keys 1 to 3 hold special moves, filled from master data on the enemy path and from
        /// energies on the other two.
        /// </summary>
        public Dictionary<int, SkillData> SkillSpecialMoveList   { get; private set; }
        /// <summary>
        /// Keyed by each entry's Key, with EffectValue summed over every merged entry sharing that
        /// Key.
        /// </summary>
        public Dictionary<string, SkillData> SkillPassiveList    { get; private set; }
        public SkillData SkillPlusUltra   { get; private set; }
        public SkillData SkillCharacter   { get; private set; }

        /// <summary>
        /// Same keys as SkillSpecialMoveList, holding the energy each special move came from; the
        /// enemy path leaves it empty.
        /// </summary>
        public Dictionary<int, EnergyData> EnergySpecialMoveList { get; private set; }

        public string Name                   { get; private set; }
        public string IconAssetPath          { get; private set; }
        public string BigIconAssetPath       { get; private set; }
        public string ModelAssetPath         { get; private set; }

        // 装備できる数
        public int EquipMax {
            // Without a model no equipment slots are reported.
            get {
                if (this.ModelData == null) return 0;
                return this.ModelData.EquipMax;
            }
        }

        public void UpdateModelAssetPath(string modelAssetPath) {
        }

        public int Side {
            // Reads the model's position, not the Position field set from the equip.
            get { return (this.ModelData == null) ? 0 : this.ModelData.Position; }
        }

        /// <summary>
        /// A missing slot returns null instead of throwing, so callers can probe slots 1 to 6.
        /// </summary>
        public SkillData GetComboSkillData(int key)
        {
            if (!this.SkillComboList.ContainsKey(key)) return null;
            return this.SkillComboList[key];
        }

        /// <summary>
        /// A CN of 0 leaves the slot as it was rather than clearing it; new combo skills always
        /// start at level 1.
        /// </summary>
        public void SetComboSkillData(int key, int skill_cn)
        {
            if (skill_cn == 0) return;

            this.SkillComboList[key] = new SkillData(skill_cn, 1);
        }

        public SkillData GetSpecialMoveSkillData(int key)
        {
            if (!this.SkillSpecialMoveList.ContainsKey(key)) return null;
            return this.SkillSpecialMoveList[key];
        }

        /// <summary>
        /// The attribute applied is the current Attr, so this must run after Attr is set.
        /// </summary>
        public void SetSpecialMoveSkillData(int key, int skill_cn)
        {
            if (skill_cn == 0) return;

            SkillData skill = new SkillData(skill_cn, 1);
            skill.UpdateAttr((int)this.Attr);
            this.SkillSpecialMoveList[key] = skill;
        }

        /// <summary>
        /// Attributes never counted read as 0, which lets the constructors add one without checking
        /// first.
        /// </summary>
        public int GetAttrMatchedCount(int key)
        {
            if (! this.AttrMatchedList.ContainsKey(key)) return 0;
            return this.AttrMatchedList[key];
        }

        public void SetAttrMatchedCount(int key, int count)
        {
            this.AttrMatchedList[key] = count;
        }

        /// <summary>
        /// Unknown skill CNs read as 0 for the same add-one pattern used when counting energies.
        /// </summary>
        public int GetSkillMatchedCount(int key)
        {
            if (!this.SkillMatchedList.ContainsKey(key)) return 0;
            return this.SkillMatchedList[key];
        }

        public void SetSkillMatchedCount(int key, int count)
        {
            this.SkillMatchedList[key] = count;
        }

        /// <summary>
        /// Sums across every passive entry of the given effect type whatever its Key; entries with
        /// values 4 and 6 of that type give 10, and no match gives 0.
        /// </summary>
        public float GetPassiveSkillEffectValue(int effectType) {
            float ret = 0;
            foreach (var data in this.SkillPassiveList.Values) {
                if (data.EffectType != effectType) continue;
                ret += data.EffectValue;
            }
            return ret;
        }

        /// <summary>
        /// The returned list holds the same SkillData objects stored in SkillPassiveList, so
        /// changing one changes the character's passive value.
        /// </summary>
        public List<SkillData> GetPassiveSkillDataFromActivateTypeAll(int activate_type) {
            List<SkillData> retlist = new List<SkillData>();
            foreach (var data in this.SkillPassiveList.Values) {
                if (data.ActivateType != activate_type) continue;
                retlist.Add(data);
            }
            return retlist;
        }

        /// <summary>
        /// Returns null when the slot has no energy-sourced special move, which is always the case
        /// on the enemy path.
        /// </summary>
        public EnergyData GetSpecialMoveEnergyData(int key)
        {
            if (!this.EnergySpecialMoveList.ContainsKey(key)) return null;
            return this.EnergySpecialMoveList[key];
        }
        //2016/04/29
        private int CalcParam(int _level, int _level_max, int _paramMin, int _paramMax, float _gcurve = 1.0f)
        {
            float level = _level-1;
            float levelMax = _level_max-1;
            int paramMin = _paramMin;
            int paramMax = _paramMax;
            return (int)((paramMax - paramMin) * Mathf.Pow(level / levelMax, _gcurve) + paramMin);
        }

        // ------------------------------------------------
        // データの更新
        //
        // 2016/04/29
        // ------------------------------------------------
        public void UpdateFrom(EquipData equip)
        {
            // Every table is replaced at the start, so calling this again on the same object drops
            // skills and counts from the previous equip.
            AttrMatchedList          = new Dictionary<int, int>();
            SkillMatchedList         = new Dictionary<int, int>();
            SkillComboList           = new Dictionary<int, SkillData>();
            SkillSpecialMoveList     = new Dictionary<int, SkillData>();
            SkillPassiveList         = new Dictionary<string, SkillData>();
            EnergySpecialMoveList    = new Dictionary<int, EnergyData>();

            this.Position = (ObscuredInt)equip.Position;

            this.ModelData = equip.ModelData;
            this.Attr      = (ObscuredInt)equip.Attr;

            // Assigning the dictionary shares the equip's own instance; later edits to that list
            // show up here without the stats being recomputed.
            this.EnergyList = equip.EnergyList;

            this.CN = (ObscuredInt)this.ModelData.ModelCN;
            this.Rarity = (ObscuredInt)this.ModelData.Rarity;
            CharacterCN = (ObscuredInt)this.ModelData.CharacterCN;

            this.Name                = this.ModelData.Name;
            this.IconAssetPath       = this.ModelData.IconAssetPath;
            this.BigIconAssetPath    = this.ModelData.BigIconAssetPath;
            this.ModelAssetPath      = this.ModelData.ModelAssetPath; 

            this.ModelHP             = this.ModelData.HP;
            this.ModelSP             = this.ModelData.SP;
            this.ModelAtk            = this.ModelData.Atk;
            this.ModelDef            = this.ModelData.Def;
            this.ModelHit            = this.ModelData.Hit;
            this.ModelAvo            = this.ModelData.Avo;
            this.ModelLuk            = this.ModelData.Luk;

            // Cleared first so a character skill from a previous call can't survive when the new
            // model has none.
            this.SkillCharacter = null;
            if (this.ModelData.CharacterSkillCN != 0)
            {
                this.SkillCharacter = new SkillData(this.ModelData.CharacterSkillCN, 1);
            }

            this.EnergyHP            = (ObscuredInt)0;
            this.EnergySP            = (ObscuredInt)0;
            this.EnergyAtk           = (ObscuredInt)0;
            this.EnergyDef           = (ObscuredInt)0;
            this.EnergyHit           = (ObscuredInt)0;
            this.EnergyAvo           = (ObscuredInt)0;
            this.EnergyLuk           = (ObscuredInt)0;

            // Same per-energy pass as the server-answer constructor: add stats, route the cloned
            // skill by kind when valid, merge activate types 90 and 999, then count attribute and
            // skill CN.
            foreach(KeyValuePair<int, EnergyData> kvEnergy in this.EnergyList) {
                var energy = kvEnergy.Value;
                if (energy == null) continue;

                this.EnergyHP  += energy.HP;
                this.EnergySP  += energy.SP;
                this.EnergyAtk += energy.Atk;
                this.EnergyDef += energy.Def;
                this.EnergyHit += energy.Hit;
                this.EnergyAvo += energy.Avo;
                this.EnergyLuk += energy.Luk;

                // Merging works on this clone, not on the equip's energy skill directly.
                var skillData = energy.SkillData.Clone();

                //有効スキル所持しているかチェック
                if (skillData.IsValidSkill(this))
                {
                    // Kinds 2 and 3 fill special-move slots 1 to 3 by energy key, kind 4 merges
                    // passive entries, kind 7 folds into the character skill.
                    switch (skillData.Kind)
                    {
                        case 2:
                        case 3:
                            //スペシャル技
                            if (kvEnergy.Key == 1)
                            {
                                this.SkillSpecialMoveList[1] = skillData;
                                this.EnergySpecialMoveList[1] = kvEnergy.Value;
                            }
                            else if (kvEnergy.Key == 2)
                            {
                                this.SkillSpecialMoveList[2] = skillData;
                                this.EnergySpecialMoveList[2] = kvEnergy.Value;
                            }
                            else if (kvEnergy.Key == 3)
                            {
                                this.SkillSpecialMoveList[3] = skillData;
                                this.EnergySpecialMoveList[3] = kvEnergy.Value;
                            }
                            break;
                        case 4:
                            //パッシブスキル
                            foreach (var data in skillData.SkillList) {
                                // Types 90 and 999 are left to the two unconditional loops below.
                                if (data.ActivateType == 90 || data.ActivateType == 999) continue;
                                if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                                else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                            }
                            break;
                        case 7:
                            //キャラクタースキル
                            if (this.SkillCharacter == null) break;

                            this.SkillCharacter.AddSkillData(skillData);
                            break;
                    }
                }

                //パッシブスキル
                foreach (var data in skillData.SkillList) {
                    // Runs for every energy, valid or not, so entries with this activate type are
                    // always merged.
                    if (data.ActivateType != 90) continue;
                    if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                    else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                }
                //プラスウルトラスキル
                foreach (var data in skillData.SkillList) {
                    if (data.ActivateType != 999) continue;
                    if (!this.SkillPassiveList.ContainsKey(data.Key)) this.SkillPassiveList[data.Key] = data;
                    else this.SkillPassiveList[data.Key].EffectValue += data.EffectValue;
                }

                // Each energy adds one to its attribute count and one to its skill CN count.
                this.SetAttrMatchedCount((int)energy.Attr, this.GetAttrMatchedCount((int)energy.Attr) + 1);
                this.SetSkillMatchedCount(energy.SkillCN, this.GetSkillMatchedCount(energy.SkillCN) + 1);
            }

            // このキャラクターの最終的な能力値
            this.HP  = this.ModelHP  + this.EnergyHP;
            this.SP  = this.ModelSP  + this.EnergySP;
            this.Atk = this.ModelAtk + this.EnergyAtk;
            this.Def = this.ModelDef + this.EnergyDef;
            this.Hit = this.ModelHit + this.EnergyHit;
            this.Avo = this.ModelAvo + this.EnergyAvo;
            this.Luk = this.ModelLuk + this.EnergyLuk;

            // HP weighs 0.010 here; HP 1000, Atk 200, Def 150 and Hit, Avo, Luk 100 each give 10 +
            // 2 + 1.5 + 0.3 = 13.8, truncated to 13.
            float totalPower = 0;
            totalPower += (int)HP       * 0.010f;
            totalPower += (int)SP       * 0.000f;
            totalPower += (int)Atk      * 0.010f;
            totalPower += (int)Def      * 0.010f;
            totalPower += (int)Hit      * 0.001f;
            totalPower += (int)Avo      * 0.001f;
            totalPower += (int)Luk      * 0.001f;
            TotalPower = (ObscuredInt)(int)totalPower;

            // Uses the same weights as TotalPower, so both come out equal here.
            float totalPowerMulti = 0;
            totalPowerMulti += (int)HP       * 0.010f;
            totalPowerMulti += (int)SP       * 0.000f;
            totalPowerMulti += (int)Atk      * 0.010f;
            totalPowerMulti += (int)Def      * 0.010f;
            totalPowerMulti += (int)Hit      * 0.001f;
            totalPowerMulti += (int)Avo      * 0.001f;
            totalPowerMulti += (int)Luk      * 0.001f;
            TotalPowerMulti = (ObscuredInt)(int)totalPowerMulti;

            // Combo slots are filled last and only from the model, slots with CN 0 staying empty.
            this.SetComboSkillData(1, this.ModelData.ComboSkillCN1);
            this.SetComboSkillData(2, this.ModelData.ComboSkillCN2);
            this.SetComboSkillData(3, this.ModelData.ComboSkillCN3);
            this.SetComboSkillData(4, this.ModelData.ComboSkillCN4);
            this.SetComboSkillData(5, this.ModelData.ComboSkillCN5);
            this.SetComboSkillData(6, this.ModelData.ComboSkillCN6);
        }

        public string SkillPassiveListStr {
            get {
                // Builds one bullet line per distinct non-empty Detail; duplicate texts under
                // different Keys appear once.
                string str = string.Empty;
                if (this.SkillPassiveList == null) return str;

                HashSet<string> SkillDetails = new HashSet<string>();
                foreach (var item in this.SkillPassiveList) {
                    var detail = item.Value.Detail;
                    if (!string.IsNullOrEmpty(detail) && !SkillDetails.Contains(detail)) {
                        string skill = "・"+item.Value.Detail.TrimEnd('\r', '\n').Replace("\n","\n　")+"\n";
                        str += skill;
                        SkillDetails.Add(detail);
                    }
                }
                return str;
            }
        }

        /// <summary>
        /// 該当のイベントボーナスの各装備のエネルギー項目を取得
        /// </summary>
        /// <param name="eventBonusList"></param>
        /// <returns></returns>
        public List<EventBonusData> GetEventBonusEnergyList( List<EventBonusData> eventBonusList ) {
            // An empty list comes back when either side is missing or empty, never null.
            List<EventBonusData> retlist = new List<EventBonusData>();
            
            if(EnergyList == null || EnergyList.Count <= 0) return retlist;
            if(eventBonusList == null || eventBonusList.Count <= 0) return retlist;

            foreach(KeyValuePair<int, EnergyData> kvp in EnergyList) {
                var energy = kvp.Value;
                if (energy == null) continue;
                // A bonus matches an energy with the same EnergyCN when its Level is 0, meaning
                // any level, or equals the energy's skill level; a bonus matching several energies
                // is added once per energy.
                List<EventBonusData> el = eventBonusList.FindAll(x => x.EnergyCN == energy.EnergyCN && (x.Level == 0 || x.Level == (int)energy.SkillLevel));
                if(el != null && el.Count > 0) retlist.AddRange(el);
            }

            return retlist;
        }

        #endregion
    }

}
