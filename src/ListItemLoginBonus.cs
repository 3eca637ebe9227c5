/*
 * One reward cell of a login bonus board. Init fills the icon, the long-tap detail popup, the
 * amount and the day number, and hides the stamp and the next-day frame. The board then calls
 * StartStamp on today's cell and polls IsPlayingStampAnimation, calling SkipStampAnimation on
 * taps. The stamp Animation is looked up once and cached.
 */
using HERO.Net.Master;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HERO;

/// <summary>
/// ログインボーナス用リストアイテム.
/// </summary>
public class ListItemLoginBonus : UIBase
{
    /// <summary>
    /// 初期化処理.
    /// </summary>
    public void Init(int contentType, int contentCN, int num, int dateIndex)
    {
        //　ロード処理.
        LoadApplyImage contentsIcon = GetComponentFromName<LoadApplyImage>("@icon");
        if (contentsIcon != null)
        {
            contentsIcon.LoadIcon(MstContentBase.GetContentMst(contentType, contentCN));
        }

        //　トリガーイベント呼び出し用.
        LongTapButton lt = GetComponent<LongTapButton>();
        if (lt != null)
        {
            // Clears earlier listeners so that initialising the cell again does not stack several
            // popups on one long tap.
            lt.RemoveAllListeners();
            lt.AddListener(delegate ()
            {
                // 詳細ポップアップにて詳しいのは見れます.
                CommonIcon.OpenDetailPopup(MstContentBase.GetContentMst(contentType, contentCN), contentsIcon.GetComponent<RawImage>());
            });
        }

        // 個数表示.
        Text num_text = GetComponentFromName<Text>("@num");
        if (num_text != null)
        {
            // Shows the amount with thousands separators, e.g. 1500 becomes "×1,500".
            num_text.text = string.Format("×{0:#,0}", num);
            num_text.gameObject.SetActive(true);
        }

        // ログイン日数.
        Text date = GetComponentFromName<Text>("@date");
        if(date != null)
        {
            date.text = dateIndex.ToString();
            date.gameObject.SetActive(true);
        }

        // スタンプを非表示.
        Image stampImage = GetComponentFromName<Image>("@stamp");
        if (stampImage != null)
        {
            stampImage.gameObject.SetActive(false);
        }

        // Hidden here; LoginBonusBase.StampAnim turns it on for the next day's cell after the
        // stamp finishes.
        NextFrameVisible = false;
    }

    /// <summary>
    /// スタンプを再生.
    /// </summary>
    public void StartStamp()
    {
        // スタンプ取得.
        Image stamp = GetComponentFromName<Image>("@stamp");
        // Without an "@stamp" image there is nothing to play, and IsPlayingStampAnimation is not
        // consulted.
        if (stamp == null)
        {
            return;
        }
        // 有効化.
        stamp.gameObject.SetActive(true);

        // アニメーション再生.
        if (StampAnim != null)
        {
            StampAnim.Play();
        }
    }

    /// <summary>
    /// スタンプアニメーションを再生中か.
    /// </summary>
    public bool IsPlayingStampAnimation { get { return (StampAnim != null) && StampAnim.isPlaying; } }

    /// <summary>
    /// スタンプアニメーションをスキップ.
    /// </summary>
    public void SkipStampAnimation()
    {
        if (StampAnim != null)
        {
            // Jumping the "Icon_Stamp" clip to its end finishes the stamp, so the wait loop in
            // StampAnim can move on.
            StampAnim["Icon_Stamp"].time = StampAnim["Icon_Stamp"].length;
        }
    }

    // スタンプ用アニメーションキャッシュ.
    private Animation stampAnimCache = null;

    /// <summary>
    /// スタンプ用アニメーション.
    /// </summary>
    private Animation StampAnim
    {
        get
        {
            // Looked up on first use only; the getter expects an "@stamp" image to exist.
            if (stampAnimCache == null)
            {
                Image stamp = GetComponentFromName<Image>("@stamp");
                stampAnimCache = stamp.GetComponentInChildren<Animation>();
            }

            return stampAnimCache;
        }
    }

    /// <summary>
    /// 次のマスアイコン表示フラグ.
    /// </summary>
    public bool NextFrameVisible
    {
        get
        {
            // A missing "@NextFlame" image reads as hidden, and setting the flag then does
            // nothing.
            Image nextFrame = GetComponentFromName<Image>("@NextFlame", false);
            if (nextFrame == null)
            {
                return false;
            }
            return nextFrame.gameObject.GetActive();
        }

        set
        {
            Image nextFrame = GetComponentFromName<Image>("@NextFlame", false);
            if (nextFrame != null)
            {
                nextFrame.gameObject.SetActive(value);
            }
        }
    }
}
