using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using BradeRel.Unity;
using HERO.Net;
using HERO.Net.Master;
using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    public class DownloadTests
    {
        // Runs one of TitleScene's private steps (the coroutines DidTapStart chains) and returns its last yielded bool.
        static bool RunTitleStep(string name, params object[] args)
        {
            var title = UnityEngine.Object.FindObjectOfType<TitleScene>();
            var step = (IEnumerator)typeof(TitleScene).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(title, args);
            bool done = false;
            title.StartCoroutine(Chain(title, step, () => done = true));
            Assert.True(Host.Run(30f, () => done));
            // Current still holds the last value the step yielded after it has finished; the cast
            // throws if that was not a bool.
            return (bool)step.Current;
        }

        static IEnumerator Chain(MonoBehaviour owner, IEnumerator step, Action done)
        {
            // Yielding the started coroutine makes Chain wait for the whole step before it calls
            // done.
            yield return owner.StartCoroutine(step);
            done();
        }

        static MasterData.ID[] AllIds()
        {
            return Enum.GetValues(typeof(MasterData.ID)).Cast<MasterData.ID>().Where(id => id != MasterData.ID.MAX).ToArray();
        }

        [Fact]
        public void VersionCheckSkipsSavedTablesAndTheTitleRefetchesAllAfterACacheClear()
        {
            TestHost.BootAndLogin();
            var master = MasterDataManager.SharedInstance;

            // Saved versions are sent back, so nothing is listed as changed.
            bool? failed = null;
            master.CheckVersion(e => failed = e, AllIds());
            Assert.True(Host.Run(30f, () => failed.HasValue && !NetworkManager.IsExec));
            Assert.Empty(NetworkManager.ResponseCache.r_master_changed.ChangedMasterIDList);

            // The cache clear (title support menu / debug menu) drops files and versions; the title then fetches every table again.
            master.DebugDeleteAllMasterData();
            // A fresh MasterData drops the tables held in memory, so each one must be read again
            // from its downloaded file.
            master.Cache = new MasterData();
            // Only requests made after this point are counted, so the Contains checks below see
            // just the title's refetch.
            lock (TestHost.Served) { TestHost.Served.Clear(); }
            Assert.True(RunTitleStep("IEMasterDataDownload"));
            foreach (var id in AllIds().Where(i => i != MasterData.ID.m_active))
            {
                Assert.True(RunTitleStep("IEMasterDataLoadToCache", id));
            }

            // m_active is neither downloaded nor read by the title or any screen.
            foreach (var id in AllIds().Where(i => i != MasterData.ID.m_active))
            {
                lock (TestHost.Served) { Assert.Contains("/assets/Master/" + id + ".json", TestHost.Served); }
                // Each table is read by the property named after its id, so every id except MAX
                // must match a MasterData property.
                var table = (MasterDataMember)typeof(MasterData).GetProperty(id.ToString()).GetValue(MasterDataManager.Master, null);
                Assert.NotNull(table);
                string missing;
                // CheckError is true when a table has an error, and missing names it in the
                // failure message.
                Assert.False(table.CheckError(out missing), missing);
            }
        }

        [Fact]
        public void DownloadLoaderQueuesTheListedBundlesPausedThenFetchesAndChecksThem()
        {
            Host.Start(TestHost.Server.BaseUrl, TestHost.ResetEngine());
            Assert.True(Host.Run(60f, () => SceneManager.GetActiveScene().name == "Title" && !AssetBundleManager.IsLoadingAll));
            lock (TestHost.Served) { TestHost.Served.Clear(); }

            var loader = SceneLoader_Download.Load();
            Assert.NotNull(loader);
            int size = AssetBundleManager.GetDownloadSize();
            // A size above zero means the listed bundles are not yet on disk.
            Assert.True(size > 0);
            Host.Run(1f);
            // While the queue is paused, a second of frames still fetches no bundle.
            lock (TestHost.Served) { Assert.DoesNotContain(TestHost.Served, p => p.StartsWith("/assets/AssetBundles/")); }

            // The Download screen lifts the pause once the player agrees.
            AssetBundleManager.IsDownloadPause = false;
            Assert.True(Host.Run(30f, () => !AssetBundleManager.IsLoadingAll));

            Assert.Equal(0, AssetBundleManager.GetDownloadSize());
            Assert.False(AssetBundleManager.IsDownloadError);
            lock (TestHost.Served)
            {
                Assert.Contains("/assets/AssetBundles/001/character_chara_0001.prefab.unity3d", TestHost.Served);
                Assert.Contains("/assets/AssetBundles/001/ui_icon_chara_icon_icon_0001_256.png.unity3d", TestHost.Served);
                // Only the listed bundles are fetched, so the stage text is never requested.
                Assert.DoesNotContain("/assets/AssetBundles/001/stage_main_0001.txt.unity3d", TestHost.Served);
            }
            Assert.NotNull(LocalSaveDataManager.AssetFileListData.GetString("character_chara_0001.prefab.unity3d"));
            // Everything listed is on disk with its hash recorded, so the next start opens no Download screen.
            Assert.Null(SceneLoader_Download.Load());
        }

        [Fact]
        public void LruCacheDropsTheLeastRecentlyUsedEntry()
        {
            // Capacity 2. Reading "a" makes it the most recent entry, so adding "c" drops "b", not
            // "a".
            var cache = new CSLRUCache<string, string>(2);
            cache.Add("a", "A");
            cache.Add("b", "B");
            Assert.Equal("A", cache.Get("a"));
            cache.Add("c", "C");

            Assert.Null(cache.Get("b"));
            Assert.Equal("A", cache.Get("a"));
            Assert.Equal("C", cache.Get("c"));
        }
    }
}
