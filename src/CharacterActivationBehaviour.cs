/*
 * Timeline behaviour that turns a target object on when its clip starts and sets it to the
 * opposite state when the clip pauses or ends, as chosen by isActive.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterActivationBehaviour : PlayableBehaviour
{
    public Transform sourceObject;

    public bool isActive;

    #region UnityStaticFunc

    public override void OnPlayableCreate(Playable playable)
    {
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        // With no target, the clip does nothing.
        if (this.sourceObject == null) { return; }

        this.sourceObject.gameObject.SetActive( this.isActive );
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (this.sourceObject == null) { return; }

        this.sourceObject.gameObject.SetActive( !this.isActive );
    }

    #endregion
}
