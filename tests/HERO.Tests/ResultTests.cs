using System.Linq;
using HERO.Net;
using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class ResultTests
    {
        [Fact]
        public void ResultLoaderEndsTheBattleAndTheRewardsShownMatchTheGrants()
        {
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqQuestInfo()));
            Assert.True(TestHost.Send(new ReqQuestBattleStart { quest_type = 10, quest_cn = 10000101, team_no = 1 }));
            // Coins are read after the battle start, so the difference checked below counts only
            // what the result grants.
            int coins = HERONetwork.UserData.AppMoney;

            // The stage leaves its log behind for the end request.
            new GameObject("StageLog").AddComponent<StageLog>();
            // The last argument is 1 on this winning path; the lost-battle test passes 0.
            SceneLoader_Result.Load(10, 10000101, 1);
            Assert.True(Host.Run(30f, () => SceneManager.GetSceneByName("Result").isLoaded));

            SceneLoader loader = SceneLoader.GetLoader<SceneLoader_Result>();
            // A fresh account starts at 0 exp, and this quest's result brings it to 30.
            Assert.Equal(0, loader.GetInt("BfExp"));
            Assert.Equal(30, loader.GetInt("AfExp"));
            Assert.Equal(1, loader.GetInt(SceneLoader_Result.USER_RANK));
            ResRQuestResult.QuestResult result = NetworkManager.ResponseCache.r_quest_result.GetQuestResultDataFromTypeAndCN(10, 10000101);
            ResRQuestResult.QuestReward coin = result.quest_reward.Single(r => r.reward_type == "reward_coin");
            // ResultScreenBase shows num * campaign_rate.
            Assert.Equal(HERONetwork.UserData.AppMoney - coins, coin.num * coin.campaign_rate);
            // Clearing this quest moves the next main story on to 10000102 and unlocks it.
            Assert.Equal(10000102, HERO.QuestData.GetQuestDataNextMainStory().quest_cn);
            Assert.True(HERO.QuestData.GetQuestDataFromQuestTypeAndQuestCN(10, 10000102).IsUnlock);
            // Aoba and Urara of team 1 gain relation_personal's 10 points with each other.
            Assert.Equal(10, HERONetwork.CharInfo.GetDataFromCN(1).GetRelationDataFromCN(7).RelationPT);
            Assert.Equal(10, HERONetwork.CharInfo.GetDataFromCN(7).GetRelationDataFromCN(1).RelationPT);
        }

        [Fact]
        public void LostBattleGoesBackToTownWithoutRewards()
        {
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqQuestInfo()));
            Assert.True(TestHost.Send(new ReqQuestBattleStart { quest_type = 10, quest_cn = 10000101, team_no = 1 }));

            // As in the winning test, the end request reads the log that StageLog leaves behind.
            new GameObject("StageLog").AddComponent<StageLog>();
            SceneLoader_Result.Load(10, 10000101, 0);
            Assert.True(Host.Run(30f, () => SceneManager.GetActiveScene().name == "Town"));

            Assert.False(SceneManager.GetSceneByName("Result").isLoaded);
            Assert.Equal(0, HERONetwork.UserData.Exp);
            // The server still records the quest, with result 0, while exp stays at 0 because
            // nothing was granted.
            Assert.Equal(0, NetworkManager.ResponseCache.r_quest_result.QuestResults[0].result);
        }
    }
}
