/*
 * Holds raid quest master rows parsed from JSON, each reusing the shared quest fields of
 * MstQuestDataBase plus raid-only reward, asset and point fields. The only lookup needs both
 * quest_type and quest_cn and returns the first match or null.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstRaid : MasterDataMember
    {
        public class Raid : MstQuestDataBase
        {
            public int special_reward_lot_cn1 { get; set; }
            public int special_reward_lot_cn2 { get; set; }
            public int special_reward_lot_cn3 { get; set; }
            public string asset_path { get; set; }
            public string image_path { get; set; }
            public int reward_pt { get; set; }
        }
        
        public string ver { get; set; }

        public List<Raid> data { get; set; }

        public MstRaid()
        {
        }

        public Raid GetDataFromTypeAndCN(int quest_type, int quest_cn)
        {
            return data.Find(i => i.quest_type == quest_type && i.quest_cn == quest_cn);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstRaid>(json);
        }
    }
}
