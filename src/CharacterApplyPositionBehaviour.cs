/*
 * While its clip plays, resets a target's local position to zero on every frame, but only if the
 * bound character has a StageCharacter component, which is looked up when the clip starts.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterApplyPositionBehaviour : PlayableBehaviour
{
    public CharacterController characterController;
    public Transform applyTarget;
    private StageCharacter m_stageCharacter = null;

    #region UnityStaticFunc

    public override void OnPlayableCreate(Playable playable)
    {
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (this.characterController == null) { return; }

        this.m_stageCharacter = this.characterController.gameObject.GetComponent<StageCharacter>();
    }

    public override void PrepareFrame(Playable playable, FrameData info)
    {
        if (this.applyTarget == null) { return; }
        if (this.m_stageCharacter == null) { return; }

        // This runs in PrepareFrame, so the reset is applied on each evaluated frame and not only
        // at clip start.
        this.applyTarget.localPosition = Vector3.zero;
    }

    #endregion
}
