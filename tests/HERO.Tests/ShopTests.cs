using System.Linq;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class ShopTests
    {
        [Fact]
        public void ShopScreenLoadsThenAnExchangePaysHeroCoinsAndGivesTheGoods()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            SceneLoader_Shop_Exchange.Load();
            Assert.True(Host.Run(30f, () => SceneManager.GetActiveScene().name == "Shop_Exchange"));
            // Shop 2 must start unbought, so that buy_count 2 afterwards can only come from the
            // exchange below.
            Assert.Contains(NetworkManager.RecentResponseCache.r_shop_list.ShopLists, s => s.shop_cn == 2 && s.buy_count == 0);

            var goods = MasterDataManager.Master.m_shop.GetShopGoodsDataFromCN(2);
            // Price and goods are read from master data, so these checks follow changes to that
            // data.
            var price = MasterDataManager.Master.m_price.GetDataFromCN(MasterDataManager.Master.m_shop.GetShopDataFromCN(2).price_cn);
            int coins = HERONetwork.ItemInfo.GetCountFromCN(price.content_cn);
            int had = HERONetwork.ItemInfo.GetCountFromCN(goods.content_cn);
            // change_cnt 2 doubles both sides: with price.num 5, the paying item drops by 10 and
            // the goods grow by twice goods.num.
            Assert.True(TestHost.Send(new ReqShopBuy { shop_cn = 2, approach = (int)ShopApproach.WEVENT, change_cnt = 2 }));

            Assert.Equal(coins - 2 * price.num, HERONetwork.ItemInfo.GetCountFromCN(price.content_cn));
            Assert.Equal(had + 2 * goods.num, HERONetwork.ItemInfo.GetCountFromCN(goods.content_cn));
            Assert.Equal(2, NetworkManager.ResponseCache.r_shop_list.ShopLists.Single(s => s.shop_cn == 2).buy_count);
        }

        // The UnityIAP scene's Store buys its product: billing answers "not paid" unless the test approves the purchase; only then is it sent to the server.
        [Theory]
        [InlineData(false, "エラーが発生しました")]
        [InlineData(true, "処理完了")]
        public void SoulPurchaseSucceedsOnlyWhenTheStorePays(bool approve, string expected)
        {
            TestHost.BootAndLogin();
            SceneLoader_UnityIAP.Load();
            Store store = null;
            Assert.True(Host.Run(30f, () => (store = UnityEngine.Object.FindObjectOfType<Store>()) != null));
            // Served is cleared only after the scene settles, so paths left over from loading are
            // not counted below.
            Host.Run(0.1f);
            lock (TestHost.Served) { TestHost.Served.Clear(); }
            // This is a static flag; the finally block resets it so that a failed wait does not
            // leave later tests approving purchases.
            StandardPurchasingModule.TestOnlyApprovePurchases = approve;
            try
            {
                store.BuyConsumable();
                // The wait result is not asserted; a timeout shows up in the text comparison
                // below.
                Host.Run(30f, () => store.result.text.Length > 0 && !NetworkManager.IsExec);
            }
            finally
            {
                StandardPurchasingModule.TestOnlyApprovePurchases = false;
            }

            Assert.Equal(expected, store.result.text);
            // The purchase path reaches the server only when billing approved the purchase.
            lock (TestHost.Served) { Assert.Equal(approve, TestHost.Served.Contains("/Shop/purchaseAndroid")); }
            // The shop entry with the bought product id gives its souls as paid souls.
            Assert.Equal(approve ? 100 : 0, HERONetwork.UserData.PayMoneyPaid);
        }

        [Fact]
        public void PurchaseCheckStopsTheSoulPurchaseUntilABirthdayIsSet()
        {
            TestHost.BootAndLogin();
            // Before any birthday is set, the check answers with this refusal message instead of
            // an empty string.
            Assert.True(TestHost.Send(new ReqShopPurchaseCheck { shop_cn = 4, approach = 1 }));
            Assert.Equal("誕生日が設定されていません。", NetworkManager.RecentResponseCache.r_purchase_check.purchaseChecks.CheckPurchase());

            Assert.True(TestHost.Send(new ReqUserBirthday { birthday = TestHost.Birthday("2000-01-01") }));
            Assert.True(TestHost.Send(new ReqShopPurchaseCheck { shop_cn = 4, approach = 1 }));
            // An empty string means nothing blocks the purchase.
            Assert.Equal(string.Empty, NetworkManager.RecentResponseCache.r_purchase_check.purchaseChecks.CheckPurchase());
            Assert.Equal(1, NetworkManager.RecentResponseCache.r_purchase_check.purchaseChecks.adult);

            // Under the adult age the purchase goes on to the parents' consent.
            Assert.True(TestHost.Send(new ReqUserBirthday { birthday = TestHost.Birthday(System.DateTime.Now.AddYears(-19).ToString("yyyy-MM-dd")) }));
            Assert.True(TestHost.Send(new ReqShopPurchaseCheck { shop_cn = 4, approach = 1 }));
            Assert.Equal(0, NetworkManager.RecentResponseCache.r_purchase_check.purchaseChecks.adult);
        }
    }
}
