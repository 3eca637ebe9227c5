using HERO.Player;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootLoadsTheTitleAfterServerInfoFileListAndManifest()
        {
            string url = TestHost.Server.BaseUrl;
            // Cleared first, so Served[0] to Served[2] are the boot's first three requests, in the
            // order they were made.
            lock (TestHost.Served) { TestHost.Served.Clear(); }

            Host.Start(url, TestHost.ResetEngine());
            bool title = Host.Run(60f, () => SceneManager.GetActiveScene().name == "Title");

            Assert.True(title);
            lock (TestHost.Served)
            {
                Assert.Equal("/Server/info", TestHost.Served[0]);
                Assert.Equal("/assets/AssetBundles/001/filelist", TestHost.Served[1]);
                Assert.Equal("/assets/AssetBundles/001/001", TestHost.Served[2]);
            }
            Assert.Equal(url, HERO.Net.NetworkManager.CurrentServerURL);
        }
    }
}
