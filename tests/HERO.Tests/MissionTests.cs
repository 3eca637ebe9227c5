using System.Linq;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using Xunit;

namespace HERO.Tests
{
    public class MissionTests
    {
        static MissionData Shown(int missionCn)
        {
            return MissionScene.sInstance.MissionList.FirstOrDefault(m => m.m_mission.mission_cn == missionCn);
        }

        static void LoadMissionScreen()
        {
            SceneLoader_Mission.Load();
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
            int had = HERONetwork.ItemInfo.GetCountFromCN(login.m_mission.content_cn);

            Assert.True(TestHost.Send(new ReqMissionReceive { mission_cn = 1 }));
            Assert.Equal(had + login.m_mission.num, HERONetwork.ItemInfo.GetCountFromCN(login.m_mission.content_cn));
            Assert.Equal(MissionItemManager.Received, NetworkManager.ResponseCache.r_mission_list.MissionLists.Single(m => m.mission_cn == 1).status);

            Assert.False(TestHost.SendTappingOk(new ReqMissionReceive { mission_cn = 1 }));
            Assert.Equal(had + login.m_mission.num, HERONetwork.ItemInfo.GetCountFromCN(login.m_mission.content_cn));
        }

        // A received achievement (type 3) leaves the list; other received missions stay on their tab.
        [Fact]
        public void MissionScreenDropsReceivedAchievementsOnly()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            Assert.True(TestHost.Send(new ReqGashaDraw { gasha_id = 1, approach = 1 }));
            int achievement = MasterDataManager.Master.m_mission.data.First(m => m.type == (int)MissionType.Continue).mission_cn;
            Assert.True(TestHost.Send(new ReqMissionInfo()));
            Assert.True(TestHost.Send(new ReqMissionReceive { mission_cn = 1 }));
            Assert.True(TestHost.Send(new ReqMissionReceive { mission_cn = achievement }));

            LoadMissionScreen();
            Assert.Equal(MissionItemManager.Received, Shown(1).r_mission.status);
            Assert.Null(Shown(achievement));
        }
    }
}
