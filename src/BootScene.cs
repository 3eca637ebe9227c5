/*
 * Startup screen that keeps the notice text hidden until it is filled in, fades in, waits up to
 * five seconds or until a mouse button or tap press, then fades out and loads the title scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 起動時のシーンです
/// ここでタップするとタイトルが表示されます
/// </summary>
public class BootScene : UIBase
{
    private void Awake()
    {
        GetComponentFromName<Text>("Text").gameObject.SetActive(false);

    }

    // Use this for initialization
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);

        string text = "このアプリは無料で遊ぶことができますが、" + "\n" + "一部有料のコンテンツがあります。" + "\n" + "\n" + "未成年の方が有料コンテンツを購入する場合は、" + "\n" + "必ず法定代理人（ご両親等）の同意を得てから" + "\n" + "購入してください。" + "\n" + "\n" + "※ないようがわからないときは" + "\n" + "おうちのひとにがめんをみせてください。";

        GetComponentFromName<Text>("Text").text = text;

        GetComponentFromName<Text>("Text").gameObject.SetActive(true);

        yield return FadeManager.FadeIn(0.3f);

        // Countdown in seconds, reduced by each frame's delta before input is checked, so
        // whichever comes first, timeout or press, ends the wait.
        float delay = 5f;
        while (true)
        {
            delay -= Time.deltaTime;
            if (delay <= 0f)
            {
                break;
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    break;
                }
            }

            yield return null;
        }

        yield return FadeManager.FadeOut(0.3f);

        SceneLoader_Title.Load();
    }
}
