/*
 * Holds free quest master data parsed from JSON: quest entries, two element tables and agent
 * groups, each a list under data. Only the quest entries and agent groups have lookups here.
 * Single lookups return the first match or null, and the group lookup returns every matching row,
 * or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstQuestFree : MasterDataMember
    {
        /// <summary>
        /// These are public fields rather than properties; JsonMapper fills fields by name as well,
        /// so the JSON keys must match these names.
        /// </summary>
        public class Data
        {
            public List<QuestFree> quest_free;
            public List<QuestFreeElementA> quest_free_element_a;
            public List<QuestFreeElementB> quest_free_element_b;
            public List<AgentGroup> agent_group;
        }

        public class QuestFree
        {
            public int id { get; set; }
            public int quest_type { get; set; }
            public int quest_cn { get; set; }
            public string generate_time { get; set; }
            public string limit_time { get; set; }
        }

        public class QuestFreeElementA
        {
            public int id { get; set; }
            public int quest_type { get; set; }
            public int only { get; set; }
            public int kind { get; set; }
            public int value { get; set; }
            public int unlock_season { get; set; }
            public string name { get; set; }
        }

        public class QuestFreeElementB
        {
            public int id { get; set; }
            public int quest_type { get; set; }
            public int difficulty { get; set; }
            public int level { get; set; }
            public int only { get; set; }
            public int acall { get; set; }
            public int rank_min { get; set; }
            public int rank_max { get; set; }
            public int unlock_season { get; set; }
            public int rarity { get; set; }
            /// <summary>
            /// Nullable so a JSON null is kept as null rather than 0.
            /// </summary>
            public int? time_limit { get; set; }
            public int? retry_cnt { get; set; }
            public int exp_user { get; set; }
            public int reward_coin { get; set; }
            public int reward_lot_cn1 { get; set; }
            public int reward_lot_cn2 { get; set; }
            public int reward_lot_cn3 { get; set; }
            public int special_reward_lot_cn { get; set; }
            public int send_time { get; set; }
            public int price_cn { get; set; }
        }

        /// <summary>
        /// A group is made of all rows sharing group_cn.
        /// </summary>
        public class AgentGroup
        {
            public int id { get; set; }
            public int group_cn { get; set; }
            public int model_cn { get; set; }
            public int advantage { get; set; }
        }

        public string ver { get; set; }

        public Data data { get; set; }

        public MstQuestFree()
        {
        }

        /// <summary>
        /// Returns every row with the given group_cn, in list order; an unknown group gives an
        /// empty list, not null.
        /// </summary>
        public List<AgentGroup> GetDataFromGroupCNALL(int group_cn)
        {
            return data.agent_group.FindAll(i => i.group_cn == group_cn);
        }

        public QuestFree GetDataFromQuestCN(int quest_cn)
        {
            return data.quest_free.Find(i => i.quest_cn == quest_cn);
        }

        /// <summary>
        /// Needs both keys to match, while GetDataFromQuestCN above takes the first row with the cn
        /// whatever its quest_type.
        /// </summary>
        public QuestFree GetDataFromTypeAndCN(int quest_type, int quest_cn)
        {
            return data.quest_free.Find(i => i.quest_type == quest_type && i.quest_cn == quest_cn);
        }

        /// <summary>
        /// Returns a new instance; this one is left as it was.
        /// </summary>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstQuestFree>(json);
        }
    }
}
