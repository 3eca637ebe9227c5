/*
 * Clip asset with no settings of its own; it gives a copy of the template behaviour the character
 * taken from the director's table entry named "CharacterController".
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[Serializable]
public class CharacterComboInputTimeClip : PlayableAsset, ITimelineClipAsset
{
    public CharacterComboInputTimeBehaviour template = new CharacterComboInputTimeBehaviour ();

    #region UnityStaticFunc

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CharacterComboInputTimeBehaviour>.Create (graph, template);
        var clone = playable.GetBehaviour ();
        bool exists = false;
        // exists is not checked; if the entry is missing, the controller stays null and the clip
        // does nothing.
        clone.characterController = (CharacterController)graph.GetResolver().GetReferenceValue("CharacterController", out exists);
        return playable;
    }

    #endregion
}
