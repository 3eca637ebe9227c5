/*
 * Holds season rows with their unlock requirements and image path. It finds a season either by
 * exact number or as the next one after a given season. Parse maps JSON into a new instance.
 */
using System.Collections.Generic;
using LitJson;

namespace HERO.Net.Master
{
    /// <summary>
    /// シーズンマスター
    /// </summary>
    public class MstSeason : MasterDataMember
    {
        #region 定義
        /// <summary>
        /// シーズンデータ定義
        /// </summary>
        public class Season
        {
            public int id { get; set; }
            public int season { get; set; }
            public int need_rank { get; set; }
            public int need_quest_cn { get; set; }
            public int need_quest_free { get; set; }
            public string image_path { get; set; }
        }
        #endregion 定義

        public string ver { get; set; }
        public List<Season> data { get; set; }

        public MstSeason.Season GetDataFromSeason(int season)
        {
            return data.Find(i => i.season == season);
        }

        public MstSeason.Season GetDataFromNextReleaseSeason(int season)
        {
            // Assumes data is ordered by ascending season and returns the first row above the
            // argument, or the last row when none is higher. Example: with seasons 1, 2 and 3,
            // argument 1 gives 2 and argument 3 gives 3; an empty list gives null.
            MstSeason.Season current = null;
            foreach (var p in this.data)
            {
                current = p;
                if (season < p.season)
                {
                    break;
                }
            }
            return current;
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstSeason>(json);
        }
    }
}
