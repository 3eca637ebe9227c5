/*
 * Holds mission master rows parsed from JSON and finds one by mission_cn, returning the first
 * match or null.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstMission : MasterDataMember
    {
        public class Mission
        {
            public int id { get; set; }
            public int mission_cn { get; set; }
            public int type { get; set; }
            public string title { get; set; }
            public string start_time { get; set; }
            public string end_time { get; set; }

            [NetworkUtil.ArrowNullAttribute]
            public int theme { get; set; }
            public int need_cnt { get; set; }
            public int need_cnd { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }

            /// <summary>
            /// MemberwiseClone makes a shallow copy; every field here is an int or a string, so
            /// changing the copy leaves the master row as it was.
            /// </summary>
            public Mission Clone()
            {
                return (Mission)MemberwiseClone();
            }
        }

        public string ver { get; set; }

        public List<Mission> data { get; set; }

        public MstMission()
        {
        }

        public Mission GetDataFromCN(int cn)
        {
            return data.Find(i => i.mission_cn == cn);
        }

        /// <summary>
        /// Returns a new MstMission built from the reader; the caller must use the returned object,
        /// since this instance is left unchanged.
        /// </summary>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstMission>(json);
        }
    }
}
