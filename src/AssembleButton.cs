/*
 * Drives a banner button for assemble call help entries, read from NetworkManager.ResponseCache.
 * Start hides the banner, hooks the tap and starts a loop. Every 20 seconds the loop shows the
 * banner and its count badge when the filtered help list is non-empty, and re-requests the data
 * when NeedsUpdate reports it stale. The popup opens either from a tap or from
 * NotificationManager's flag seen in Update. Both paths first pass the rank limitation check and
 * then run ShowACallPopUp_IE. That coroutine holds TapBlockManager on until the popup's animation
 * finishes, and Update does nothing while taps are blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using HERO.Net;
using HERO;
using BradeRel.Unity;

public class AssembleButton : UIBase
{
    #region SerializeField
    [SerializeField]
    private GameObject rootObj;
    #endregion

    #region Methods

    private void Start()
    {
        Visible = false;
        rootObj.GetComponent<ButtonEx>().AddOnClickAction(OnTapThis);
        StartCoroutine(this.CheckAssembleCallStatus_IE());
    }

    private void OnEnable()
    {
        // Runs on every activation: it replays the intro and then switches to the loop animation,
        // keeping the badge hidden until the intro ends.
        StartCoroutine(ChangeToLoopAnimation_IE());
    }

    public void UpdateBadge(int badge_count)
    {
        AppUtil.FindObjectFromName<Text>(this.gameObject, "@badge", "@text", true).text = badge_count.ToString();
    }

    IEnumerator ChangeToLoopAnimation_IE()
    {
        Animation animation = rootObj.GetComponent<Animation>();
        string introAnimationName = "PopupAssembleBanner_in";
        string loopAnimationName = "PopupAssembleBanner_Loop";
        var badge = this.GetComponentFromName<RectTransform>("@badge", true).gameObject;
        badge.SetActive(false);

        // If the intro is already running, it is left alone rather than restarted, and the wait
        // below simply follows it.
        if (!animation.IsPlaying(introAnimationName))
        {
            animation.Play(introAnimationName);
        }

        while (animation.IsPlaying(introAnimationName))
        {
            yield return null;
        }

        badge.SetActive(true);
        animation.Play(loopAnimationName);
    }

    void Update()
    {
        // While taps are blocked, for instance during ShowACallPopUp_IE, the notification flag is
        // not examined, so no second popup starts.
        if (TapBlockManager.IsEnabled)
        {
            return;
        }

        if (NotificationManager.SharedInstance.NeedsOpenACallPopup)
        {
            TownLimitationByRank limitation = rootObj.GetComponent<TownLimitationByRank>();
            // No TownLimitationByRank component counts as unrestricted.
            if (limitation == null || !limitation.CurrentLimitation)
            {
                StartCoroutine(ShowACallPopUp_IE());
            }
            else
            {
                limitation.ShowLimitationPopup("アッセンブルコール機能");
                // The flag is cleared here too. Otherwise the limitation popup would be requested
                // again on every frame.
                NotificationManager.SharedInstance.NeedsOpenACallPopup = false;
            }
        }
    }

    public bool Visible
    {
        get
        {
            return rootObj.GetActive();
        }
        set
        {
            rootObj.SetActive(value);
        }
    }

    void OnTapThis()
    {
        TownLimitationByRank limitation = rootObj.GetComponent<TownLimitationByRank>();
        if (limitation == null || !limitation.CurrentLimitation)
        {
            // The voice belongs to the character in slot 1 of main team 1.
            var teamData = HERONetwork.TeamInfo.GetDataFromMain((byte)1);
            CharacterVoice.Play(CharacterVoice.Voice.a_call_open, (int)teamData.GetCharacterDataFromPosition(1).CharacterCN);
            StartCoroutine(ShowACallPopUp_IE());
        }
        else
        {
            limitation.ShowLimitationPopup("アッセンブルコール機能");
        }
    }

    public IEnumerator ShowACallPopUp_IE()
    {
        // Both the tap block and the flag change before the first yield. On the next frame Update
        // therefore already sees taps blocked and the flag cleared.
        TapBlockManager.IsEnabled = true;
        NotificationManager.SharedInstance.NeedsOpenACallPopup = false;

        // Fetches fresh help data before the popup is built. A failed request is not checked, so
        // the popup uses whatever the cache holds.
        yield return StartCoroutine(IEReqAcallInfo());

        PopupAssembly popup = PopupManager.Create<PopupAssembly>("PopupAssembly");
        popup.Init(GetHelpList(true, true), CheckButtonStatus);

        Animation anim = popup.GetComponentFromName<Animation>("PopupAssembly", true);
        // Without an Animation named "PopupAssembly", taps are unblocked at once. Otherwise the
        // coroutine waits frame by frame until the animation stops.
        if (anim != null)
        {
            if (!AppUtil.AnimationIsPlaying(anim))
            {
                anim.Play();
            }

            while (true)
            {
                if (!AppUtil.AnimationIsPlaying(anim))
                {
                    break;
                }

                yield return null;
            }
        }

        TapBlockManager.IsEnabled = false;
    }

    IEnumerator CheckAssembleCallStatus_IE()
    {
        while (true)
        {
            // The status is checked first, then data is fetched if needed. A refreshed list is
            // therefore shown only on the next pass, up to 20 seconds later.
            CheckButtonStatus();

            if (NeedsUpdate())
            {
                yield return StartCoroutine(IEReqAcallInfo());
            }

            yield return new WaitForSeconds(20);
        }
    }

    public void CheckButtonStatus()
    {
        var tmpHelpList = GetHelpList(true, true);
        // For example, 3 filtered entries show the banner with badge "3", and an empty list hides
        // it.
        if (tmpHelpList != null && tmpHelpList.Count > 0)
        {
            Visible = true;
            UpdateBadge(tmpHelpList.Count);
        }
        else
        {
            Visible = false;
        }
    }

    /// <summary>
    /// Returns an empty list rather than null when there is no cache or no help data, so callers
    /// can use Count directly.
    /// </summary>
    public static List<ResDAcallHelp.AcallHelp> GetHelpList(bool inPeriod = true, bool filter = true)
    {
        if (NetworkManager.ResponseCache == null)
        {
            return new List<ResDAcallHelp.AcallHelp>();
        }

        if (NetworkManager.ResponseCache.d_acall_help == null)
        {
            return new List<ResDAcallHelp.AcallHelp>();
        }

        return NetworkManager.ResponseCache.d_acall_help.GetHelpList(inPeriod, filter);
    }

    /// <summary>
    /// Decides on the raw, unfiltered list. It returns false if the player turned off assemble call
    /// reception. It returns true if no entry is Enable, which also covers an empty list and keeps
    /// Last() below from running on an empty list. It also returns true once the last entry's
    /// EndTime is behind NetworkManager.ServerTime.
    /// </summary>
    public static bool NeedsUpdate()
    {
        if (!LocalSaveDataManager.ConfigData.IsReceiveAssemble)
        {
            return false;
        }

        //それぞれのリクエストタイミングに合わせて取得した日付の幅で
        //アッセンブルコールが有効かどうかを判定する
        var help_list = GetHelpList(false, false);

        //開催期間内のアッセンブルコール
        var massemble_list = help_list.FindAll(x => x.Enable);

        //開催期間内が0件の場合
        if (massemble_list.Count == 0)
        {
            //開催期間前のリストからの取得では誰も助けてくれていない
            return true;
        }

        //求人リストのサーバー更新が20秒おきだが
        //クライアント側のタイム経過時間と合わせるために
        //リストの最後が期間外になったら再リクエストを投げるように調整
        if (help_list.Last().EndTime < NetworkManager.ServerTime)
        {
            return true;
        }

        //それ以上は再リクエスト不要
        return false;
    }

    /// <summary>
    /// Sends ReqAcallInfo and records the error flag from its finish event.
    /// </summary>
    IEnumerator IEReqAcallInfo()
    {
        bool isError = false;

        var api = new ReqAcallInfo();
        api.OnFinishEvent += (bool bError) => { isError = bError; };
        NetworkManager.ConnectBy(api);

        // Waits on NetworkManager's global IsExec flag, so any other request still in flight also
        // holds this loop.
        while (NetworkManager.IsExec)
        {
            yield return null;
        }

        // Yielding a bool only makes Unity wait one more frame. The callers here that wait through
        // StartCoroutine do not read this value.
        yield return !isError;
    }

    #endregion
}
