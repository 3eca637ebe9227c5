using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Timelineが終了したか確認するクラス
/// </summary>
public class CheckTimelineEnd : MonoBehaviour
{
    /// Timeline対象オブジェクト
    PlayableDirector playableDirector;
    float timer;

    /// <summary>
    /// 終了したかのフラグ
    /// </summary>
    public bool isEnd { get; set; }

    // Use this for initialization
    void Start()
    {
        playableDirector = GetComponent<PlayableDirector>();
        isEnd = false;
        timer = 0.0f;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        timer += 1.0f * Time.deltaTime;

        // The one-second wait stops a director that has not started yet from counting as ended.
        // Only Start clears the flag.
        if( 1.0f < timer && isEnd == false && playableDirector.state != UnityEngine.Playables.PlayState.Playing )
        {
            isEnd = true;
        }
    }
}
