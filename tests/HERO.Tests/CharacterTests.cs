using System.Collections.Generic;
using System.Linq;
using HERO.Net;
using HERO.Net.Master;
using Xunit;

namespace HERO.Tests
{
    public class CharacterTests
    {
        const int Key = 2;

        [Fact]
        public void UnlockAndEvolvePayKeysAndUpdateModelsCharsAndTheTeam()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            int keys = HERONetwork.ItemInfo.GetCountFromCN(Key);
            Assert.Null(HERONetwork.ModelInfo.GetDataFromCN(10));

            // Mineta (model 10) costs 10 keys (price 33), as CharacterList shows.
            Assert.True(TestHost.Send(new ReqModelUnlock { model_cn = 10 }));
            ModelData mineta = HERONetwork.ModelInfo.GetDataFromCN(10);
            Assert.Equal(1, mineta.Rarity);
            Assert.Equal(10, HERONetwork.CharInfo.GetDataFromCN(10).CharCN);
            // A new character is at active level 1, with m_active's three symbol slots.
            Assert.Equal(3, HERONetwork.CharInfo.GetDataFromCN(10).EquipMax);
            Assert.Equal(keys - 10, HERONetwork.ItemInfo.GetCountFromCN(Key));

            // The leader from rarity 1 to 2 costs 5 keys (rar_price_cn 31); stats and card slots follow the rarity row.
            ModelData leader = HERONetwork.ModelInfo.GetDataFromCN(1);
            Assert.Equal(31, leader.EvolutionPriceCN);
            Assert.True(TestHost.Send(new ReqModelRarityUp { model_id = leader.ModelID }));
            Assert.Equal(2, leader.Rarity);
            Assert.Equal(140000, (int)leader.HP);
            Assert.Equal(5, leader.EquipMax);
            Assert.Equal(keys - 15, HERONetwork.ItemInfo.GetCountFromCN(Key));

            // As PopupCharacterList does after evolving: the team is fetched again and shows the new stats.
            Assert.True(TestHost.Send(new ReqTeamInfo()));
            Assert.Equal(140000, (int)HERONetwork.TeamInfo.GetDataFromMain().GetCharacterDataFromPosition(1).HP);
        }

        [Fact]
        public void UnlockingAnOwnedModelIsRefusedAndChangesNothing()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            int keys = HERONetwork.ItemInfo.GetCountFromCN(Key);

            var api = new ReqModelUnlock { model_cn = 7 };
            Assert.False(TestHost.SendTappingOk(api));
            Assert.Equal("wrn_com_001", api.GetResultData().ErrorCode);
            Assert.Single(HERONetwork.ModelInfo.ModelList.Where(m => m.ModelCN == 7));
            Assert.Equal(keys, HERONetwork.ItemInfo.GetCountFromCN(Key));
        }

        [Theory]
        [InlineData(SortFilterManager.CharacterFilter.ALL, SortFilterManager.CharacterFilterPosition.POSITIONALL, new[] { 1, 7, 10 })]
        [InlineData(SortFilterManager.CharacterFilter.POSSESSION, SortFilterManager.CharacterFilterPosition.NONE, new[] { 1, 7 })]
        [InlineData(SortFilterManager.CharacterFilter.NONPOSSESSION, SortFilterManager.CharacterFilterPosition.NONE, new[] { 10 })]
        [InlineData(SortFilterManager.CharacterFilter.ALL, SortFilterManager.CharacterFilterPosition.HERO, new[] { 1 })]
        [InlineData(SortFilterManager.CharacterFilter.POSSESSION, SortFilterManager.CharacterFilterPosition.VILLAN, new[] { 7 })]
        public void CharacterListFilterKeepsModelsByOwnershipAndSide(SortFilterManager.CharacterFilter owned, SortFilterManager.CharacterFilterPosition side, int[] expected)
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            SortFilterManager sf = SortFilterManager.SharedInstance;
            sf.CharacterFilterParam = owned;
            sf.CharacterFilterPositionParam = side;

            List<MstModel.Model> list = sf.CharacterListFilter(MasterDataManager.Master.m_model.data.model);

            Assert.Equal(expected, list.Select(m => m.model_cn));
        }

        [Fact]
        public void CharacterListSortOrdersByNameOrOwnedRarityAndNoneTakesTheDefault()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            Assert.True(TestHost.Send(new ReqModelRarityUp { model_id = HERONetwork.ModelInfo.GetDataFromCN(7).ModelID }));
            SortFilterManager sf = SortFilterManager.SharedInstance;
            List<MstModel.Model> all = MasterDataManager.Master.m_model.data.model.AsEnumerable().Reverse().ToList();

            sf.CharacterSortParam = SortFilterManager.CharacterSort.NAME;
            sf.CharacterSortOrder = SortFilterManager.Order.ASC;
            Assert.Equal(new[] { 1, 7, 10 }, sf.CharacterListSort(all).Select(m => m.model_cn));

            // Rarity of the owned model (an unowned one counts 0), highest first under DESC.
            sf.CharacterSortParam = SortFilterManager.CharacterSort.RARITY;
            sf.CharacterSortOrder = SortFilterManager.Order.DESC;
            Assert.Equal(new[] { 7, 1, 10 }, sf.CharacterListSort(all).Select(m => m.model_cn));

            sf.DefaultCharacterSortParam = SortFilterManager.CharacterSort.NAME;
            sf.DefaultCharacterSortOrder = SortFilterManager.Order.DESC;
            sf.CharacterSortParam = SortFilterManager.CharacterSort.NONE;
            sf.CharacterSortOrder = SortFilterManager.Order.NONE;
            Assert.Equal(new[] { 10, 7, 1 }, sf.CharacterListSort(all).Select(m => m.model_cn));
            Assert.Equal(SortFilterManager.CharacterSort.NAME, sf.CharacterSortParam);
        }
    }
}
