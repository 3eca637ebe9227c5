using System.Linq;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using UnityEngine;
using Xunit;

namespace HERO.Tests
{
    public class MissionTests
    {
        /// <summary>
        /// Returns null when the screen's list has no row for that mission; the achievement test
        /// relies on that null.
        /// </summary>
        static MissionData Shown(int missionCn)
        {
            return MissionScene.sInstance.MissionList.FirstOrDefault(m => m.m_mission.mission_cn == missionCn);
        }

        static void LoadMissionScreen()
        {
            SceneLoader_Mission.Load();
            // The load is asynchronous and sInstance is set only once the scene is up, so every
            // lookup after this waits on it.
            Assert.True(Host.Run(30f, () => MissionScene.sInstance != null));
        }

        [Fact]
        public void MissionScreenLoadsThenAnAchievedMissionPaysItsRewardOnce()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            LoadMissionScreen();
            var login = Shown(1);
            Assert.Equal(MissionItemManager.Achieved, login.r_mission.status);
            // Read before the request, so the assertions below check a rise of exactly the
            // mission's num.
            int had = HERONetwork.ItemInfo.GetCountFromCN(login.m_mission.content_cn);

            Assert.True(TestHost.Send(new ReqMissionReceive { mission_cn = 1 }));
            Assert.Equal(had + login.m_mission.num, HERONetwork.ItemInfo.GetCountFromCN(login.m_mission.content_cn));
            Assert.Equal(MissionItemManager.Received, NetworkManager.ResponseCache.r_mission_list.MissionLists.Single(m => m.mission_cn == 1).status);

            // A second receive of the same mission must fail; SendTappingOk dismisses its popup,
            // and the count must stay where the first receive left it.
            Assert.False(TestHost.SendTappingOk(new ReqMissionReceive { mission_cn = 1 }));
            Assert.Equal(had + login.m_mission.num, HERONetwork.ItemInfo.GetCountFromCN(login.m_mission.content_cn));
        }

        // Missions 1 and 4 both pay item 1: the receive-all popup shows them merged, the master rows stay as they are.
        // Rows that are not achieved or already received are left out, and with none left nothing is sent.
        [Fact]
        public void ReceiveAllReceivesEachAchievedMissionOnlyAndLeavesTheMasterRows()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            LoadMissionScreen();
            MissionData daily = Shown(1), weekly = Shown(4), quests = Shown(2);
            // Built by hand with status Received, reusing mission 3's master row, so receive-all
            // meets a received row it has to skip.
            var received = new MissionData { m_mission = Shown(3).m_mission, r_mission = new ResRMissionList.MissionList { mission_cn = 3, status = MissionItemManager.Received } };
            Assert.Equal(MissionItemManager.NotAchieved, quests.r_mission.status);
            int had = HERONetwork.ItemInfo.GetCountFromCN(1), dailyNum = daily.m_mission.num, weeklyNum = weekly.m_mission.num;

            // The screen's layout: its filter, and the list holding the rows.
            var scene = MissionScene.sInstance.transform;
            var filter = new GameObject("@MissionFilter", typeof(RectTransform));
            filter.transform.SetParent(scene, false);
            var lists = new GameObject("@MissionLists", typeof(RectTransform)).AddComponent<MissionScrollviewManager>();
            lists.transform.SetParent(scene, false);
            var content = new GameObject("@MissionContent", typeof(RectTransform)).transform;
            content.SetParent(lists.transform, false);
            // Achieved, not achieved and received rows are mixed in this order, so receive-all has
            // to pick rows by status, not by position.
            foreach (MissionData data in new[] { daily, quests, received, weekly })
            {
                var row = new GameObject("row", typeof(RectTransform)).AddComponent<MissionItemManager>();
                row.transform.SetParent(content, false);
                typeof(MissionItemManager).GetProperty("data").SetValue(row, data);
            }

            lists.CollectivelyButton_OnClick();
            // The filter hiding and the rows being cleared together mark the end of the whole
            // exchange.
            Assert.True(Host.Run(30f, () => !filter.activeSelf && content.childCount == 0));

            Assert.Equal(new[] { 1, 4 }, NetworkManager.ResponseCache.r_mission_list.MissionLists.Where(m => m.status == MissionItemManager.Received).Select(m => m.mission_cn).OrderBy(cn => cn));
            Assert.Equal(MissionItemManager.Received, Shown(1).r_mission.status);
            Assert.Equal(had + dailyNum + weeklyNum, HERONetwork.ItemInfo.GetCountFromCN(1));
            Assert.Equal(dailyNum, MasterDataManager.Master.m_mission.GetDataFromCN(1).num);
            Assert.Equal(weeklyNum, MasterDataManager.Master.m_mission.GetDataFromCN(4).num);

            // By now no row is achieved, so a second press must neither show the filter nor start
            // a request.
            lists.CollectivelyButton_OnClick();
            Assert.False(filter.activeSelf);
            Assert.False(NetworkManager.IsExec);
        }

        // A received achievement (type 3) leaves the list; other received missions stay on their tab.
        [Fact]
        public void MissionScreenDropsReceivedAchievementsOnly()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            Assert.True(TestHost.Send(new ReqGashaDraw { gasha_id = 1, approach = 1 }));
            // The achievement is whichever mission is the first master row of type Continue.
            int achievement = MasterDataManager.Master.m_mission.data.First(m => m.type == (int)MissionType.Continue).mission_cn;
            Assert.True(TestHost.Send(new ReqMissionInfo()));
            Assert.True(TestHost.Send(new ReqMissionReceive { mission_cn = 1 }));
            Assert.True(TestHost.Send(new ReqMissionReceive { mission_cn = achievement }));

            // Both receives happen before the screen loads, so the screen builds its list from
            // statuses that are already Received.
            LoadMissionScreen();
            Assert.Equal(MissionItemManager.Received, Shown(1).r_mission.status);
            Assert.Null(Shown(achievement));
        }
    }
}
