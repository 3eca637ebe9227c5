using HERO.Player;
using UnityEngine;
using Xunit;

namespace HERO.Tests
{
    public class OptionTests
    {
        static void Start(string dir)
        {
            Host.Start(TestHost.Server.BaseUrl, dir);
            Assert.True(Host.Run(10f, () => LocalSaveDataManager.ConfigData != null));
        }

        [Fact]
        public void SettingsAreSavedAndLoadedBackOnTheNextStart()
        {
            // A fresh directory, so the first start sees defaults; the same one is passed again on
            // restart so the saved values are read back.
            string dir = TestHost.ResetEngine();
            Start(dir);
            LocalSaveData_Config config = LocalSaveDataManager.ConfigData;
            Assert.Equal(0.7f, config.Se);
            Assert.True(config.IsPushAgent);
            Assert.Equal(1, config.GetStrategy(2));

            config.Bgm = 0.25f;
            config.ScreenLevel = 1;
            config.IsPushStamina = false;
            config.SetStrategy(2, 3);
            LocalSaveDataManager.NewData.SetNew(42);
            LocalSaveDataManager.NewData.SetNew(43);
            // Passing false clears the mark set just before, so 43 ends up not new.
            LocalSaveDataManager.NewData.SetNew(43, false);
            // The Bgm setting reaches the mixer at once, before any restart.
            Assert.Equal(0.25f, AudioMixerManager.BgmVolume, 3);

            // Reset drops all in-memory state, so everything checked after the second start must
            // have come from the saved files.
            EngineLoop.Reset();
            Start(dir);
            config = LocalSaveDataManager.ConfigData;

            Assert.Equal(0.25f, config.Bgm);
            Assert.Equal(0.25f, AudioMixerManager.BgmVolume, 3);
            Assert.Equal(1, config.ScreenLevel);
            Assert.False(config.IsPushStamina);
            Assert.True(config.IsPushXCrisis);
            Assert.Equal(3, config.GetStrategy(2));
            Assert.True(LocalSaveDataManager.NewData.IsNew(42));
            Assert.False(LocalSaveDataManager.NewData.IsNew(43));
        }
    }
}
