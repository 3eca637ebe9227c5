using System.Linq;
using HERO.Net;
using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace HERO.Tests
{
    public class HomeTests
    {
        static bool AtHome()
        {
            return SceneManager.GetActiveScene().name == "Home";
        }

        [Fact]
        public void HomeLoaderFetchesHomeInfoWithTickersThenLoadsHome()
        {
            TestHost.BootAndLogin();

            SceneLoader_Home.Load();
            Assert.True(Host.Run(60f, AtHome));

            ResRHome home = NetworkManager.ResponseCache.r_home;
            // Tickers come in priority order, 1 before 20.
            Assert.Equal(new[] { 1, 20 }, home.ticker.Select(t => t.priority).ToArray());
            Assert.All(home.ticker, t => Assert.False(string.IsNullOrEmpty(t.message)));
            Assert.True(home.present_num > 0);
            Assert.Equal(HERONetwork.UserData.PayMoney, home.v_money);
            // Both dispatches can be sent; the banners in their period; the notice page under the assets.
            Assert.Equal(2, home.quest_free.sending);
            Assert.Equal(new[] { 1, 2, 3 }, NetworkManager.ResponseCache.r_banner.banner.Select(b => b.banner_cn).ToArray());
            Assert.Equal(NetworkManager.CurrentAssetURL + "Webview/info/index.html", NetworkManager.ResponseCache.r_info.url);
        }

        [Theory]
        [InlineData(-1, true)]
        [InlineData(0, false)]
        public void HomeLoaderLogsInAgainOnlyOnANewServerDay(int days, bool login)
        {
            TestHost.BootAndLogin();
            // The last login is moved relative to server time, not the device clock: -1 is the
            // previous day and 0 is the same day.
            HERONetwork.UserData.LastLoginTime = NetworkManager.ServerTime.AddDays(days);
            // Only the loader's own requests are counted from here on.
            lock (TestHost.Served) { TestHost.Served.Clear(); }

            SceneLoader_Home.Load();
            Assert.True(Host.Run(60f, AtHome));

            lock (TestHost.Served)
            {
                // A login is sent only on a new server day; Home/Info is always fetched.
                Assert.Equal(login, TestHost.Served.Contains("/User/login"));
                Assert.Contains("/Home/Info", TestHost.Served);
            }
        }

        [Fact]
        public void FirstLoginOfTheDayBringsTheBonusTheManagerShowsAndItsPresent()
        {
            TestHost.BootAndLogin();
            ResRLoginBonus.LoginBonus bonus = NetworkManager.ResponseCache.r_login_bonus.LoginBonuses.Single();
            Assert.Equal(1, bonus.no);

            // The login bonus screen's manager, without its layout.
            LoginBonusManager manager = new GameObject("LoginBonus").AddComponent<LoginBonusManager>();
            Host.Run(0.1f);

            Assert.Equal(bonus.login_bonus_cn, manager.GetLoginBonus().login_bonus_cn);
            // no counts from 1 (checked above), so its reward is at index no - 1.
            var reward = manager.GetLoginBonusReward()[manager.GetResLoginBonus().no - 1];
            Assert.True(TestHost.Send(new ReqPresentInfo()));
            Assert.Contains(NetworkManager.ResponseCache.d_present.Presents,
                p => p.content_type == reward.content_type && p.content_cn == reward.content_cn && p.num == reward.num);

            // A second login on the same day brings no bonus; on the stored birthday it brings the birthday bonus, once.
            Assert.True(TestHost.Send(NetworkUtil.CreateLoginRequestAPI()));
            // The recent cache holds only the last response, so null means this login brought no
            // bonus.
            Assert.Null(NetworkManager.RecentResponseCache.r_login_bonus);
            // The birthday is today's month and day, so the next login falls on it.
            Assert.True(TestHost.Send(new ReqUserBirthday { birthday = TestHost.Birthday(System.DateTime.Now.ToString("2000-MM-dd")) }));
            Assert.True(TestHost.Send(NetworkUtil.CreateLoginRequestAPI()));
            manager = new GameObject("LoginBonus").AddComponent<LoginBonusManager>();
            Host.Run(0.1f);
            Assert.Equal(3, manager.GetLoginBonus().type);
            Assert.True(TestHost.Send(NetworkUtil.CreateLoginRequestAPI()));
            // A second login on the birthday brings no bonus again.
            Assert.Null(NetworkManager.RecentResponseCache.r_login_bonus);
        }

        [Fact]
        public void ItemListTabsShowTheStaminaItemsUnderConsumptionNotMaterials()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            // The screen's layout: the objects it looks up by name.
            var layout = new[]
            {
                new GameObject("CommonIcon_In", typeof(RectTransform)), new GameObject("Close", typeof(Button)), new GameObject("@Nothing", typeof(Text)),
                new GameObject("@ScrollView", typeof(ScrollRect), typeof(OneP.InfinityScrollView.InfinityScrollView)),
                new GameObject("CharaMedalTab", typeof(Toggle)), new GameObject("ConsumptionItemTab", typeof(Toggle)), new GameObject("MaterialTab", typeof(Toggle)),
            };
            var list = new GameObject("ItemList").AddComponent<MenuItemList>();
            foreach (var go in layout)
            {
                go.transform.SetParent(list.transform, false);
            }
            // By the next frame the layout is parented, so the list finds its children by name
            // when its Start runs.
            Host.Run(0.1f);
            System.Func<string, int[]> tab = name =>
            {
                list.GetComponentFromName<Toggle>(name).isOn = true;
                // Reads at most 20 rows and stops at the first empty index.
                return Enumerable.Range(0, 20).Select(list.GetItemDataFromIndex).TakeWhile(i => i != null).Select(i => i.ItemCN).ToArray();
            };

            // The stamina item, 6, is listed under consumption only.
            Assert.Equal(new[] { 6 }, tab("ConsumptionItemTab"));
            Assert.DoesNotContain(6, tab("MaterialTab"));
        }
    }
}
