/*
 * Clip asset for attack clips: it copies the prefab, damage settings and isWorld into a copy of
 * the template behaviour, resolves the optional root from the exposed reference, and takes the
 * character from the director's table entry named "CharacterController".
 */
using System;
using HERO;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[Serializable]
public class CharacterAttackClip : PlayableAsset, ITimelineClipAsset
{
    public ExposedReference<Transform> rootObject;
    public GameObject attackObject;

    public bool isWorld;

    public CharacterAttackBehaviour template = new CharacterAttackBehaviour ();

    public CharacterDamageType damageType = CharacterDamageType.Blow01;

    public float damageRate = 100f;

    #region UnityStaticFunc

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CharacterAttackBehaviour>.Create (graph, template);
        var clone = playable.GetBehaviour ();
        clone.rootObject = this.rootObject.Resolve (graph.GetResolver ());
        clone.attackObject = this.attackObject;
        // The clip's own fields overwrite the copied template's values, so the damage values that
        // reach the behaviour come from the clip.
        clone.damageType = this.damageType;
        clone.damageRate = this.damageRate;
        clone.isWorld = this.isWorld;
        bool exists = false;
        clone.characterController = (CharacterController)graph.GetResolver().GetReferenceValue("CharacterController", out exists);
        return playable;
    }

    #endregion
}
