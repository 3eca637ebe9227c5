using System;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using Xunit;

namespace HERO.Tests
{
    public class TutorialTests
    {
        // Plays a tips tutorial; its screen has no layout here, so the test closes it as the screen's close button does.
        static void PlayAndClose(Tutorial tutorial)
        {
            bool ended = false;
            TutorialManager.Play(tutorial, () => ended = true);
            // The loader ends up in the screen's scene once that has loaded.
            Assert.True(Host.Run(30f, () => SceneLoader.GetLoader<SceneLoader_Tutorial>() != null
                && SceneLoader.GetLoader<SceneLoader_Tutorial>().gameObject.scene.name == "Tutorial"));
            Assert.Equal(tutorial.ToString(), SceneLoader.GetLoader<SceneLoader_Tutorial>().GetString("Tutorial"));
            Assert.False(ended);

            Host.Run(1f); // the player reads the pages
            SceneLoader.Unload<SceneLoader_Tutorial>();
            Assert.True(Host.Run(30f, () => ended && !NetworkManager.IsExec));
        }

        [Fact]
        public void TipsTutorialShowsItsScreenThenIsSavedAsClearedOnceOnly()
        {
            TestHost.BootAndLogin();
            Assert.False(TutorialManager.IsClear(Tutorial.Home));

            PlayAndClose(Tutorial.Home);
            Assert.True(TutorialManager.IsClear(Tutorial.Home));
            Assert.True(TestHost.Send(new ReqTutorialInfo()));
            Assert.True(NetworkManager.ResponseCache.d_tutorial.IsClear((int)Tutorial.Home));

            // A cleared tutorial can be watched again but is not saved again.
            lock (TestHost.Served) { TestHost.Served.Clear(); }
            PlayAndClose(Tutorial.Home);
            lock (TestHost.Served) { Assert.DoesNotContain("/Tutorial/save", TestHost.Served); }

            // The save reads each tutorial's reward row by its number, so every number needs one.
            foreach (Tutorial t in Enum.GetValues(typeof(Tutorial)))
            {
                Assert.NotNull(MasterDataManager.Master.m_tutorial.GetDataFromTutorialNo(t));
            }
        }
    }
}
