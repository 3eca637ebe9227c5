/*
 * Fires a bullet when its clip starts: it creates an empty "Bullet" root at the chosen root or at
 * the character, instantiates the prefab under it, and passes the character, damage settings and
 * root to CharacterBullet. Nothing is destroyed when the clip pauses or the graph stops, so the
 * bullet outlives the clip. Nothing is spawned outside play mode.
 */
using System;
using HERO;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterBulletBehaviour : PlayableBehaviour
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
    }

    public override void OnGraphStop(Playable playable)
    {
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (!Application.isPlaying) { return; }
        if (this.attackObject == null) { return; }
        if (this.m_attackObject != null) { return; }
        if (this.characterController == null) { return; }

        this.m_stageCharacter = this.characterController.gameObject.GetComponent<StageCharacter>();

        GameObject attackRoot = new GameObject("Bullet");
        if (this.rootObject != null)
        {
            attackRoot.transform.SetParent(this.rootObject, false);
        }
        else
        {
            attackRoot.transform.SetParent(this.characterController.transform, false);
        }
        if (this.isWorld)
        {
            // With isWorld, the root moves into the character's parent while keeping its world
            // pose, so the bullet does not follow the character.
            attackRoot.transform.SetParent(this.characterController.transform.parent, true);
        }

        this.m_attackObject = GameObject.Instantiate<GameObject>(this.attackObject);
        // Because worldPositionStays is false, the prefab keeps its own local pose relative to the
        // root.
        this.m_attackObject.transform.SetParent(attackRoot.transform, false);

        var bullet = this.m_attackObject.GetComponent<CharacterBullet>();
        if (bullet != null)
        {
            bullet.Init(this.m_stageCharacter, this.damageType, this.damageRate);
            bullet.RootObject = attackRoot;
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
    }

    #endregion
}
