/*
 * Plays the timeline on the PlayableDirector of this GameObject, which is found in Awake. Its
 * CinemachineBrain tracks are bound to the live brain, the selected characters are parented to
 * child points named Player1 onward, and they are framed by a Cinemachine target group. PlayStart
 * comes before PlayEnd. PlayEnd returns every enabled character to the stage root at its current
 * world position and switches it to a state clip. IsPlaying lets callers poll for the end of the
 * timeline.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;


public class StageWave : MonoBehaviour
{
    public CinemachineTargetGroup m_cmTargetGroup;

    private PlayableDirector m_playableDirector;

    public bool IsPlaying()
    {
        if (m_playableDirector == null)
        {
            return false;
        }

        return m_playableDirector.state == PlayState.Playing;
    }

    public void PlayStart()
    {
        if (m_playableDirector == null)
        {
            return;
        }

        Bind(m_playableDirector);

        // Child transforms are looked up by name, so the object needs children named Player1 to
        // Player5.
        var childPoints = AppUtil.GetComponentList<Transform>(gameObject);

        // At most five characters are placed. i starts at 1, and the loop breaks once i passes 5,
        // right after Player5 is filled. Disabled and thrown characters are skipped without using
        // up a slot.
        int i = 1;

        var targets = new List<CinemachineTargetGroup.Target>();

        foreach (var pc in PhotonView_Character.CharacterList.Values)
        {
            if (!pc.IsEnabled)
            {
                continue;
            }
            if (pc.Mode == SyncData_Character.ModeType.Thrown)
            {
                continue;
            }

            pc.StageCharacter.transform.SetParent(childPoints[string.Format("Player{0}", i)], false);

            pc.StageCharacter.transform.localPosition = Vector3.zero;
            pc.StageCharacter.transform.localRotation = Quaternion.identity;

            pc.StageCharacter.CharacterController.Play("0002", CharacterController.PlayableTag.Gimmick);

            var target = new CinemachineTargetGroup.Target();
            target.target = pc.StageCharacter.LookAt;
            target.weight = 1.0f;
            target.radius = 0.2f;

            targets.Add(target);

            i++;
            if (i > 5)
            {
                break;
            }
        }

        // The new array replaces the group's targets outright, so characters from an earlier call
        // are no longer framed.
        m_cmTargetGroup.m_Targets = targets.ToArray();
        m_playableDirector.Play();
    }

    public void PlayEnd()
    {
        if (m_playableDirector == null)
        {
            return;
        }

        foreach (var pc in PhotonView_Character.CharacterList.Values)
        {
            if (!pc.IsEnabled)
            {
                continue;
            }

            // The world position is captured before reparenting. Because SetParent is called with
            // true, the world position is kept, so the character stays where the timeline left it.
            pc.Position = pc.StageCharacter.transform.position;

            pc.StageCharacter.transform.SetParent(StageManager.Root, true);

            pc.StageCharacter.CharacterController.Play("0000", CharacterController.PlayableTag.State);
        }
    }

    private void Awake()
    {
        m_playableDirector = gameObject.GetComponent<PlayableDirector>();
    }

    void Bind(PlayableDirector director)
    {
        if (director == null)
        {
            return;
        }

        // Only outputs that expect a CinemachineBrain are rebound, to the brain at index 0, so the
        // timeline drives the camera that is currently live.
        foreach (var binding in director.playableAsset.outputs)
        {
            if (binding.sourceBindingType == typeof(CinemachineBrain))
            {
                director.SetGenericBinding(
                    binding.sourceObject, CinemachineCore.Instance.GetActiveBrain(0));
            }
        }
    }

    void OnDrawGizmos()
    {
        // Draws the point's position and facing in the editor: a 0.3 sphere at the origin, and a
        // 0.6-long ray along forward that ends in a small sphere.
        var pos = transform.position + new Vector3(0, 0, 0);

        Gizmos.color = Color.blue;

        Gizmos.DrawRay(pos, transform.forward * 0.6f);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(pos + transform.forward * 0.6f, 0.1f);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(pos, 0.3f);
    }
}
