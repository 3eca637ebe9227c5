/*
 * When its clip starts, spawns a copy of an attack prefab under a chosen root or the character,
 * and passes it the character, damage type and damage rate through CharacterAttack.Init. The copy
 * lives only while the clip plays: pausing the clip, stopping the graph or destroying the playable
 * destroys it. Nothing is spawned outside play mode, so previewing in the editor creates no
 * objects.
 */
using System;
using HERO;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterAttackBehaviour : PlayableBehaviour
{
    public CharacterController characterController;
    public Transform rootObject;
    public GameObject attackObject;
    public bool isWorld;
    public CharacterDamageType damageType = CharacterDamageType.Blow01;
    public float damageRate = 100f;
    private GameObject m_attackObject = null;
    private StageCharacter m_stageCharacter = null;

    #region UnityStaticFunc

    public override void OnPlayableCreate(Playable playable)
    {
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        if (this.m_attackObject != null)
        {
            GameObject.Destroy(this.m_attackObject);
        }
    }

    public override void OnGraphStop(Playable playable)
    {
        if (this.m_attackObject != null)
        {
            GameObject.Destroy(this.m_attackObject);
        }
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (!Application.isPlaying) { return; }
        if (this.attackObject == null) { return; }
        // While an instance is still held, this behaviour does not spawn a second one.
        if (this.m_attackObject != null) { return; }
        if (this.characterController == null) { return; }

        this.m_stageCharacter = this.characterController.gameObject.GetComponent<StageCharacter>();

        this.m_attackObject = GameObject.Instantiate<GameObject>(this.attackObject);
        if (this.rootObject != null)
        {
            this.m_attackObject.transform.SetParent( this.rootObject , false);
        }
        else
        {
            this.m_attackObject.transform.SetParent(this.characterController.transform, false);
        }
        // With isWorld, the object first takes its spawn pose from that parent and then moves
        // under the character's parent while keeping its world pose, so it stays in place instead
        // of following the character.
        if (this.isWorld)
        {
            this.m_attackObject.transform.SetParent(this.characterController.transform.parent, true);
        }

        var attack = this.m_attackObject.GetComponent<CharacterAttack>();
        if (attack != null)
        {
            attack.Init(this.m_stageCharacter, this.damageType, this.damageRate);
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (this.m_attackObject != null)
        {
            GameObject.Destroy(this.m_attackObject);
        }
    }

    #endregion
}
