/*
 * Plays three score sound effects through SEManager and keeps each returned AudioSource in a
 * static field, so the static stop methods and StopAll can stop and remove it. The audioPlay flag
 * gates playback; StopAll clears it so later Play calls on that instance do nothing. Awake makes
 * the newest instance the one held in sInstance.
 */
using UnityEngine;

/// <summary>
/// イベント用のカード情報ポップアップ用SEコントローラー
/// </summary>
public class PopupCardEventSE : MonoBehaviour
{
    /// <summary>引き継ぎ用クラスインスタンス参照</summary>
    public static PopupCardEventSE sInstance = null;

    /// <summary>スコア表示SE119初期ロード時参照用</summary>
    private static AudioSource audio119 = null;

    /// <summary>スコア表示SE120初期ロード時参照用</summary>
    private static AudioSource audio120 = null;

    /// <summary>スコア表示SE121初期ロード時参照用</summary>
    private static AudioSource audio121 = null;

    /// <summary>SE再生フラグ</summary>
    private bool audioPlay = true;
    public bool isAudioPlay
    {
        get { return audioPlay; }
        set
        {
            // Writes are ignored until some instance has run Awake.
            if (null == sInstance) return;
            audioPlay = value;
        }
    }

    /// <summary>
    /// Awake
    /// </summary>
    public void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// SE再生 119
    /// </summary>
    public void Play119()
    {
        // A new play overwrites the stored source without stopping the earlier one.
        if (isAudioPlay) { audio119 = SEManager.Play("se119"); }
    }

    /// <summary>
    /// SE再生 120
    /// </summary>
    public void Play120()
    {
        if (isAudioPlay) { audio120 = SEManager.Play("se120"); }
    }

    /// <summary>
    /// SE再生 121
    /// </summary>
    public void Play121()
    {
        if (isAudioPlay) { audio121 = SEManager.Play("se121"); }
    }

    /// <summary>
    /// SE停止
    /// </summary>
    public void StopAll()
    {
        // Cleared first so plays after this call stay silent until isAudioPlay is set again.
        isAudioPlay = false;

        if (audio119 != null)
        {
            audio119.Stop();
            // Destroy removes only the AudioSource component, at the end of the frame. After that,
            // Unity's null comparison treats the stored reference as null, so later stops skip it.
            Destroy(audio119);
        }
        if (audio120 != null)
        {
            audio120.Stop();
            Destroy(audio120);
        }
        if (audio121 != null)
        {
            audio121.Stop();
            Destroy(audio121);
        }
    }

    /// <summary>
    /// SE停止119
    /// </summary>
    public static void Stop119()
    {
        // The static stops ignore the play flag and work without an instance.
        if (audio119 != null)
        {
            audio119.Stop();
            Destroy(audio119);
        }
    }

    /// <summary>
    /// SE停止120
    /// </summary>
    public static void Stop120()
    {
        if (audio120 != null)
        {
            audio120.Stop();
            Destroy(audio120);
        }
    }

    /// <summary>
    /// SE停止121
    /// </summary>
    public static void Stop121()
    {
        if (audio121 != null)
        {
            audio121.Stop();
            Destroy(audio121);
        }
    }
}
