using System.Collections.Generic;
using System.Linq;
using HERO.Net;
using Xunit;

namespace HERO.Tests
{
    public class TeamTests
    {
        // Team 2 with Urara (model 7) alone, a skill card in skill slot 1 and a second card in equip slot 1, as TeamEdit sends it.
        static ReqTeamBuild BuildTeam2(out ModelData urara, out EnergyData skill, out EnergyData equip)
        {
            urara = HERONetwork.ModelInfo.GetDataFromCN(7);
            skill = HERONetwork.EnergyInfo.GetDataFromCN(2001);
            equip = HERONetwork.EnergyInfo.GetDataFromCN(1001);
            // Only position 1 holds a model; attr 3 is the value TeamEdit sends.
            var slot = new ReqTeamBuild.Equip { position = 1, model_id = urara.ModelID, attr = 3 };
            // Energy slots 0 and 3 come back as EnergyList[1] and EnergyList[4]: the read side is
            // offset by one.
            slot.SetEnergyID(0, skill.EnergyID);
            slot.SetEnergyID(3, equip.EnergyID);
            return new ReqTeamBuild
            {
                type = 1, team_no = 2, name = "B",
                equip = new[] { slot, new ReqTeamBuild.Equip { position = 2 }, new ReqTeamBuild.Equip { position = 3 } },
            };
        }

        [Fact]
        public void TeamBuildEquipsCardsOnASlotAndTeamMainMovesTheHomeTeam()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            TeamInfo teams = HERONetwork.TeamInfo;
            Assert.Equal(1, teams.GetDataFromMain().TeamNo);
            Assert.Equal(new[] { 1, 7 }, teams.GetDataFromMain().CharacterList.Select(c => c.ModelData.ModelCN));

            ModelData urara;
            EnergyData skill, equip;
            Assert.True(TestHost.Send(BuildTeam2(out urara, out skill, out equip)));

            TeamData team = teams.GetDataFromTeamNo(2);
            Assert.Equal("B", team.Name);
            CharacterData chara = Assert.Single(team.CharacterList);
            Assert.Same(urara, chara.ModelData);
            Assert.Same(skill, chara.EnergyList[1]);
            Assert.Same(equip, chara.EnergyList[4]);
            // Stats add up: for example, model HP 100 with cards of 20 and 30 gives 150.
            Assert.Equal(urara.HP + skill.HP + equip.HP, (int)chara.HP);
            Assert.Equal(urara.Atk + skill.Atk + equip.Atk, (int)chara.Atk);
            // With a single member, the team level equals that member's TotalPower.
            Assert.Equal((int)chara.TotalPower, team.TeamLevel);
            Assert.True(skill.IsEquip);
            Assert.True(teams.IsEquip(equip.EnergyID));
            // Another copy of card 1001 stays unequipped, because IsEquip goes by EnergyID, not
            // CN. Single requires exactly one such copy.
            Assert.False(teams.IsEquip(HERONetwork.EnergyInfo.EnergyList.Single(e => e.EnergyCN == 1001 && e != equip).EnergyID));

            Assert.True(TestHost.Send(new ReqTeamMain { type = 1, team_no = 2 }));
            Assert.Equal(2, teams.GetDataFromMain().TeamNo);
            Assert.False(teams.GetDataFromTeamNo(1).IsMain);
            // The former main team is then the one GetDataFromMain(2) returns.
            Assert.Equal(1, teams.GetDataFromMain(2).TeamNo);
        }

        [Fact]
        public void EventBonusCountsEveryEquippedCardWhoseCnAndSkillLevelMatch()
        {
            TestHost.BootAndLogin();
            TestHost.LoadAssets();
            ModelData urara;
            EnergyData skill, equip;
            Assert.True(TestHost.Send(BuildTeam2(out urara, out skill, out equip)));
            var bonuses = new List<EventBonusData>
            {
                new EventBonusData(EventBonusType.ATK, 2001, 10, 0, 0, 0), // any skill level
                new EventBonusData(EventBonusType.ATK, 1001, 5, 1, 0, 0),  // the card's skill level
                new EventBonusData(EventBonusType.HP, 2001, 7, 2, 0, 0),   // another skill level
                new EventBonusData(EventBonusType.HP, 3001, 9, 0, 0, 0),   // a card not equipped
            };

            TeamData team = HERONetwork.TeamInfo.GetDataFromTeamNo(2);
            // Only 10 (2001 at any level) and 5 (1001 at level 1) match. 7 fails on skill level 2
            // and 9 on a card that is not equipped. Sorting makes the check independent of list
            // order.
            Assert.Equal(new[] { 10, 5 }, team.GetEventBonusEnergyList(1, bonuses).Select(b => b.BonusRate).OrderByDescending(r => r));
            // With 2 as the first argument, neither match holds.
            Assert.Empty(team.GetEventBonusEnergyList(2, bonuses));
        }
    }
}
