using System.Collections.Generic;
using System.Linq;
using System.Text;
using HERO.Net;
using HERO.Player;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void RequestGoesThroughManagerAndParserIntoResponseDataAndUserData()
        {
            TestHost.BootAndLogin();
            // Read right after login and before the home request, to show login alone set it.
            string session = NetworkManager.SharedInstance.GetSessionID();

            Assert.True(TestHost.Send(new ReqHomeInfo()));

            // The home info needs the session the login gave, and its d_user/d_vmoney reach both caches and UserData.
            Assert.False(string.IsNullOrEmpty(session));
            Assert.NotNull(NetworkManager.RecentResponseCache.r_home);
            Assert.Same(NetworkManager.RecentResponseCache.d_user, NetworkManager.ResponseCache.d_user);
            Assert.Equal(NetworkManager.ResponseCache.d_user.user_id, HERONetwork.UserData.UserId);
            Assert.Equal(100, HERONetwork.UserData.PayMoneyFree);
            Assert.Equal(HERONetwork.UserData.UserId, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("UserID"));
        }

        [Fact]
        public void ParserKeepsKnownSectionsAndApplyLeavesIgnoredOnesOutOfTheCache()
        {
            // Started without a login, so the parse below runs on a fresh engine with an empty
            // cache.
            Host.Start(TestHost.Server.BaseUrl, TestHost.ResetEngine());
            Assert.True(Host.Run(60f, () => SceneManager.GetActiveScene().name == "Title"));
            // The input holds an unknown section, a create_code with braces and an escaped quote,
            // and an r_home array where an object is expected.
            string json = "{\"data\":{\"common\":{\"time\":\"2020-01-02 03:04:05\"},\"r_unknown\":{\"a\":1}," +
                "\"r_pre_create\":{\"create_code\":\"c{1}\\\"x\"},\"d_session\":{\"session_id\":\"s-1\"}," +
                "\"info\":{\"code\":\"inf_usr_001\",\"message\":\"m\"},\"r_home\":[1,2]}}";

            NetworkResponse response = null;
            NetworkResponseParser parser = NetworkResponseParser.Create();
            parser.OnFinishEvent += r => response = r;
            parser.Parse(Encoding.UTF8.GetBytes(json));
            // Parsing runs over frames; IsExec turning false is when OnFinishEvent has set
            // response.
            Assert.True(Host.Run(10f, () => !parser.IsExec));

            Assert.False(response.ContainsData("r_unknown"));
            // r_home is a known section name, yet it is dropped because its value here is an
            // array.
            Assert.False(response.ContainsData("r_home"));
            Assert.Equal("c{1}\"x", ((ResRPreCreate)response.GetData("r_pre_create")).create_code);

            // The ignore list is extended before the recent cache is rebuilt from it, so both
            // caches leave info out.
            NetworkManager.ResponseCache.IgnoreList.Add("info");
            NetworkManager.RecentResponseCache = new ResponseData(NetworkManager.ResponseCache.IgnoreList);
            response.ApplyToLocal(true);

            Assert.Equal("s-1", NetworkManager.SharedInstance.GetSessionID());
            Assert.Equal("c{1}\"x", NetworkManager.ResponseCache.r_pre_create.create_code);
            Assert.Null(NetworkManager.ResponseCache.info);
            Assert.Null(NetworkManager.RecentResponseCache.info);
            // ServerTime is taken from common.time.
            Assert.Equal(2020, NetworkManager.ServerTime.Year);
        }

        [Fact]
        public void SplitJsonDataCutsSectionsAtTheirOwnBrackets()
        {
            // Strings inside the sections hold brackets and an escaped quote, so a split that only
            // counted brackets would cut them in the wrong place.
            string json = "{\"data\":{\"a\":{\"s\":\"}{\\\"]\",\"n\":{\"m\":[1]}},\"b\":[{\"c\":\"[\"},2],\"e\":{}}}";

            Dictionary<string, char[]> root = NetworkUtil.SplitJsonData(json.ToCharArray());
            Dictionary<string, char[]> data = NetworkUtil.SplitJsonData(root["data"], false);

            Assert.Equal(new[] { "a", "b", "e" }, data.Keys.ToArray());
            Assert.Equal("{\"s\":\"}{\\\"]\",\"n\":{\"m\":[1]}}", new string(data["a"]));
            Assert.Equal("[{\"c\":\"[\"},2]", new string(data["b"]));
            Assert.Equal("{}", new string(data["e"]));
        }

        /// <summary>
        /// Cases: a quoted string, a nested object, a hex literal returned as raw text, and a space
        /// before the colon, where the whole input comes back.
        /// </summary>
        [Theory]
        [InlineData("{\"id\": \"x-1\", \"n\":2}", "id", "x-1")]
        [InlineData("{\"o\":{\"p\":{}},\"id\":1}", "o", "{\"p\":{}}")]
        [InlineData("{\"v\": 0x1F,\"w\":2}", "v", "0x1F")]
        [InlineData("{\"v\" :1}", "v", "{\"v\" :1}")]
        public void ExtractObjectDataFromJsonReadsTheNamedValue(string json, string name, string expected)
        {
            Assert.Equal(expected, NetworkUtil.ExtractObjectDataFromJSON(json, name));
        }

        [Fact]
        public void ApplyMergesRemovesDelEntriesAndSkipsIgnoredSections()
        {
            // d_item is ignored, so applying it must leave the field null.
            var data = new ResponseData(new List<string> { "d_item" });

            data.Apply("d_energy", Energies(1, 2, 3));
            // A _del section takes its ids out of the base section and is also kept as it came.
            data.Apply("d_energy_del", Energies(2));
            data.Apply("d_item", new ResDItem());
            data.Apply("d_user", new ResDUser { name = "a" });
            var second = new ResDUser { name = "b" };
            // A second d_user replaces the first object outright.
            data.Apply("d_user", second);

            Assert.Equal(new[] { 1, 3 }, data.d_energy.EnergyList.Select(e => e.energy_id).ToArray());
            Assert.Equal(2, data.d_energy_del.EnergyList.Single().energy_id);
            Assert.Null(data.d_item);
            Assert.Same(second, data.d_user);
        }

        static ResDEnergy Energies(params int[] ids)
        {
            return new ResDEnergy { EnergyList = ids.Select(id => new ResDEnergy.Energy { energy_id = id }).ToArray() };
        }

        // code -> update app, maintenance, error, popup, reboot
        [Theory]
        [InlineData("", false, false, false, false, false)]
        [InlineData("wrn_usr_005", true, false, true, true, true)]
        [InlineData("wrn_api_002", false, true, false, false, true)]
        [InlineData("inf_usr_001", false, false, false, false, false)]
        [InlineData("wrn_usr_002", false, false, true, false, false)]
        [InlineData("wrn_shp_002", false, false, false, true, false)]
        [InlineData("wrn_com_001", false, false, true, true, false)]
        [InlineData("wrn_ses_001", false, false, true, true, true)]
        public void NetworkResultSortsServerCodesIntoBranches(string code, bool update, bool maintenance, bool error, bool popup, bool reboot)
        {
            // The flags depend on the code alone: an empty code and an inf_ code set none, and the
            // message passes through in every case.
            var result = new NetworkResult(new ResWarning { code = code, message = "m" });

            Assert.Equal(new[] { update, maintenance, error, popup, reboot },
                new[] { result.IsUpdateApp, result.IsMaintenance, result.IsError, result.IsPopup, result.IsReboot });
            Assert.Equal("m", result.ErrorMessage);
        }
    }
}
