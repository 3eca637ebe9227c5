/*
 * Holds character model master data parsed from JSON: model definitions plus per-rarity and
 * per-level stat rows, each list tied to a model by model_cn. Model also serves as a content entry
 * through MstContentBase, exposing its name, icon path, a fixed content type and its model_cn as
 * the content cn. The lookups return the first matching row or null, and the All variants return
 * every match or an empty list. Stat values are ObscuredInt from the CodeStage.AntiCheat library
 * and are compared against plain int arguments in the lookups.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

namespace HERO.Net.Master
{
    public class MstModel : MasterDataMember
    {
        public class Model : MstContentBase
        {
            public int id { get; set; }
            public int model_cn { get; set; }
            public string name { get; set; }
            public string name_kana { get; set; }
            public int char_cn { get; set; }
            public string icon_path { get; set; }
            public string model_path { get; set; }
            public string costume_ver { get; set; }
            public int range { get; set; }
            public int atk_skill_cn1 { get; set; }
            public int atk_skill_cn2 { get; set; }
            public int atk_skill_cn3 { get; set; }
            public int atk_skill_cn4 { get; set; }
            public int atk_skill_cn5 { get; set; }
            public int atk_skill_cn6 { get; set; }
            public int ch_skill_cn { get; set; }
            public int pu_skill_cn { get; set; }
            public int unlock_price_cn { get; set; }

            public override int LimitCount { get { return 1; } }

            public override string Name { get { return name; } }
            public override string Unit { get { return string.Empty; } }
            /// <summary>
            /// The icon comes from the entry that the shared master's m_model returns for this
            /// model_cn, not from this row's own icon_path; an icon_path of "x" yields
            /// "UI/icon/chara_icon/x_256.png". If that lookup finds nothing, reading the property
            /// throws a NullReferenceException.
            /// </summary>
            public override string IconPath { get { return string.Format("UI/icon/chara_icon/{0}_256.png", MasterDataManager.Master.m_model.GetDataFromCN(model_cn).icon_path); } }

            /// <summary>
            /// ContentType is a fixed 40 for every model and ContentCN is model_cn, so the pair
            /// identifies this model as content.
            /// </summary>
            public override int ContentType { get { return 40; } }
            public override int ContentCN { get { return model_cn; } }
        }

        /// <summary>
        /// Each list is filled from the JSON key of the same name inside data.
        /// </summary>
        public class Data
        {
            public List<Model> model { get; set; }
            public List<ModelRarity> model_rarity { get; set; }
            public List<ModelLevel> model_level { get; set; }
        }

        public class ModelRarity
        {
            public int id { get; set; }
            public int model_cn { get; set; }
            public ObscuredInt rarity { get; set; }
            public ObscuredInt hp { get; set; }
            public ObscuredInt sp { get; set; }
            public ObscuredInt atk { get; set; }
            public ObscuredInt def { get; set; }
            public ObscuredInt hit { get; set; }
            public ObscuredInt avo { get; set; }
            public ObscuredInt luk { get; set; }
            public ObscuredInt equip_max { get; set; }
            public int rar_price_cn { get; set; }
        }

        public class ModelLevel
        {
            public int id { get; set; }
            public int model_cn { get; set; }
            public ObscuredInt level { get; set; }
            public ObscuredInt need_exp { get; set; }
            public ObscuredInt hp { get; set; }
            public ObscuredInt sp { get; set; }
            public ObscuredInt atk { get; set; }
            public ObscuredInt def { get; set; }
            public ObscuredInt spd { get; set; }
            public ObscuredInt cri { get; set; }
            public ObscuredInt atk_brave { get; set; }
            public ObscuredInt atk_justice { get; set; }
            public ObscuredInt atk_belief { get; set; }
            public ObscuredInt atk_passion { get; set; }
            public ObscuredInt atk_wisdoom { get; set; }
            public ObscuredInt atk_love { get; set; }
            public ObscuredInt def_brave { get; set; }
            public ObscuredInt def_justice { get; set; }
            public ObscuredInt def_belief { get; set; }
            public ObscuredInt def_passion { get; set; }
            public ObscuredInt def_wisdoom { get; set; }
            public ObscuredInt def_love { get; set; }
        }

        public string ver { get; set; }

        public Data data { get; set; }

        public MstModel()
        {
        }

        public Model GetDataFromCN(int model_cn)
        {
            return data.model.Find(i => i.model_cn == model_cn);
        }

        /// <summary>
        /// String equality here is ordinal and case-sensitive, and the first model with that path
        /// wins.
        /// </summary>
        public Model GetDataFromModelPath(string model_path)
        {
            return data.model.Find(i => i.model_path == model_path);
        }

        /// <summary>
        /// Defaults to rarity 1, so a call with just model_cn returns the first rarity-1 row of
        /// that model.
        /// </summary>
        public ModelRarity GetRarityDataFromCN(int model_cn, int rarity = 1)
        {
            return data.model_rarity.Find(i => i.model_cn == model_cn && i.rarity == rarity);
        }

        /// <summary>
        /// Works the same way, defaulting to level 1; a level with no row gives null.
        /// </summary>
        public ModelLevel GetLevelDataFromCN(int model_cn, int level = 1)
        {
            return data.model_level.Find(i => i.model_cn == model_cn && i.level == level);
        }

        public List<ModelRarity> GetAllRarityDataFromCN(int model_cn)
        {
            return data.model_rarity.FindAll(i => i.model_cn == model_cn);
        }

        /// <summary>
        /// Collects every model that shares char_cn, so one character may map to several models.
        /// </summary>
        public List<Model> GetAllDataFromCharCN(int char_cn)
        {
            return data.model.FindAll(i => i.char_cn == char_cn);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstModel>(json);
        }
    }
}
