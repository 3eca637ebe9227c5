/*
 * Defines the quest fields shared with other quest masters in MstQuestDataBase and holds quest
 * master rows parsed from JSON. The time strings are turned into DateTime on each read, and the
 * lookups return the first row that fits or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstQuestDataBase
    {
        public int id { get; set; }
        public int quest_type { get; set; }
        public int quest_cn { get; set; }
        public int quest_no { get; set; }
        public int difficulty { get; set; }
        public int level { get; set; }
        public int team_cn { get; set; }
        public string text_path { get; set; }
        public string name { get; set; }
        public int only { get; set; }

        [NetworkUtil.ArrowNullAttribute]
        public string start_time { get; set; }

        [NetworkUtil.ArrowNullAttribute]
        public string end_time { get; set; }

        public int location_cn { get; set; }

        /// <summary>
        /// Nullable, so a JSON null stays null instead of becoming 0; callers must check HasValue.
        /// </summary>
        public int? time_limit { get; set; }
        public int? retry_cnt { get; set; }

        public int exp_user { get; set; }
        public int reward_coin { get; set; }
        public int reward_lot_cn1 { get; set; }
        public int reward_lot_cn2 { get; set; }
        public int reward_lot_cn3 { get; set; }
        public int price_cn { get; set; }

        /// <summary>
        /// Parses start_time each time it is read, using the current culture; a null or unreadable
        /// string gives new DateTime(), which equals DateTime.MinValue, rather than throwing.
        /// </summary>
        public DateTime StartTimeDT
        {
            get { DateTime date; return DateTime.TryParse(start_time ,out date) ? date : new DateTime(); }
        }

        /// <summary>
        /// Same fallback as StartTimeDT, so a missing end_time also reads as DateTime.MinValue and
        /// must not be taken as a real end.
        /// </summary>
        public DateTime EndTimeDT
        {
            get { DateTime date; return DateTime.TryParse(end_time, out date) ? date : new DateTime(); }
        }
    }

    public class MstQuest : MasterDataMember
    {
        public class Quest : MstQuestDataBase
        {
            public int acall { get; set; }
            public int unlock_week { get; set; }
            public int unlock_quest_cn { get; set; }
            public int unlock_season { get; set; }
        }

        public string ver { get; set; }

        public List<Quest> data { get; set; }

        public MstQuest()
        {
        }

        /// <summary>
        /// Ignores quest_type, so if several types share a quest_cn the first row in list order
        /// wins.
        /// </summary>
        public Quest GetDataFromQuestCN(int quest_cn)
        {
            return data.Find(i => i.quest_cn == quest_cn);
        }

        public Quest GetDataFromTypeAndCN(int quest_type, int quest_cn)
        {
            return data.Find(i => i.quest_type == quest_type && i.quest_cn == quest_cn);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstQuest>(json);
        }
    }
}
