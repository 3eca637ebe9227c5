/*
 * Marks a combo input window on the character: when its clip starts, the StageCharacter's
 * IsComboInputTime flag becomes true, and it is set back to false when the clip pauses or ends.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterComboInputTimeBehaviour : PlayableBehaviour
{
    public CharacterController characterController;

    private StageCharacter m_stageCharacter = null;

    #region UnityStaticFunc

    public override void OnPlayableCreate(Playable playable)
    {
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (this.characterController == null) { return; }

        this.m_stageCharacter = this.characterController.gameObject.GetComponent<StageCharacter>();

        if (this.m_stageCharacter == null) { return; }

        this.m_stageCharacter.IsComboInputTime = true;
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        // This stays null until a play has found the component, so a pause with no earlier play
        // changes nothing.
        if (this.m_stageCharacter == null) { return; }

        this.m_stageCharacter.IsComboInputTime = false;
    }

    #endregion
}
