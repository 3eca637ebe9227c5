/*
 * Builds a help list once, when the component first starts, with one button per TutorialTips enum
 * name. Each button is copied from the @BaseHelp template into Content and labelled with the
 * localized Tutorial_ text for that name, and clicking it plays that tips entry through
 * TutorialManager. Closing only deactivates the object, so the built list remains for the next
 * opening.
 */
using DG.Tweening;
using HERO;
using HERO.Net;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

public class HelpPopupManager : UIBase
{
    // Use this for initialization
	void Start () {
        var closeButton = GetComponentFromName<Button>("@CloseButton", true);
        closeButton.onClick.AddListener(() => {
            SEManager.Play("se102");
            gameObject.SetActive(false);
        });

        // チュートリアルのカテゴリを取得する
        string[] categoryArray = Enum.GetNames(typeof(TutorialTips));
        for (int i = 0; i < categoryArray.Length; i++)
        {
            // Copied into a local so each click handler keeps its own name instead of sharing the
            // loop counter.
            string command = categoryArray[i];
            var newBaseObj = Object.Instantiate<GameObject>(GetComponentFromName<RectTransform>("@BaseHelp", true).gameObject, GetComponentFromName<RectTransform>("Content", true));
            // 動的にボタンにクリック時処理を良いう
            newBaseObj.GetComponent<Button>().onClick.AddListener(() =>{
                SEManager.Play("se101");
                PlayTutorial(command); // Tips表示コマンド発行
            });
            newBaseObj.GetComponentInChildren<Text>().text = Localization.Get("Tutorial_" + command);
            newBaseObj.gameObject.SetActive(true);
        }
	}
	
    /// <summary>
    /// チュートリアル起動
    /// </summary>
    /// <param name="name">起動コマンド</param>
    public void PlayTutorial(string name)
    {
        TutorialManager.TipsPlay(name);
    }
}
