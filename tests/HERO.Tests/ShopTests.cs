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
            Assert.Contains(NetworkManager.RecentResponseCache.r_shop_list.ShopLists, s => s.shop_cn == 2 && s.buy_count == 0);

            var goods = MasterDataManager.Master.m_shop.GetShopGoodsDataFromCN(2);
            var price = MasterDataManager.Master.m_price.GetDataFromCN(MasterDataManager.Master.m_shop.GetShopDataFromCN(2).price_cn);
            int coins = HERONetwork.ItemInfo.GetCountFromCN(price.content_cn);
            int had = HERONetwork.ItemInfo.GetCountFromCN(goods.content_cn);
            Assert.True(TestHost.Send(new ReqShopBuy { shop_cn = 2, approach = (int)ShopApproach.WEVENT, change_cnt = 2 }));

            Assert.Equal(coins - 2 * price.num, HERONetwork.ItemInfo.GetCountFromCN(price.content_cn));
            Assert.Equal(had + 2 * goods.num, HERONetwork.ItemInfo.GetCountFromCN(goods.content_cn));
            Assert.Equal(2, NetworkManager.ResponseCache.r_shop_list.ShopLists.Single(s => s.shop_cn == 2).buy_count);
        }

        // Billing answers "not paid" unless the test approves the purchase; only then is it sent to the server.
        [Theory]
        [InlineData(false, StoreManager.ePurchaseState.PurchaseFailed)]
        [InlineData(true, StoreManager.ePurchaseState.Succes)]
        public void SoulPurchaseSucceedsOnlyWhenTheStorePays(bool approve, StoreManager.ePurchaseState expected)
        {
            TestHost.BootAndLogin();
            StoreManager.Init();
            string product = MasterDataManager.Master.m_shop.data.shop.First(s => !string.IsNullOrEmpty(s.product_id)).product_id;
            lock (TestHost.Served) { TestHost.Served.Clear(); }
            StoreManager.ePurchaseState? state = null;
            StandardPurchasingModule.TestOnlyApprovePurchases = approve;
            try
            {
                StoreManager.Purchase(product, s => state = s);
                Host.Run(30f, () => state.HasValue && !NetworkManager.IsExec);
            }
            finally
            {
                StandardPurchasingModule.TestOnlyApprovePurchases = false;
            }

            Assert.Equal(expected, state);
            lock (TestHost.Served) { Assert.Equal(approve, TestHost.Served.Contains("/Shop/purchaseAndroid")); }
        }

        [Fact]
        public void PurchaseCheckStopsTheSoulPurchaseUntilABirthdayIsSet()
        {
            TestHost.BootAndLogin();
            Assert.True(TestHost.Send(new ReqShopPurchaseCheck { shop_cn = 4, approach = 1 }));
            Assert.Equal("誕生日が設定されていません。", NetworkManager.RecentResponseCache.r_purchase_check.purchaseChecks.CheckPurchase());

            Assert.True(TestHost.Send(new ReqUserBirthday { birthday = "2000-01-01" }));
            Assert.True(TestHost.Send(new ReqShopPurchaseCheck { shop_cn = 4, approach = 1 }));
            Assert.Equal(string.Empty, NetworkManager.RecentResponseCache.r_purchase_check.purchaseChecks.CheckPurchase());
        }
    }
}
