/*
 * Maps linear volumes from 0 to 1 onto decibel values of mixer parameters for four groups, and
 * hands those mixer groups to the other audio managers. The static members go through static
 * helpers, which return defaults when no instance has registered in Awake. Those helpers then call
 * instance methods that address the mixer by the group's name. Setting and reading use the same
 * -40 to 0 dB range, so a value written in 0..1 reads back unchanged.
 */
using UnityEngine;
using UnityEngine.Audio;


/// <summary>
/// AudioMixerの制御
/// </summary>
public class AudioMixerManager : MonoBehaviour
{
    public static AudioMixerManager SharedInstance;

    //グループ
    public enum Group : int
    {
        MASTER,     //マスター
        BGM,
        SE,
        VO,
    }

    //Mixierに設定されている値の範囲
    const float MIXIER_SET_VOLUME_MIN = -40.0f;
    const float MIXIER_SET_VOLUME_MAX =   0.0f;


    [SerializeField]
    AudioMixer mixer;

    //グループの名称
    private readonly string[] groupName = new string[]{
        "Master",
        "BGM",
        "SE",
        "VO",
    };


    void Awake()
    {
        SharedInstance = this;
    }

    void Update()
    {
    }


    /// <summary>
    /// マスター音量設定(外部連携用)
    /// </summary>
    public static float MasterVolume
    {
        get { return GetVolume(Group.MASTER); }
        set { SetVolume(Group.MASTER, value); }
    }
    /// <summary>
    /// BGM音量設定(外部連携用)
    /// </summary>
    public static float BgmVolume
    {
        get { return GetVolume(Group.BGM); }
        set { SetVolume(Group.BGM, value); }
    }
    /// <summary>
    /// SE音量設定(外部連携用)
    /// </summary>
    public static float SeVolume
    {
        get { return GetVolume(Group.SE); }
        set { SetVolume(Group.SE, value); }
    }
    /// <summary>
    /// VO音量設定(外部連携用)
    /// </summary>
    public static float VoVolume
    {
        get { return GetVolume(Group.VO); }
        set { SetVolume(Group.VO, value); }
    }

    /// <summary>
    /// 音量設定(外部連携用)
    /// </summary>
    private static void SetVolume(Group group, float vol)
    {
        if (SharedInstance == null)
        {
            return;
        }
        SharedInstance._SetVolume(group, vol);
    }

    /// <summary>
    /// 音量設定
    /// </summary>
    private void _SetVolume(Group group, float vol)
    {
        // Zero or below gives -80 dB, well under the -40 dB floor, so the group is silenced rather
        // than just quiet.
        float dB = MIXIER_SET_VOLUME_MIN - 40f; //音量0のときは無音にする

        if (vol > 0.0f)
        {
            // Lerp clamps vol to 0..1: 0.5 gives -20 dB, and 1.5 gives 0 dB.
            dB = Mathf.Lerp(MIXIER_SET_VOLUME_MIN, MIXIER_SET_VOLUME_MAX, vol);
        }
        // The group's name is also used as the name of the mixer parameter being set.
        mixer.SetFloat(groupName[(int)group], dB);
    }

    /// <summary>
    /// 音量取得(外部連携用)
    /// </summary>
    private static float GetVolume(Group group)
    {
        if (SharedInstance == null)
        {
            return 0.0f;
        }
        return SharedInstance._GetVolume(group);
    }

    /// <summary>
    /// 音量取得
    /// </summary>
    private float _GetVolume(Group group)
    {
        float vol = 0.0f;

        bool ok = mixer.GetFloat(groupName[(int)group], out vol);
        // InverseLerp clamps, so the -80 dB silence reads back as 0 and -20 dB as 0.5; a parameter
        // that can't be read also gives 0.
        return (ok == false) ? 0.0f : Mathf.InverseLerp(MIXIER_SET_VOLUME_MIN, MIXIER_SET_VOLUME_MAX, vol);
    }

    /// <summary>
    /// AudioMixerGroupの取得(外部連携用)
    /// </summary>
    public static AudioMixerGroup GetAudioMixerGroup(Group group)
    {
        if (SharedInstance == null)
        {
            return null;
        }
        return SharedInstance._GetAudioMixerGroup(group);
    }

    /// <summary>
    /// AudioMixerGroupの取得
    /// </summary>
    private AudioMixerGroup _GetAudioMixerGroup(Group group)
    {
        AudioMixerGroup[] mixgroup = mixer.FindMatchingGroups(groupName[(int)group]);

        // Only the first matching group is returned, or null when none matches.
        return ( (mixgroup == null) || (mixgroup.Length == 0) ) ? null : mixgroup[0];
    }
}
