using System.Linq;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class RankingTests
    {
        /// <summary>
        /// Counted under the lock the test server records paths under.
        /// </summary>
        static int Served(string path)
        {
            lock (TestHost.Served)
            {
                return TestHost.Served.Count(p => p == path);
            }
        }

        [Fact]
        public void RankingLoaderAsksForTheLiveRankingOncePerMinuteAndPlacesTheLastPlayerInTheLowestClass()
        {
            TestHost.BootAndLogin();
            // Counted before the load, so requests from earlier tests do not change the expected
            // asked + 1.
            int asked = Served("/Ranking/realtime");

            SceneLoader_Ranking.Load();
            Assert.True(Host.Run(30f, () => SceneManager.GetSceneByName("Ranking").isLoaded));

            ResRRanking ranking = NetworkManager.ResponseCache.r_ranking;
            Assert.Equal(ResRRanking.ApiType.RealTime, ranking.LastApiType);
            ResRRanking.RankingSelf self = ranking.GetRankingMyInfo();
            Assert.Equal(HERONetwork.UserData.UserId, self.user_id);
            // The new player is last, rank equal to the count, hence 100 percent and the lowest
            // class, 3.
            Assert.Equal(ranking.ranking_count, self.ranking);
            Assert.Equal(100f, ranking.GetRankingPercentage(self));
            Assert.Equal(3, MasterDataManager.Master.m_ranking.GetRankingClassFromRankingInfo(self.ranking_rate, self.ranking, ranking.ranking_count).ranking_class);

            // Reloaded straight away, well within a minute, so no second realtime request may be
            // sent.
            SceneLoader.Unload<SceneLoader_Ranking>();
            SceneLoader_Ranking.Load();
            Assert.True(Host.Run(30f, () => SceneManager.GetSceneByName("Ranking").isLoaded));
            Assert.Equal(asked + 1, Served("/Ranking/realtime"));
        }

        [Fact]
        public void EndedEventAsksForTheFixedRanking()
        {
            TestHost.BootAndLogin();
            MstExBattle.ExBattle ended = MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();
            // The master row's end is moved back a day, so the loader takes the event as ended and
            // asks for the fixed ranking.
            ended.end_time = NetworkManager.ServerTime.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
            int asked = Served("/Ranking/fixed");

            SceneLoader_Ranking.Load(MasterDataManager.Master.m_ranking.GetLatestRankingData(), ended);
            Assert.True(Host.Run(30f, () => SceneManager.GetSceneByName("Ranking").isLoaded));

            Assert.Equal(asked + 1, Served("/Ranking/fixed"));
            Assert.Equal(ResRRanking.ApiType.Fixed, NetworkManager.ResponseCache.r_ranking.LastApiType);
            Assert.False(SceneLoader.GetLoader<SceneLoader_Ranking>().GetBool(SceneLoader_Ranking.sceneFlag_EventOpen));
            // The server's ranking has not ended, so no standings are kept yet.
            Assert.True(SceneLoader.GetLoader<SceneLoader_Ranking>().GetBool(SceneLoader_Ranking.sceneFlag_IsAggregating));
        }

        [Fact]
        public void ExBattleEndAddsPointsToItsRankingAndAnEndedRankingAnswersItsKeptStandings()
        {
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqQuestInfo()));
            MstExBattle.ExBattle ex = MasterDataManager.Master.m_ex_battle.GetDataRankingFromTradeEnd();
            Assert.True(TestHost.Send(new ReqExBattleStart { quest_type = ex.quest_type, quest_cn = ex.quest_cn, team_no = 1 }));
            Assert.True(TestHost.Send(new ReqExBattleEnd { quest_type = ex.quest_type, quest_cn = ex.quest_cn, clear = 1 }));
            var points = NetworkManager.ResponseCache.r_quest_result.QuestResults[0].ex_battle_ranking;
            // The ranking points earned equal the master's ranking_pt for this battle.
            Assert.Equal(new[] { 100, ex.ranking_pt }, new[] { points.total_energy_bonus, points.total_ranking_pt });

            Assert.True(TestHost.Send(new ReqRankingInfo { type = 1, ranking_cn = (int)ex.ranking_cn }));
            Assert.Equal(ex.ranking_pt, NetworkManager.ResponseCache.r_ranking.ranking_self.ranking_pt);
            // Ranking 2 is a different ranking, where this player has no points.
            Assert.True(TestHost.Send(new ReqRankingFixed { type = 1, ranking_cn = 2 }));
            int kept = NetworkManager.ResponseCache.r_ranking.ranking_count;
            Assert.Equal(0, NetworkManager.ResponseCache.r_ranking.ranking_self.ranking_pt);
            // After logging in again the kept standings have the same count and no self entry.
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqRankingFixed { type = 1, ranking_cn = 2 }));
            Assert.Equal(kept, NetworkManager.ResponseCache.r_ranking.ranking_count);
            Assert.Null(NetworkManager.ResponseCache.r_ranking.ranking_self);
        }

        // ranking_rate is the top percentage times 10000; classes cover (upper, lower] percent.
        [Theory]
        [InlineData(100000, 10, 100, 1)]
        [InlineData(500000, 50, 100, 2)]
        [InlineData(1000000, 100, 100, 3)]
        [InlineData(500000, 0, 100, 0)]
        public void RankingClassComesFromTheTopPercentage(int rate, int ranking, int count, int expected)
        {
            // One ranking spanning the current time with three classes; rate 500000 is 50 percent,
            // inside (10, 50], so class 2, and a ranking of 0 finds no class.
            var mst = new MstRanking { data = new MstRanking.Data
            {
                ranking = new[] { new MstRanking.Ranking { ranking_cn = 1, start_time = "2019-01-01 00:00:00", end_time = "2099-12-31 23:59:59" } },
                ranking_class = new[]
                {
                    new MstRanking.RankingClass { ranking_cn = 1, ranking_class = 1, upper = 0, lower = 10 },
                    new MstRanking.RankingClass { ranking_cn = 1, ranking_class = 2, upper = 10, lower = 50 },
                    new MstRanking.RankingClass { ranking_cn = 1, ranking_class = 3, upper = 50, lower = 100 },
                },
            } };

            MstRanking.RankingClass found = mst.GetRankingClassFromRankingInfo(rate, ranking, count);

            Assert.Equal(expected, found == null ? 0 : found.ranking_class);
        }
    }
}
