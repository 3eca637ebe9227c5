/*
 * When its clip starts, spawns an effect under a root or the character, applies the offsets, adds
 * ParticleSystemAutoDestroy and registers the effect with the character controller. The effect is
 * not removed on pause, and every play spawns a new instance; nothing is spawned outside play
 * mode.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterEffectBehaviour : PlayableBehaviour
{
    public CharacterController characterController;
    public Transform rootObject;
    public GameObject effectObject;
    public Vector3 offsetPosition;
    public Vector3 offsetRotation;
    public bool isWorld;
    private GameObject m_effectObject = null;

    #region UnityStaticFunc

    public override void OnPlayableCreate(Playable playable)
    {
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (!Application.isPlaying) { return; }
        if (this.effectObject == null) { return; }
        if (this.characterController == null) { return; }

        this.m_effectObject = GameObject.Instantiate<GameObject>(this.effectObject);
        if (this.rootObject != null )
        {
            this.m_effectObject.transform.SetParent( this.rootObject , false);
        }
        else
        {
            this.m_effectObject.transform.SetParent(this.characterController.transform, false);
        }
        if (this.isWorld)
        {
            this.m_effectObject.transform.SetParent(this.characterController.transform.parent, true);
        }

        // The position offset is added along world axes, while the rotation offset is applied
        // after the current rotation, so it turns the effect about its own axes; for example, (0,
        // 90, 0) turns it 90 degrees about its own up axis.
        this.m_effectObject.transform.position += this.offsetPosition;
        this.m_effectObject.transform.rotation *= Quaternion.Euler(this.offsetRotation);

        this.m_effectObject.AddComponent<ParticleSystemAutoDestroy>();
        this.characterController.RegisterEffectObj(this.m_effectObject);
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
    }

    #endregion
}
