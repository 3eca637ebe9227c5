/*
 * Shared state and flow for every login bonus board. DrawIcon loads the current entry's rewards,
 * login day and code from LoginBonusManager, and it must run before a subclass draws icons. Reload
 * maps a 1-based day to its reward. StampAnim blocks taps, stamps todayIcon, opens the reward
 * popup and finally sets CloseFlg, which the manager's close button waits for. DestroyObj removes
 * the icons before the next entry is drawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HERO.Net.Master;
using HERO.Net;
using static AppUtil;

public abstract class LoginBonusBase : UIBase
    {

    // 報酬情報.
    protected List<MstLoginBonus.LoginBonusReward> loginBonusReward;

    // ログイン中のアイコン.
    protected ListItemLoginBonus todayIcon;

    // 次のマスのアイコン.
    protected ListItemLoginBonus nextIcon;


    /// <summary>
    /// Holds every icon object created by the last draw so that DestroyObj can remove them.
    /// </summary>
    protected List<GameObject> objList;

    // ログイン連続日数.
    protected int today = 0;

	// ログイン設定コード.
	protected int loginCN = 0;

    // ボタン待ちの待機時間.
    private const float WAIT_TIME = 1.5f;

    /// <summary>
    /// 閉じきったか.
    /// </summary>
    public bool CloseFlg { get; private set; }

    /// <summary>
    /// 表示処理.
    /// </summary>
    public virtual void DrawIcon(LoginBonusManager loginBonusManager)
	{
        // 報酬データ取得.
        loginBonusReward = loginBonusManager.GetLoginBonusReward();
        ResRLoginBonus.LoginBonus _loginBonuse = loginBonusManager.GetResLoginBonus();

        // 連続ログイン日数.
        today = _loginBonuse.no;
        // CN取得.
		loginCN = _loginBonuse.login_bonus_cn;

        objList = new List<GameObject>();

        // Cleared on each draw so that the close button of stamping boards stays inert until the
        // stamp sequence finishes.
        CloseFlg = false;
	}

    /// <summary>
    /// 再描画をするか決める.
    /// </summary>
    protected virtual void Reload(ListItemLoginBonus icon, int index)
    {
        // Days are 1-based, so day 1 reads loginBonusReward[0]; a day outside the range leaves the
        // icon uninitialised.
        if (1 <= index && index <= loginBonusReward.Count)
        {
            MstLoginBonus.LoginBonusReward loginBonusStructure = loginBonusReward[index - 1];
            icon.Init(loginBonusStructure.content_type, loginBonusStructure.content_cn, loginBonusStructure.num, index);
        }
    }

    /// <summary>
    /// スタンプアニメーション.
    /// </summary>
    protected virtual IEnumerator StampAnim(LoginBonusManager loginBonusManager)
    {
        TapBlockManager.IsEnabled = true;
        float endStartTime = Time.time;
        // Waits up to 1.5 seconds before stamping. A touch ends the wait early, after one more
        // frame.
        while(Time.time - endStartTime < WAIT_TIME)
        {
            if (AppUtil.GetTouchInfo(0) == TouchInfo.Began)
            {
                yield return null;
                break;
            }            
            yield return null;
        }

        // スタンプを始める.
        todayIcon.StartStamp();

        // スタンプをタップしたら飛ばす.
        while (todayIcon.IsPlayingStampAnimation)
        {
            // A tap while the stamp plays jumps it to its end instead of waiting for it.
            if (AppUtil.GetTouchInfo(0) == TouchInfo.Began)
            {
                // スキップ.
                todayIcon.SkipStampAnimation();
            }

            yield return null;
        }

        // SE再生.
        SEManager.Play("se104");

		// ポップアップを表示する.
		StartCoroutine(loginBonusManager.LoginBonusPopup());

        // 次のマスを表示する.
        if (nextIcon != null)
        {
            // nextIcon is set only by boards that assign it in Reload; otherwise no next-day frame
            // appears.
            nextIcon.NextFrameVisible = true;
        }

        // ボタン押下可能にする.
        CloseFlg = true;

        // Taps are unblocked only after CloseFlg is set, so the close button is usable as soon as
        // input returns.
        TapBlockManager.IsEnabled = false;
    }

    public void DestroyObj()
    {
        if (objList != null)
        {
            foreach (GameObject obj in objList)
            {
                GameObject.Destroy(obj);
            }
        }

        if (todayIcon != null)
        {
            GameObject.Destroy(todayIcon);
        }

        if (nextIcon != null)
        {
            GameObject.Destroy(nextIcon);
        }
    }
}
