using System.Collections.Generic;
using System.Linq;
using HERO.Net;
using HERO.Player;
using HERO.UI;
using UnityEngine;
using UnityEngine.UI;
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
            var present = PresentScene.sInstance.PresentList.First(p => p.content_type == (int)ContentType.Item);
            int had = HERONetwork.ItemInfo.GetCountFromCN(present.content_cn);

            var req = new ReqPresentReceive { present_list = new List<ReqPresentReceive.Present> { new ReqPresentReceive.Present { present_id = present.present_id } } };
            Assert.True(TestHost.Send(req));

            Assert.Equal(had + present.num, HERONetwork.ItemInfo.GetCountFromCN(present.content_cn));
            Assert.Equal(3, NetworkManager.RecentResponseCache.r_present_receive.PresentReceives.Single().status);
            Assert.DoesNotContain(NetworkManager.ResponseCache.d_present.Presents, p => p.present_id == present.present_id);
            // A login bonus present expires 30 days after it came, so the box's expiry rule can apply to it.
            var bonus = PresentScene.sInstance.PresentList.First(p => p.reason == "ログインボーナス");
            Assert.Equal(System.DateTime.Parse(bonus.receive_time).AddDays(30), System.DateTime.Parse(bonus.limit_time));
        }

        static T Child<T>(Component parent, string name) where T : UnityEngine.Component
        {
            var go = new UnityEngine.GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        [Fact]
        public void ReceivingTheOnlyPresentOfPageThreeGoesBackToPageTwo()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            SceneLoader_Present.Load();
            Assert.True(Host.Run(30f, () => PresentScene.sInstance != null));
            PresentScene scene = PresentScene.sInstance;
            Child<Text>(scene, "@NoPrezentText");
            Child<Button>(scene, "@CollectivelyButton");
            Text pageNo = Child<Text>(scene, "@PageNoText");
            Child<RectTransform>(scene, "@ChangeLeftPageButton");
            Child<RectTransform>(scene, "@ChangeRightPageButton");
            var list = new UnityEngine.GameObject("@PrersentScrollview").AddComponent<PresentScrollviewManager>();
            Child<RectTransform>(list, "@PresentContent");
            Child<ScrollRect>(list, "@PresentList");
            // 21 presents: page three holds the last one alone.
            while (scene.PresentList.Count < 21)
            {
                var copy = (ResDPresent.Present)scene.PresentList[0].Clone();
                copy.present_id = 1000 + scene.PresentList.Count;
                scene.PresentList.Add(copy);
            }
            scene.PageNo = 3;
            scene.CreateEndListCount = 21;

            list.IndicateItem(scene.PresentList[20].present_id);

            Assert.Equal("2 / 2", pageNo.text);
            // No rows are laid out, so the drawn count stops at the first present of the page shown.
            Assert.Equal(10, scene.CreateEndListCount);
        }
    }
}
