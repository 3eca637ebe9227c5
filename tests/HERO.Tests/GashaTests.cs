using System.Linq;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class GashaTests
    {
        // A gasha page, to reach the rule its draw buttons use.
        class PricePage : GashaPageBase
        {
            public bool Allows(MstPrice.Price price)
            {
                return CheckAchievedCondition(price);
            }
        }

        [Fact]
        public void TutorialTicketDrawGivesCardsOnlyThenATenDrawPaysFreeSoulsGivesItsBonusAndMarksOnlyTheDrawnEnergiesNew()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            // A new user holds the tutorial gasha's ticket; its draw gives cards only, which is what ends the tutorial
            // on the result screen (CreateResultImage.Energy_Init).
            var tutorial = MasterDataManager.Master.m_gasha.GetDataFromID(99999999);
            var ticket = MasterDataManager.Master.m_price.GetDataFromCN(tutorial.price_cn);
            Assert.True(TestHost.Send(new ReqGashaDraw { gasha_id = tutorial.id, approach = ticket.approach }));
            Assert.Equal(0, HERONetwork.ItemInfo.GetCountFromCN(ticket.content_cn));
            // 50 is the content type counted below as a card result.
            Assert.All(NetworkManager.RecentResponseCache.r_gasha.GashaResult, r => Assert.Equal(50, r.content_type));
            // Earlier cards are marked seen, so the last check only finds cards the ten-draw
            // brings.
            HERONetwork.EnergyInfo.EnergyList.ForEach(e => e.IsNew = false); // shown on the result screen's cards
            var owned = HERONetwork.EnergyInfo.EnergyList.Select(e => e.EnergyID).ToList();

            SceneLoader_Gasha.Load();
            // Without the ticket the screen plays the Gasha2 tutorial, then goes on to its tabs.
            Assert.True(Host.Run(30f, () => SceneManager.GetActiveScene().name == "Gasha" && GashaScene.sInstance != null && TutorialManager.IsClear(Tutorial.Gasha2)));
            // This gasha has not been drawn yet, so DrawCount 1 below comes from this single draw.
            Assert.Equal(0, HERONetwork.GashaInfo.GetDataFromID(2).DrawCount);

            var gasha = MasterDataManager.Master.m_gasha.GetDataFromID(2);
            var price = MasterDataManager.Master.m_price.GetDataFromCN(gasha.price_cn);
            // Single throws unless the bonus CN names exactly one row.
            var bonus = MasterDataManager.Master.m_gasha.GetDataFromBonusCN((int)gasha.gasha_bonus_cn).Single();
            int free = HERONetwork.UserData.PayMoneyFree, had = HERONetwork.ItemInfo.GetCountFromCN(bonus.content_cn);
            Assert.True(TestHost.Send(new ReqGashaDraw { gasha_id = gasha.id, approach = price.approach }));

            Assert.Equal(free - price.num, HERONetwork.UserData.PayMoneyFree);
            Assert.Equal(had + bonus.num, HERONetwork.ItemInfo.GetCountFromCN(bonus.content_cn));
            Assert.Equal(1, HERONetwork.GashaInfo.GetDataFromID(2).DrawCount);
            var results = NetworkManager.RecentResponseCache.r_gasha.GashaResult;
            Assert.Equal(gasha.draw, results.Length);
            var fresh = HERONetwork.EnergyInfo.EnergyList.Where(e => !owned.Contains(e.EnergyID)).ToList();
            // Each card result adds exactly one new energy; other content types add none.
            Assert.Equal(results.Count(r => r.content_type == 50), fresh.Count);
            Assert.All(fresh, e => Assert.True(e.IsNew));
            Assert.DoesNotContain(HERONetwork.EnergyInfo.EnergyList, e => owned.Contains(e.EnergyID) && e.IsNew);
        }

        // content_cn 0 pays free souls first and paid ones for the rest; 1 takes paid souls only.
        [Theory]
        [InlineData(0, 3, 2, true)]
        [InlineData(0, 3, 1, false)]
        [InlineData(1, 100, 5, true)]
        [InlineData(1, 100, 4, false)]
        public void DrawButtonAllowsASoulPriceByFreeAndPaidSouls(int contentCn, int free, int paid, bool allowed)
        {
            TestHost.BootAndLogin();
            // Sets the held free and paid souls for each case; the price is 5 souls. With CN 0, 3
            // free + 2 paid is enough but 3 + 1 is not. With CN 1, 100 free souls do not count and
            // only 5 paid do.
            HERONetwork.UserData.UpdateFrom(new ResDVmoney { free = free, purchased = paid });
            var page = new UnityEngine.GameObject("page").AddComponent<PricePage>();

            Assert.Equal(allowed, page.Allows(new MstPrice.Price { content_type = 10, content_cn = contentCn, num = 5 }));
        }

        [Fact]
        public void StepUpGashaDrawsItsStepsInTurnAndLoopsBackToTheFirst()
        {
            TestHost.BootAndLogin();
            // Fetches the step state; no step is drawn yet, so StepNO is 0.
            Assert.True(TestHost.Send(new ReqGashaInfo()));
            var steps = MasterDataManager.Master.m_gasha.data.gasha.Where(g => g.gasha_cn == 3).OrderBy(g => g.step_no).ToList();
            int cn = steps[0].gasha_cn;
            Assert.Equal(0, HERONetwork.GashaStepInfo.GetDataFromCN(cn).StepNO);

            // A later step is refused until the one before it has been drawn, and a drawn step is
            // refused until its turn comes round again.
            Assert.False(TestHost.Send(new ReqGashaDraw { gasha_id = steps[1].id, approach = 1 }));
            Assert.True(TestHost.Send(new ReqGashaDraw { gasha_id = steps[0].id, approach = 1 }));
            Assert.Equal(1, HERONetwork.GashaStepInfo.GetDataFromCN(cn).StepNO);
            Assert.False(TestHost.Send(new ReqGashaDraw { gasha_id = steps[0].id, approach = 1 }));
            Assert.True(TestHost.Send(new ReqGashaDraw { gasha_id = steps[1].id, approach = 1 }));
            Assert.Equal(2, HERONetwork.GashaStepInfo.GetDataFromCN(cn).StepNO);
            // After the last step, StepNO comes back round and the first step can be drawn again.
            Assert.True(TestHost.Send(new ReqGashaDraw { gasha_id = steps[0].id, approach = 1 }));
            Assert.Equal(1, HERONetwork.GashaStepInfo.GetDataFromCN(cn).StepNO);
        }
    }
}
