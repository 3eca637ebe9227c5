using System.Collections.Generic;
using System.Linq;
using HERO.Net;
using HERO.Player;
using HERO.UI;
using Xunit;

namespace HERO.Tests
{
    public class PresentTests
    {
        [Fact]
        public void PresentScreenLoadsThenReceivingAPresentGrantsItAndTakesItOutOfTheBox()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            SceneLoader_Present.Load();
            Assert.True(Host.Run(30f, () => PresentScene.sInstance != null));
            // An item present is picked so its count can be read back through ItemInfo.
            var present = PresentScene.sInstance.PresentList.First(p => p.content_type == (int)ContentType.Item);
            int had = HERONetwork.ItemInfo.GetCountFromCN(present.content_cn);

            var req = new ReqPresentReceive { present_list = new List<ReqPresentReceive.Present> { new ReqPresentReceive.Present { present_id = present.present_id } } };
            Assert.True(TestHost.Send(req));

            Assert.Equal(had + present.num, HERONetwork.ItemInfo.GetCountFromCN(present.content_cn));
            Assert.Equal(3, NetworkManager.RecentResponseCache.r_present_receive.PresentReceives.Single().status);
            // The received present is gone from the cached d_present.
            Assert.DoesNotContain(NetworkManager.ResponseCache.d_present.Presents, p => p.present_id == present.present_id);
            // A login bonus present expires 30 days after it came, so the box's expiry rule can apply to it.
            var bonus = PresentScene.sInstance.PresentList.First(p => p.reason == "ログインボーナス");
            Assert.Equal(System.DateTime.Parse(bonus.receive_time).AddDays(30), System.DateTime.Parse(bonus.limit_time));
        }
    }
}
