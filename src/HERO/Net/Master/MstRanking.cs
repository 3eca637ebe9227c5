/*
 * Holds the ranking master: ranking periods, the classes of each ranking and the rewards per
 * class, all mapped from JSON by LitJson through Parse. Lookups scan the arrays in data linearly.
 * Time-based queries parse the stored start and end strings and compare them with
 * NetworkManager.ServerTime. GetRankingClassFromRankingInfo chains GetLatestRankingData and
 * GetRankingClassFromCN to turn a player's standing into a class, and that class with its
 * ranking_cn keys GetRewardListFromClass.
 */
using LitJson;
using System.Collections.Generic;

namespace HERO.Net.Master
{
    public class MstRanking : MasterDataMember
    {
        #region クラス定義
        public class Ranking
        {
            public int id { get; set; }
            public int type { get; set; }
            public int ranking_cn { get; set; }
            public string name { get; set; }
            public string start_time { get; set; }
            public string end_time { get; set; }
        }
        public class RankingClass
        {
            public int id { get; set; }
            public int ranking_cn { get; set; }
            public int ranking_class { get; set; }
            public string name { get; set; }
            public int upper { get; set; }
            public int lower { get; set; }

        }
        public class RankingReward
        {
            public int id { get; set; }
            public int ranking_cn { get; set; }
            public int ranking_class { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }
        }
        public class Data
        {
            public MstRanking.Ranking[] ranking { get; set; }
            public MstRanking.RankingClass[] ranking_class { get; set; }
            public MstRanking.RankingReward[] ranking_reward { get; set; }
        }
        #endregion クラス定義
        #region メソッド定義
        /// <summary>
        /// Returns the first ranking whose ranking_cn matches, or null when none does.
        /// </summary>
        public MstRanking.Ranking GetRankingFromCN(int _rankingCN)
        {
            for (int j = 0; j < this.data.ranking.Length; j++)
            {
                if (this.data.ranking[j].ranking_cn != _rankingCN)
                {
                    continue;
                }
                return this.data.ranking[j];
            }
            return null;

        }

        /// <summary>
        /// Returns the first ranking in array order whose start is strictly before and end strictly
        /// after NetworkManager.ServerTime. DateTime.Parse throws on a malformed time string.
        /// </summary>
        public MstRanking.Ranking GetOpeningRanking()
        {
            for (int j = 0; j < this.data.ranking.Length; j++)
            {
                System.DateTime start = System.DateTime.Parse(this.data.ranking[j].start_time);
                System.DateTime end = System.DateTime.Parse(this.data.ranking[j].end_time);

                if (start < NetworkManager.ServerTime && end > NetworkManager.ServerTime)
                {
                    // The found row's times are overwritten in the shared master data with
                    // minute-precision text, so every later reader, including the next parse here,
                    // sees the reformatted strings.
                    this.data.ranking[j].start_time = start.ToString("yyyy/MM/dd HH:mm");
                    this.data.ranking[j].end_time = end.ToString("yyyy/MM/dd HH:mm");
                    return this.data.ranking[j];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns every reward row for one ranking and class, in array order; no match gives an
        /// empty list.
        /// </summary>
        public List<MstRanking.RankingReward> GetRewardListFromClass(int _rankingCN, int _rankingClass)
        {
            List<MstRanking.RankingReward> result = new List<MstRanking.RankingReward>();
            for (int j = 0; j < this.data.ranking_reward.Length; j++)
            {
                if (this.data.ranking_reward[j].ranking_cn != _rankingCN)
                {
                    continue;
                }
                if (this.data.ranking_reward[j].ranking_class != _rankingClass)
                {
                    continue;
                }
                result.Add(this.data.ranking_reward[j]);
            }
            return result;
        }
        public List<MstRanking.RankingClass> GetRankingClassFromCN(int ranking_cn)
        {
            List<MstRanking.RankingClass> result = new List<MstRanking.RankingClass>();
            for (int j = 0; j < this.data.ranking_class.Length; j++)
            {
                if (this.data.ranking_class[j].ranking_cn != ranking_cn)
                {
                    continue;
                }
                result.Add(this.data.ranking_class[j]);
            }
            return result;
        }
        public MstRanking.RankingClass GetRankingClassFromRankingInfo(int _percent, int _ranking, int _rankingCount)
        {
            // Classes are taken from the most recently started ranking, not from a ranking the
            // caller names.
            MstRanking.Ranking ranking = this.GetLatestRankingData();
            if (ranking == null)
            {
                return null;
            }
            List<MstRanking.RankingClass> classList = this.GetRankingClassFromCN(ranking.ranking_cn);

            int percent = 0;
            // Both the rank and the participant count must be positive, otherwise no class is
            // returned; _percent itself is used unchecked.
            if (_rankingCount > 0 && _ranking > 0)
            {
                percent = _percent;
            }
            else
            {
                return null;
            }
            foreach (MstRanking.RankingClass rankingClass in classList)
            {
                // && binds tighter than ||, so a class matches when percent lies in (upper×10000,
                // lower×10000], or whenever its lower is 100 or more. Example: upper 10 and lower
                // 30 accept percent 100001 through 300000. The first match in list order wins.
                if ((rankingClass.upper * 10000) < percent && percent <= (rankingClass.lower * 10000) || rankingClass.lower >= 100)
                {
                    return rankingClass;
                }
            }
            return null;

        }

        /// <summary>
        /// Picks the ranking with the latest start time at or before ServerTime. Rows not yet
        /// started are skipped, ties keep the earlier row, and null comes back when nothing has
        /// started.
        /// </summary>
        public MstRanking.Ranking GetLatestRankingData()
        {
            MstRanking.Ranking ranking = null;
            for (int i = 0; i < this.data.ranking.Length; i++)
            {
                System.DateTime start = System.DateTime.Parse(this.data.ranking[i].start_time);
                if (start > NetworkManager.ServerTime)
                {
                    continue;
                }
                if (ranking == null)
                {
                    ranking = this.data.ranking[i];
                }
                else
                {
                    System.DateTime latestStart = System.DateTime.Parse(ranking.start_time);
                    if (start > latestStart)
                    {
                        ranking = this.data.ranking[i];
                    }
                }
            }

            return ranking;
        }

        /// <summary>
        /// Returns a new instance mapped from the reader by LitJson; this one is not filled.
        /// </summary>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstRanking>(json);
        }
        #endregion メソッド定義
        #region プロパティ定義
        public string ver { get; set; }
        public MstRanking.Data data { get; set; }
        #endregion プロパティ定義
    }
}
