using System.Collections.Generic;
using HERO.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace HERO.Tests
{
    public class CinemaTests
    {
        // A loop, a taken and a skipped branch (sub-blocks return with ■終了), then a tap wait before the end.
        const string Story =
            "●メイン\n■乱数取得,r,1,2\n" +
            "●ループ,i,2\n■フレーム数待ち,1\n■終了\n●終了\n" +
            "●条件分岐,r,==,1\n■フェードカラー,1\n■終了\n●終了\n" +
            "●条件分岐,r,!=,1\n■フェードカラー,0,1\n■終了\n●終了\n" +
            "// コメント\n■タップ待ち\n●終了\n";

        [Fact]
        public void StoryRunsItsCommandsInOrderWaitsForATapThenUnloadsItsScene()
        {
            Host.Start(TestHost.Server.BaseUrl, TestHost.ResetEngine());
            Assert.True(Host.Run(60f, () => SceneManager.GetActiveScene().name == "Title" && !AssetBundleManager.IsLoadingAll));

            // The story text is the downloaded bundle's asset; the player logs each command it runs.
            EngineLoop.AssetProvider = (path, type) => path.Contains("cinema_text_story_0001") ? new TextAsset(Story) : null;
            var commands = new List<string>();
            Application.RegisterLogCallback((text, stack, type) =>
            {
                // The prefix "***CinemaCommand:" is 17 characters long, so only the command itself
                // is kept, e.g. "■終了".
                if (text.StartsWith("***CinemaCommand:")) { commands.Add(text.Substring(17)); }
            });
            Debug.unityLogger.logEnabled = true;

            // The Cinema scene's layout: its player prefab with the screen and skip buttons.
            Button screen = null;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != "Cinema") { return; }
                var player = new GameObject("CinemaPlayer");
                foreach (string name in new[] { "@ScreenButton", "@SkipButton" })
                {
                    var button = new GameObject(name).AddComponent<Button>();
                    button.transform.SetParent(player.transform, false);
                    // Only the first button made, "@ScreenButton", is kept for the tap; the skip
                    // button is never pressed.
                    screen = screen ?? button;
                }
                Object.FindObjectOfType<CinemaScene>().m_cinemaPlayer = player.AddComponent<CinemaPlayer>();
            };

            var loader = SceneLoader_Cinema.Load("story_0001");
            Assert.True(Host.Run(30f, () => commands.Contains("■タップ待ち")));
            // The player is left running a while at the tap wait, to show the loader stays alive
            // until the screen is tapped.
            Host.Run(2f);
            Assert.True(loader != null);

            screen.onClick.Invoke();
            // A local cannot turn null by itself, so this passes only through Unity's == on a
            // destroyed object, i.e. once the loader is gone.
            Assert.True(Host.Run(30f, () => loader == null));
            // Both branches use ■フェードカラー, so this list holds whichever value ■乱数取得 draws. The loop
            // body shows twice, and the comment line never shows.
            Assert.Equal(new[]
            {
                "■乱数取得", "●ループ", "■フレーム数待ち", "■終了", "■フレーム数待ち", "■終了",
                "●条件分岐", "■フェードカラー", "■終了", "●条件分岐", "■タップ待ち", "●終了",
            }, commands);
        }
    }
}
