using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HERO.Net;
using UnityEngine;
using Xunit;

namespace HERO.Tests
{
    public class EnergyTests
    {
        const int Coin = 1, Chip = 4;

        static EnergyData Card(int cn, int skip = 0)
        {
            return HERONetwork.EnergyInfo.EnergyList.Where(e => e.EnergyCN == cn).Skip(skip).First();
        }

        // A screen without its layout (so its Start does not run), with private fields set as its Init would set them.
        static T Screen<T>(params object[] fields) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T screen = go.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, fields[i + 1]);
            }
            return screen;
        }

        static object Call(object screen, string method)
        {
            return screen.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, null);
        }

        // A power-up with the skill-up item only, as EnergyPowerUp sends it.
        static ReqEnergyPowerUp SkillUpItem(EnergyData card)
        {
            return new ReqEnergyPowerUp { base_energy_id = card.EnergyID, skill_up_item = 1,
                material_energy_list = new ReqEnergyPowerUp.MaterialEnergyList[0], material_item_list = new ReqEnergyPowerUp.MaterialItemList[0] };
        }

        [Fact]
        public void PowerUpConsumesMaterialsAndRaisesLevelExpAndSkill()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            EnergyData card = Card(1001), same = Card(1001, 1), other = Card(2001);
            int coins = HERONetwork.ItemInfo.GetCountFromCN(Coin), chips = HERONetwork.ItemInfo.GetCountFromCN(Chip);

            // The skill-up item alone (skill level 2), then as EnergyPowerUp sends it: the same card (attr 1: 5 exp x 1.5 = 8, and skill +1),
            // another one (15 exp) and the skill-up item again (skill +1 for the one skill-up chip that the skill level's pow_item_price_cn
            // names, as SkillUpItem counts it), stopped at the skill's highest level, 3.
            Assert.True(TestHost.Send(SkillUpItem(card)));
            Assert.True(TestHost.Send(new ReqEnergyPowerUp
            {
                base_energy_id = card.EnergyID,
                material_energy_list = new[] { same, other }.Select(e => new ReqEnergyPowerUp.MaterialEnergyList { energy_id = e.EnergyID }).ToArray(),
                material_item_list = new ReqEnergyPowerUp.MaterialItemList[0], skill_up_item = 1,
            }));

            Assert.Equal(new[] { card }, HERONetwork.EnergyInfo.EnergyList);
            Assert.Equal(23, (int)card.Exp);
            Assert.Equal(2, (int)card.Level);
            Assert.Equal(3, (int)card.SkillLevel);
            Assert.Equal(chips - 2, HERONetwork.ItemInfo.GetCountFromCN(Chip));
            Assert.Equal(30, (int)card.HP); // (50 - 10) * (1/4)^0.5 + 10 on the tank curve
            // GetAllCoin: 100 a material at level 1, and 100 + 100 of the skill level's two prices for each skill-up.
            Assert.Equal(coins - 200 - (2 * 100 + 200), HERONetwork.ItemInfo.GetCountFromCN(Coin));

            // PopupPowerUpEvent's gauge runs between these fractional levels: from 1.0 to 2 + (23 - 10) / (30 - 10).
            HERO.Net.Master.MstEnergy mst = HERO.Net.Master.MasterDataManager.Master.m_energy;
            Assert.Equal(1f, mst.GetExpRateFromExp(0, card.Rarity));
            Assert.Equal(2.65f, mst.GetExpRateFromExp(card.Exp, card.Rarity), 3);
        }

        [Fact]
        public void EvolutionTurnsTheCardIntoItsNextFormAtLevelOneAndALastFormIsRefused()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            EnergyData card = Card(1001);
            int coins = HERONetwork.ItemInfo.GetCountFromCN(Coin);
            Assert.Equal(2, (int)card.RarityMax);

            Assert.True(TestHost.Send(new ReqEnergyRankUp { base_energy_id = card.EnergyID }));
            Assert.Equal(1002, card.EnergyCN);
            Assert.Equal(2, (int)card.Rarity);
            Assert.Equal(1, (int)card.Level);
            Assert.Equal(20, (int)card.HP);
            Assert.Equal(coins - 500, HERONetwork.ItemInfo.GetCountFromCN(Coin));

            var again = new ReqEnergyRankUp { base_energy_id = card.EnergyID };
            Assert.False(TestHost.SendTappingOk(again));
            Assert.Equal("wrn_com_001", again.GetResultData().ErrorCode);
            Assert.Equal(1002, card.EnergyCN);
            Assert.Equal(coins - 500, HERONetwork.ItemInfo.GetCountFromCN(Coin));
        }

        [Fact]
        public void ProtectedCardsCannotBeSoldAndAnUnlockedOneSellsForItsSalesRows()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            EnergyData card = Card(2001);
            int coins = HERONetwork.ItemInfo.GetCountFromCN(Coin);
            Assert.False(card.Protect);

            Assert.True(TestHost.Send(new ReqEnergyProtect { energy_list = new[] { new ReqEnergyProtect.EnergyList { energy_id = card.EnergyID, protect = 1 } } }));
            Assert.True(card.Protect);
            var sell = new ReqAssetsSell { energy_list = new[] { new ReqAssetsSell.SellEnergyList { energy_id = card.EnergyID } } };
            Assert.False(TestHost.SendTappingOk(sell));
            Assert.Same(card, HERONetwork.EnergyInfo.GetDataFromID(card.EnergyID));

            // As PopupEnergyDetail sends the unlock (0).
            Assert.True(TestHost.Send(new ReqEnergyProtect { energy_list = new[] { new ReqEnergyProtect.EnergyList { energy_id = card.EnergyID, protect = 0 } } }));
            Assert.False(card.Protect);
            // Pressing Sell: the confirm warns of what would go past an item's limit, e.g. one factor fragment (item 5).
            var screen = Screen<EnergySell>("m_medal", HERO.Net.Master.MasterDataManager.Master.m_item.GetDataFromCN(5).limit_num + 1);
            Assert.Contains("ファクターのカケラ：<size=30>1個</size>", (string)Call(screen, "GetLimitAlert"));
            // The coins EnergySell adds up for the card before selling.
            int price = card.SalesList.Where(s => s.content_type == 30 && s.content_cn == Coin).Sum(s => s.num);
            Assert.True(TestHost.Send(new ReqAssetsSell { energy_list = new[] { new ReqAssetsSell.SellEnergyList { energy_id = card.EnergyID } } }));
            Assert.Null(HERONetwork.EnergyInfo.GetDataFromID(card.EnergyID));
            Assert.Equal(coins + price, HERONetwork.ItemInfo.GetCountFromCN(Coin));
            Assert.Equal(600, price);
        }

        [Fact]
        public void SkillUpAndLimitUpUseUpTheirMaterialCard()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            EnergyData card = Card(1001), same = Card(1001, 1), other = Card(2001);
            int coins = HERONetwork.ItemInfo.GetCountFromCN(Coin), chips = HERONetwork.ItemInfo.GetCountFromCN(Chip);

            // The power-up screen's confirm with the skill-up item chosen adds the skill level's two coin prices, then sends;
            // the server takes what it showed.
            var screen = Screen<EnergyPowerUp>("m_baseEnergyData", card, "m_coin", new List<int>());
            screen.IsSkillUp = true;
            Assert.Equal(200, (int)Call(screen, "GetAllCoin"));
            Assert.True(TestHost.Send(SkillUpItem(card)));
            Assert.Equal(2, (int)card.SkillLevel);
            Assert.Equal(coins - 200, HERONetwork.ItemInfo.GetCountFromCN(Coin));

            Assert.True(TestHost.Send(new ReqEnergySkillUp { energy_id = card.EnergyID, material_energy_list = new[] { new ReqEnergySkillUp.MaterialEnergyList { energy_id = same.EnergyID } } }));
            Assert.Equal(3, (int)card.SkillLevel);
            Assert.Null(HERONetwork.EnergyInfo.GetDataFromID(same.EnergyID));

            // At the skill's highest level the skill-up item is refused and takes nothing.
            var refused = SkillUpItem(card);
            Assert.False(TestHost.SendTappingOk(refused));
            Assert.Equal("wrn_com_001", refused.GetResultData().ErrorCode);
            Assert.Equal(3, (int)card.SkillLevel);
            Assert.Equal(coins - 200, HERONetwork.ItemInfo.GetCountFromCN(Coin));
            Assert.Equal(chips - 1, HERONetwork.ItemInfo.GetCountFromCN(Chip));

            Assert.True(TestHost.Send(new ReqEnergyLimitUp { base_energy_id = card.EnergyID, material_energy_id = other.EnergyID }));
            Assert.Equal(new[] { card }, HERONetwork.EnergyInfo.EnergyList);
        }
    }
}
