/*
 * Clip asset that resolves the target transform from the clip's exposed reference and the
 * character from the director's table entry named "CharacterController", then hands both to a copy
 * of the template behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[Serializable]
public class CharacterApplyPositionClip : PlayableAsset, ITimelineClipAsset
{
    public ExposedReference<Transform> applyTarget;
    public CharacterApplyPositionBehaviour template = new CharacterApplyPositionBehaviour ();

    #region UnityStaticFunc

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CharacterApplyPositionBehaviour>.Create (graph, template);
        var clone = playable.GetBehaviour ();
        clone.applyTarget = this.applyTarget.Resolve (graph.GetResolver ());
        bool exists = false;
        // exists is not checked; if the entry is missing, characterController stays null and the
        // behaviour skips its work.
        clone.characterController = (CharacterController)graph.GetResolver().GetReferenceValue("CharacterController", out exists);
        return playable;
    }

    #endregion
}
