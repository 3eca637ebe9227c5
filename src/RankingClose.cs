/*
 * Plays a sound effect on each tap of the attached Button, then runs the action last passed to
 * UnLoadScene, if one was set.
 */
using HERO;
using System;
using UnityEngine;
using UnityEngine.UI;


public class RankingClose : UIBase
{
    //ボタンをタップした時に実行させる処理
    Action sceneAction
    {
        get;
        set;
    }

    private void Awake()
    {
		this.GetComponent<Button>().onClick.AddListener(() =>
		{
			SEManager.Play("se102");
			if (sceneAction != null)
			{
				sceneAction();
			}
		});
    }

    public void UnLoadScene(Action unLoadScene)
    {
        this.sceneAction = unLoadScene;
    }
}
