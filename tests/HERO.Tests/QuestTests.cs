using System;
using System.Collections.Generic;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using QuestEx = HERO.Net.ResRQuestList.QuestEx;

namespace HERO.Tests
{
    public class QuestTests
    {
        [Fact]
        public void TownLoadsTheQuestListJoinedToTheMasterRowsAndRankLimits()
        {
            TestHost.BootAndLogin();

            SceneLoader_Town.Load();
            Assert.True(Host.Run(30f, () => SceneManager.GetActiveScene().name == "Town"));

            QuestEx first = QuestData.GetQuestDataFromQuestTypeAndQuestCN(10, 10000101, false, true);
            Assert.Equal("第1話 その1", first.Name);
            Assert.Equal(5, first.PriceNum);
            Assert.Equal("中央広場", first.LocationName);
            Assert.Same(first, QuestData.GetQuestDataNextMainStory());
            Assert.Null(QuestData.GetQuestDataFromQuestTypeAndQuestCN(10, 10000102, null, true));
            Assert.Equal(2, QuestData.GetUnexecutedFreeAgentQuestDataList().Count);
            Assert.Equal(new[] { 30, 31 }, QuestData.GetWeekQuestDataList().ConvertAll(q => q.quest_type));
            // Rank 1: story quests are open, HELP battles need rank 3.
            Assert.False(QuestData.IsLimitationQuestByRank(MstQuestRank.Type.MainBattle));
            Assert.True(QuestData.IsLimitationQuestByRank(new List<MstQuestRank.Type> { MstQuestRank.Type.MainBattle, MstQuestRank.Type.FreeBattle }));

            // A quest with no enemy boss, such as a dispatch, still gets a difficulty item that answers a tap.
            QuestEx bossless = QuestData.GetUnexecutedFreeAgentQuestDataList()[0];
            Assert.Null(bossless.EnemyBoss);
            var item = new GameObject("listitemBtnDifficult").AddComponent<ListItemBtnDifficult>();
            new GameObject("@TextEnemyLv").AddComponent<UnityEngine.UI.Text>().transform.SetParent(item.transform, false);
            var bg = new GameObject("@ImageBg").AddComponent<UnityEngine.UI.Button>();
            bg.transform.SetParent(item.transform, false);
            ListItemBtnDifficult tapped = null;
            item.Init(bossless, i => tapped = i);
            bg.onClick.Invoke();
            Assert.Same(item, tapped);
        }

        [Fact]
        public void BattleStartPaysStaminaAndRetryPaysOneSoul()
        {
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqQuestInfo()));

            Assert.False(TestHost.Send(new ReqQuestBattleStart { quest_type = 10, quest_cn = 10000102, team_no = 1 }));
            Assert.True(TestHost.Send(new ReqQuestBattleStart { quest_type = 10, quest_cn = 10000101, team_no = 1 }));
            Assert.Equal(45, HERONetwork.UserData.StaminaNow);
            Assert.Equal(50, HERONetwork.UserData.StaminaMax);

            int souls = HERONetwork.UserData.PayMoney;
            Assert.True(TestHost.Send(new ReqQuestBattleRetry()));
            Assert.Equal(1, NetworkManager.ResponseCache.r_retry.now_count);
            Assert.Equal(souls - 1, HERONetwork.UserData.PayMoney);

            // A free battle's enemies and price come from its quest_free_info, which SceneLoader_Stage needs to join it.
            QuestEx free = QuestData.GetQuestDataListFromQuestType(20)[0];
            Assert.Equal(1002, free.TeamCN);
            Assert.True(TestHost.Send(new ReqQuestBattleStart { quest_type = 20, quest_cn = free.quest_cn, team_no = 1 }));
            Assert.Equal(45 - free.PriceNum, HERONetwork.UserData.StaminaNow);
        }

        [Fact]
        public void AgentDispatchRunsFinishesAndEndsThroughTheResultLoader()
        {
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqModelInfo()));
            Assert.True(TestHost.Send(new ReqQuestInfo()));
            QuestEx agent = QuestData.GetUnexecutedFreeAgentQuestDataList().Find(q => q.SendTime <= 2);
            int model = HERONetwork.ModelInfo.ModelList[0].ModelID;

            Assert.True(TestHost.Send(new ReqQuestAgentStart { quest_type = agent.quest_type, quest_cn = agent.quest_cn, send_model_id = model }));
            Assert.Equal(1, QuestData.GetRuntimeFreeAgentQuestDataCount());
            Assert.Equal(50 - agent.PriceNum, HERONetwork.UserData.StaminaNow);
            // The same model cannot go out twice; the refusal is a plain message, not a reboot.
            var again = new ReqQuestAgentStart { quest_type = 21, quest_cn = QuestData.GetUnexecutedFreeAgentQuestDataList()[0].quest_cn, send_model_id = model };
            Assert.False(TestHost.SendTappingOk(again));
            Assert.False(again.GetResultData().IsReboot);

            System.Threading.Thread.Sleep(agent.SendTime * 1000 + 500);
            Assert.True(TestHost.Send(new ReqQuestInfo()));
            Assert.Equal(0, QuestData.GetRuntimeFreeAgentQuestDataCount());
            Assert.Equal(1, QuestData.GetFinishFreeAgentQuestDataCount());

            // As TownScene does when a dispatch has finished.
            new GameObject("StageLog").AddComponent<StageLog>();
            SceneLoader_Result.Load((int)QuestData.QuestType.QUEST_FREE_AGENT, 1);
            Assert.True(Host.Run(30f, () => SceneManager.GetSceneByName("Result").isLoaded));

            Assert.Equal(agent.quest_cn, NetworkManager.ResponseCache.r_quest_result.QuestResults[0].quest_cn);
            Assert.Equal(agent.ExpUser, HERONetwork.UserData.Exp);
            Assert.Equal(0, QuestData.GetFinishFreeAgentQuestDataCount());
            Assert.Equal(model, QuestData.GetQuestDataFromQuestTypeAndQuestCN(21, agent.quest_cn).SendModelId);
        }

        [Fact]
        public void AnsweringAnotherPlayersDispatchCallGivesAssemblePointsOnce()
        {
            TestHost.BootAndLogin();
            LitJson.JsonData other = TestHost.CallAsOther("User/login", "{\"login_id\":\"caller-" + Guid.NewGuid().ToString("N") + "\",\"login_passwd\":\"p\"}");
            string session = "\"session_id\":\"" + (string)other["d_session"]["session_id"] + "\"";
            int model = (int)TestHost.CallAsOther("Model/into", "{" + session + "}")["d_model"][0]["model_id"];
            TestHost.CallAsOther("Quest/agentStart", "{" + session + ",\"quest_type\":21,\"quest_cn\":21000002,\"send_model_id\":" + model + ",\"acall_help\":1}");

            Assert.True(TestHost.Send(new ReqAcallInfo()));
            ResDAcallHelp.AcallHelp call = NetworkManager.ResponseCache.d_acall_help.GetHelpList(false, false)
                .Find(h => h.user_id == (string)other["d_user"]["user_id"]);
            int points = HERONetwork.ItemInfo.GetCountFromCN((int)ItemCategory.AssemblePoint);

            Assert.True(TestHost.Send(new ReqAcallAnswer { help_info_id = call.help_info_id }));
            Assert.Equal(points + call.point, HERONetwork.ItemInfo.GetCountFromCN((int)ItemCategory.AssemblePoint));
            Assert.False(TestHost.Send(new ReqAcallAnswer { help_info_id = call.help_info_id }));
        }

        class StaminaItemUse : ItemUseBase
        {
            public void Use(ItemData item)
            {
                Init(1);
                StartCoroutine(IERecovery(item, "used"));
            }
        }

        [Fact]
        public void UsingAStaminaItemTakesOneOffTheCountAndRecoversStamina()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            ItemData potion = HERONetwork.ItemInfo.GetDataFromCN((int)ItemData.Kind.AP_Level1);
            int had = potion.Count;
            Assert.True(Host.Run(30f, () => !TapBlockManager.IsEnabled));

            new GameObject("ItemUse").AddComponent<StaminaItemUse>().Use(potion);
            // IERecovery blocks taps until the request is over and the count set.
            Assert.True(Host.Run(30f, () => !TapBlockManager.IsEnabled));

            Assert.Equal(had - 1, potion.Count);
            Assert.Equal(60, HERONetwork.UserData.StaminaNow);
            TestHost.LoadAssets();
            Assert.Equal(had - 1, HERONetwork.ItemInfo.GetCountFromCN(potion.ItemCN));
        }

        // quest_no, quest_cn and clear_cnt of each main quest; the next one is the first uncleared after the last cleared.
        [Theory]
        [InlineData(new[] { 1, 101, 0, 2, 102, 0, 3, 103, 0 }, 101)]
        [InlineData(new[] { 1, 101, 1, 2, 102, 0, 3, 103, 0 }, 102)]
        [InlineData(new[] { 1, 103, 1, 2, 102, 1, 3, 101, 0 }, 101)]
        [InlineData(new[] { 1, 101, 1, 2, 102, 1 }, 0)]
        public void NextMainStoryFollowsTheQuestNumbers(int[] quests, int next)
        {
            var list = new List<QuestEx>();
            for (int i = 0; i < quests.Length; i += 3)
            {
                list.Add(new QuestEx { quest_type = 10, quest_no = quests[i], quest_cn = quests[i + 1], clear_cnt = quests[i + 2], is_unlock = 1 });
            }
            NetworkManager.ResponseCache = new ResponseData();
            NetworkManager.ResponseCache.r_quest_list = new ResRQuestList { questList = list };

            QuestEx found = QuestData.GetQuestDataNextMainStory();

            Assert.Equal(next, found == null ? 0 : found.quest_cn);
        }

        // Status and seconds from now to the end of a dispatch: 0 not sent, 1 sent, 2 reported finished.
        [Theory]
        [InlineData(0, 60, 1, 0, 0)]
        [InlineData(1, 60, 0, 1, 0)]
        [InlineData(1, -60, 0, 0, 1)]
        [InlineData(2, 60, 0, 0, 1)]
        public void AgentQuestsSortIntoUnsentRunningAndFinished(int status, int endInSeconds, int unsent, int running, int finished)
        {
            string end = NetworkManager.ServerTime.AddSeconds(endInSeconds).ToString("yyyy-MM-dd HH:mm:ss");
            var quest = new QuestEx { quest_type = 21, quest_cn = 1, quest_free_info = new ResRQuestList.QuestFree { status = status, end_time = end } };
            NetworkManager.ResponseCache = new ResponseData();
            NetworkManager.ResponseCache.r_quest_list = new ResRQuestList { questList = new List<QuestEx> { quest } };

            Assert.Equal(unsent, QuestData.GetUnexecutedFreeAgentQuestDataList().Count);
            Assert.Equal(running, QuestData.GetRuntimeFreeAgentQuestDataCount());
            Assert.Equal(finished, QuestData.GetFinishFreeAgentQuestDataCount());
        }

        // Stamina stored, seconds since its update: one point per full 180 s after a 3 s margin, up to the rank's 50.
        [Fact]
        public void StaminaRecoversOnePointPerThreeMinutesUpToTheRankMaximum()
        {
            TestHost.BootAndLogin();
            var cases = new[] { new[] { 10, 0, 10 }, new[] { 10, 181, 10 }, new[] { 10, 185, 11 }, new[] { 10, 545, 13 }, new[] { 45, 3600, 50 }, new[] { 60, 0, 60 } };
            foreach (int[] c in cases)
            {
                string upd = NetworkManager.ServerTime.AddSeconds(-c[1]).ToString("yyyy-MM-dd HH:mm:ss");
                HERONetwork.UpdateFrom(new ResDUser { user_id = "1", rank = 1, stamina_now = c[0], stamina_upd = upd });
                Assert.Equal(c[2], HERONetwork.UserData.StaminaNow);
            }
        }
    }
}
