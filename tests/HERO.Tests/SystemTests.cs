using System;
using System.Collections;
using System.Reflection;
using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace HERO.Tests
{
    /// <summary>A screen loader whose screen comes from an asset bundle named "Blank".</summary>
    public class SceneLoader_Blank : SceneLoader
    {
        public override IEnumerator IEProc()
        {
            yield return LoadScene("Blank");
        }
    }

    public class SystemTests
    {
        static bool AtTitle()
        {
            return SceneManager.GetActiveScene().name == "Title";
        }

        static void BootToTitle()
        {
            Host.Start(TestHost.Server.BaseUrl, TestHost.ResetEngine());
            // The title's loader lets go of the input a moment after the scene is up.
            Assert.True(Host.Run(60f, () => AtTitle() && !TapBlockManager.IsEnabled));
        }

        [Fact]
        public void RebootGoesBackToTheTitleWithNewManagers()
        {
            BootToTitle();
            FadeManager fade = FadeManager.SharedInstance;
            Host.Log.Clear();

            SceneLoader_Reboot.Load();

            Assert.True(Host.Run(60f, () => AtTitle() && Host.Log.Contains("scene loaded: Title") && !TapBlockManager.IsEnabled));
            Assert.Contains("scene loaded: Reboot", Host.Log);
            Assert.True(fade == null);
            Assert.True(FadeManager.SharedInstance != null);
        }

        [Fact]
        public void ASecondPopupManagerLeavesTheFirstInCharge()
        {
            BootToTitle();
            new GameObject("PopupManager (2)").AddComponent<PopupManager>();
            Host.Run(0.1f);

            Assert.NotNull(PopupManager.Create<PopupOK>("PopupOK"));
        }

        class PlaysInStart : MonoBehaviour
        {
            public GameObject Effect;
            public AudioSource Voice, Sound;

            void Start()
            {
                Effect = EffectManager.Play("hit", null);
                Voice = VOManager.Play("v");
                Sound = SEManager.Play("se");
            }
        }

        [Fact]
        public void ManagersServeTheirPresetsToAnotherObjectsStartInTheSameFrame()
        {
            BootToTitle();
            // As a scene holds them: every object wakes before the first Start, which here is the player's.
            var scene = new GameObject("Scene");
            scene.SetActive(false);
            PlaysInStart player = scene.AddComponent<PlaysInStart>();
            var voice = new AudioClip { name = "Sound/VO/v.wav" };
            var sound = new AudioClip { name = "se" };
            scene.AddComponent<EffectManager>().PresetList = new[] { new GameObject("hit") };
            scene.AddComponent<VOManager>().PresetList = new[] { voice };
            scene.AddComponent<SEManager>().PresetList = new[] { sound };
            scene.SetActive(true);
            Host.Run(0.1f);

            Assert.StartsWith("hit", player.Effect.name);
            Assert.Same(voice, player.Voice.clip);
            Assert.Same(sound, player.Sound.clip);
        }

        [Fact]
        public void FullSwitchToABundledSceneUnloadsThePreviousOne()
        {
            BootToTitle();
            // The file list names a scene bundle, already downloaded.
            Type manager = typeof(AssetBundleManager);
            const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            object fileList = manager.GetField("m_fileList", any).GetValue(AssetBundleManager.SharedInstance);
            var data = new AssetFileData("Blank", 1, "0");
            ((System.Collections.Generic.Dictionary<string, AssetFileData>)fileList.GetType().GetProperty("DataList").GetValue(fileList))["Scene/Blank.unity"] = data;
            Type loadData = manager.GetNestedType("LoadData", BindingFlags.NonPublic);
            object entry = Activator.CreateInstance(loadData, "Scene/Blank.unity", data);
            PropertyInfo state = loadData.GetProperty("State");
            state.SetValue(entry, Enum.Parse(state.PropertyType, "Complete"));
            ((IList)manager.GetField("m_loadList", any).GetValue(AssetBundleManager.SharedInstance)).Add(entry);

            SceneLoader.Load<SceneLoader_Blank>();

            Assert.True(Host.Run(10f, () => SceneManager.GetSceneByName("Blank").isLoaded && !TapBlockManager.IsEnabled));
            Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
        }
    }
}
