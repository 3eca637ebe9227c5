/*
 * Builds the player's owned model records by joining server model rows with master data. ModelInfo
 * merges each server response into its list, keyed by model id. Each ModelData resolves its model,
 * rarity and character master rows from its content number and rarity, then derives stats, asset
 * paths and combo skill numbers from them. Master-backed properties fall back to zero or an empty
 * string when the matching row was not found. ModelData also serves as a content entry, reporting
 * the model item type and its content number.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using HERO.Net;
using HERO.Net.Master;
using static HERO.Net.Master.MstChar;
using static HERO.Net.Master.MstModel;
using System.Collections.Generic;

namespace HERO
{
    public class ModelData : HeroContent
    {
        /// <summary>
        /// Last server row applied, kept alongside the master rows resolved from it.
        /// </summary>
        ResDModel.Model m_resModelData;
        Model m_mstModelData;
        ModelRarity m_mstModelRarityData;
        Char m_mstCharData;
        ModelLevel m_mstModelLevelData;

        public ModelData(ResDModel.Model res)
        {
            UpdateFrom(res);
        }
        /// <summary>
        /// Builds a record from master data alone, without a server row, so ModelID stays 0 and
        /// GetTime stays unset.
        /// </summary>
        public ModelData(int cn,int rarity = 1)
        {
            ModelCN = cn;
            Rarity = rarity;
            Init();
        }
        public int ModelID { get; private set; }
        public int ModelCN { get; private set; }
        public int Rarity { get; private set; }
        public int Level { get; private set; }
        public int LevelMax { get; private set; }
        public int Exp { get; private set; }
        public string GetTime { get; private set; }
        public ObscuredInt HP { get; private set; }
        public ObscuredInt SP { get; private set; }
        public ObscuredInt Atk { get; private set; }
        public ObscuredInt Def { get; private set; }
        public ObscuredInt Hit { get; private set; }
        public ObscuredInt Avo { get; private set; }
        public ObscuredInt Luk { get; private set; }
        public ObscuredInt Spd { get; private set; }
        public ObscuredInt Cri { get; private set; }
        public int ComboSkillCN1 { get; private set; }
        public int ComboSkillCN2 { get; private set; }
        public int ComboSkillCN3 { get; private set; }
        public int ComboSkillCN4 { get; private set; }
        public int ComboSkillCN5 { get; private set; }
        public int ComboSkillCN6 { get; private set; }
        /// <summary>
        /// Read from the model master row, which is why Init must load that row before it looks up
        /// character data.
        /// </summary>
        public new int CharacterCN { get { return m_mstModelData == null ? 0 : m_mstModelData.char_cn; } }
        public int CharacterSkillCN { get { return m_mstModelData != null ? m_mstModelData.ch_skill_cn : 0; } }
        public override string Name { get { return m_mstModelData == null ? string.Empty:m_mstModelData.name; } }
        public override string Detail { get { return m_mstModelData == null ? string.Empty : m_mstModelData.costume_ver; } }
        public override int ContentType { get { return (int) ItemType.Model; } }
        public override int ContentCN { get { return ModelCN; } }
        public int Position { get { return m_mstCharData == null ? 0 : (int)m_mstCharData.position; } }
        public string FailMessage { get { return m_mstCharData == null ? string.Empty : m_mstCharData.fail_text; } }
        public string GoodMessage { get { return m_mstCharData == null ? string.Empty : m_mstCharData.good_test; } }
        public string GreatMessage { get { return m_mstCharData == null ? string.Empty : m_mstCharData.great_text; } }
        public int EvolutionPriceCN { get { return m_mstModelRarityData == null ? 0 : m_mstModelRarityData.rar_price_cn; } }
        /// <summary>
        /// With a rarity row present, the maximum is the number of rarity rows the master holds for
        /// this model, e.g. three rows give 3; without one, it falls back to the current rarity.
        /// </summary>
        public int RarityMax { get { return m_mstModelRarityData == null ? Rarity : MasterDataManager.Master.m_model.GetAllRarityDataFromCN(ModelCN).Count; } }
        public int EquipMax { get { return m_mstModelRarityData == null ? 0 : (int)m_mstModelRarityData.equip_max; } }
        public string Costume { get { return m_mstModelData == null ? string.Empty : m_mstModelData.costume_ver; } }
        /// <summary>
        /// Each record stands for a single owned model, so its count as content is fixed at 1.
        /// </summary>
        public override int Count { get { return 1; } }

        public string IconAssetPath { get; private set; }
        public string ModelAssetPath { get; private set; }
        public string BigIconAssetPath { get; private set; }
        #region ゲスト雇用
        public int AgentGreatSuccessRate { get; private set; }
        /// <summary>
        /// ゲスト依頼の大成功のレートを更新します。
        /// "20 - 難しさ + 雇う武将のレア度 + 属性有利ならば1" 
        /// </summary>
        public void UpdateAgentGreatSuccessRate(int qeust_difficult,int advantage = 0)
        {
            // Example: difficulty 5, rarity 3 and an advantage of 1 give 20 - 5 + 3 + 1 = 19.
            AgentGreatSuccessRate = 20 - (qeust_difficult) + Rarity + advantage;
        }
        #endregion

        /// <summary>
        /// Re-running Init refreshes the master lookups, so a server row with a new rarity also
        /// swaps the stats and the evolution price.
        /// </summary>
        public void UpdateFrom(ResDModel.Model res)
        {
            m_resModelData = res;
            ModelID = res.model_id;
            ModelCN = res.model_cn;
            Rarity = res.rarity;
            GetTime = res.obtain_time;
            Init();
        }
        void Init()
        {
            // Order matters: the character lookup below reads CharacterCN, which comes from the
            // model row fetched here.
            m_mstModelData = MasterDataManager.Master.m_model.GetDataFromCN(ModelCN);
            m_mstModelRarityData = MasterDataManager.Master.m_model.GetRarityDataFromCN(ModelCN, Rarity);
            m_mstCharData = MasterDataManager.Master.m_char.GetDataFromCharCN(CharacterCN);
            // Stats are copied only when a rarity row matches this content number and rarity;
            // otherwise they keep their previous or default values.
            if (m_mstModelRarityData != null)
            {
                HP = m_mstModelRarityData.hp;
                SP = m_mstModelRarityData.sp;
                Atk = m_mstModelRarityData.atk;
                Def = m_mstModelRarityData.def;
                Hit = m_mstModelRarityData.hit;
                Avo = m_mstModelRarityData.avo;
                Luk = m_mstModelRarityData.luk;
            }
            // Asset paths combine the master icon and model path fields with fixed folders and
            // suffixes.
            IconAssetPath = string.Format("UI/icon/chara_icon/{0}_256.png", m_mstModelData.icon_path);
            BigIconAssetPath = string.Format("UI/icon/chara_icon/{0}_Assemble.png", m_mstModelData.icon_path);
            ModelAssetPath = string.Format("Character/{0}.prefab",m_mstModelData.model_path);
            ComboSkillCN1 = m_mstModelData.atk_skill_cn1;
            ComboSkillCN2 = m_mstModelData.atk_skill_cn2;
            ComboSkillCN3 = m_mstModelData.atk_skill_cn3;
            ComboSkillCN4 = m_mstModelData.atk_skill_cn4;
            ComboSkillCN5 = m_mstModelData.atk_skill_cn5;
            ComboSkillCN6 = m_mstModelData.atk_skill_cn6;
        }
    }
    /// <summary>
    /// Holds the models the player owns; the item model count, for one, looks them up here by
    /// content number to choose between evolution and unlock prices.
    /// </summary>
    public class ModelInfo
    {
        public ModelInfo()
        {
            ModelList = new List<ModelData>();
        }
        public List<ModelData> ModelList { get; private set; }
        public ModelData GetDataFromID(int model_id)
        {
            return ModelList.Find((i) => { return i.ModelID == model_id; });
        }
        /// <summary>
        /// Returns the first match, so when several models share a content number only one of them
        /// is found.
        /// </summary>
        public ModelData GetDataFromCN(int model_cn)
        {
            return ModelList.Find((i) => { return i.ModelCN == model_cn; });
        }
        /// <summary>
        /// Server rows are matched by model_id: known ones are updated in place, new ones are
        /// appended, and models absent from the response stay in the list.
        /// </summary>
        public void UpdateFrom(ResDModel res)
        {
            foreach (ResDModel.Model modelData in res.ModelList)
            {
                ModelData own_model_data = GetDataFromID(modelData.model_id);
                if(own_model_data != null)
                {
                    own_model_data.UpdateFrom(modelData);
                }
                else
                {
                    ModelList.Add(new ModelData(modelData));
                }
            }
        }
    }
}
