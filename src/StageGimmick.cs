/*
 * Drives a stage gimmick through the PlayableDirector on the same object and tracks which
 * StageCharacters are inside its trigger. FieldManager uses IsPlaying, triggerType,
 * IsCheckCollider and Index to pick a gimmick. Play then binds the timeline's tracks, exposed
 * references and control clips to the given CharacterController and hands the director to that
 * controller to run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// 指定エリア内で意図通りに動かせる状態になった場合、ギミックを指定の位置で動かす(演出)
/// </summary>
public class StageGimmick : MonoBehaviour
{
    /// <summary>
    /// Move gimmicks are chosen by facing and distance, and Attack gimmicks by both characters
    /// being inside the trigger.
    /// </summary>
    public enum TriggerType
    {
        Move = 0,
        Attack
    }

    private PlayableDirector m_playableDirector;
    /// <summary>
    /// True while a character is inside and false after it leaves; entries are only ever added or
    /// updated.
    /// </summary>
    private Dictionary<StageCharacter, bool> m_characterList;

    public TriggerType triggerType;
    /// <summary>
    /// False when there is no director, so such a gimmick always counts as idle.
    /// </summary>
    public bool IsPlaying {
        get {
            if (m_playableDirector == null) { return false; }
            return m_playableDirector.state == PlayState.Playing;
        }
    }

    /// <summary>
    /// Assigned by FieldManager._Init as a 1-based position in its gimmick list.
    /// </summary>
    public int Index;
    public bool IsCheckCollider(StageCharacter key)
    {
        // A character never seen by the trigger counts as outside.
        if (!m_characterList.ContainsKey(key)) { return false; }
        return m_characterList[key];
    }

    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="characterCtrl"></param>
    public void Play(CharacterController characterCtrl)
    {
        // A missing director is only logged; Bind then returns at once.
        if (m_playableDirector == null)
        {
            Debug.Log("***PlayableNull:" + this.name);
        }

        Bind(m_playableDirector, characterCtrl);
        characterCtrl.Play(m_playableDirector, CharacterController.PlayableTag.Gimmick);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        m_playableDirector = gameObject.GetComponent<PlayableDirector>();
        m_characterList = new Dictionary<StageCharacter, bool>();
    }

    /// <summary>
    /// 対象のキャラクター情報を指定する.
    /// </summary>
    /// <param name="director"></param>
    /// <param name="characterCtrl"></param>
    private void Bind(PlayableDirector director, CharacterController characterCtrl)
    {
        if (director == null) { return; }
        if (director.playableAsset == null) { return; }
        if (director.playableAsset.outputs == null) { return; }

        // Transform-typed tracks get transforms, CinemachineBrain tracks get the active brain at
        // index 0, and other tracks get GameObjects; only the stream names "CharacterRoot" and
        // "CharacterAnimator" are bound.
        foreach (PlayableBinding output in director.playableAsset.outputs)
        {
            if (output.sourceBindingType == typeof(Transform))
            {
                if (output.streamName.Equals("CharacterRoot"))
                {
                    director.SetGenericBinding(output.sourceObject, characterCtrl.transform);
                }
                else if (output.streamName.Equals("CharacterAnimator"))
                {
                    director.SetGenericBinding(output.sourceObject, characterCtrl.CharacterAnimator.transform);
                }
            }
            else if (output.sourceBindingType == typeof(Cinemachine.CinemachineBrain))
            {
                director.SetGenericBinding(output.sourceObject, Cinemachine.CinemachineCore.Instance.GetActiveBrain(0));
            }
            else
            {
                if (output.streamName.Equals("CharacterRoot"))
                {
                    director.SetGenericBinding(output.sourceObject, characterCtrl.gameObject);
                }
                else if (output.streamName.Equals("CharacterAnimator"))
                {
                    director.SetGenericBinding(output.sourceObject, characterCtrl.CharacterAnimator.gameObject);
                }
            }
        }

        TimelineAsset asset = director.playableAsset as TimelineAsset;

        foreach (TrackAsset rootTrack in asset.GetOutputTracks())
        {
            // Each clip on the "CharacterPlayable" track is matched by display name to a director
            // the character owns; a match becomes the control clip's exposed source object, and
            // unmatched clips are skipped.
            if (rootTrack.name.Equals("CharacterPlayable"))
            {
                foreach (TimelineClip clip in rootTrack.GetClips())
                {
                    PlayableDirector obj = characterCtrl.GetPlayable(clip.displayName);
                    if (obj == null) { continue; }

                    ControlPlayableAsset controlAsset = (ControlPlayableAsset)clip.asset;
                    PropertyName exposedName = controlAsset.sourceGameObject.exposedName;
                    director.SetReferenceValue(exposedName, obj.gameObject);
                }
            }
        }

        // Only direct child tracks of each root track are unmuted; deeper nesting is left alone.
        foreach (TrackAsset rootTrack in asset.GetRootTracks())
        {
            foreach (TrackAsset childTrack in rootTrack.GetChildTracks())
            {
                childTrack.muted = false;
            }
        }

        // The controller is exposed under the fixed reference name "CharacterController".
        director.SetReferenceValue("CharacterController", characterCtrl);
    }

    /// <summary>
    /// 衝突開始
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        // GetComponent looks only on the collider's own GameObject, so a StageCharacter on a
        // parent is not found.
        StageCharacter character = other.GetComponent<StageCharacter>();
        if (character == null) { return; }
        m_characterList[character] = true;
    }

    /// <summary>
    /// 衝突終了
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerExit(Collider other)
    {
        StageCharacter character = other.GetComponent<StageCharacter>();
        if (character == null) { return; }
        m_characterList[character] = false;
    }

    /// <summary>
    /// Drawn in red, unlike the yellow markers of points and spawners.
    /// </summary>
    private void OnDrawGizmos()
    {
        Vector3 position = transform.position;
        Gizmos.color = Color.red;
        Gizmos.DrawRay(position, transform.forward * 0.6f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(position + transform.forward * 0.6f, 0.1f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(position, 0.3f);
    }    
}
