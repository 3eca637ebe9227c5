using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class StartTests
    {
        [Fact]
        public void TitleStartChainReachesHomeAndTheNextScene()
        {
            TestHost.BootAndLogin();
            // A returning player: named, battle tutorial done, bundles downloaded (the Download screen's layout is not written).
            Assert.True(TestHost.Send(new HERO.Net.ReqTutorialSave { tutorial_no = (int)Tutorial.UserName }));
            Assert.True(TestHost.Send(new HERO.Net.ReqTutorialSave { tutorial_no = (int)Tutorial.Battle }));
            AssetBundleManager.LoadRequestAll();
            Assert.True(Host.Run(60f, () => AssetBundleManager.IsDownload));

            // The title's start button starts this chain (login, fade with tips, downloads, Home).
            Object.FindObjectOfType<TitleScene>().StartCoroutine("DidTapStart");
            Assert.True(Host.Run(120f, () => SceneManager.GetActiveScene().name == "Home"));

            SceneLoader_Town.Load();
            Assert.True(Host.Run(60f, () => SceneManager.GetActiveScene().name == "Town"));
        }
    }
}
