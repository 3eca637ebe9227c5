/*
 * Timeline clip asset for the activation track: it resolves the scene object through the
 * director's bindings and copies isActive into a fresh behaviour for each playable.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[Serializable]
public class CharacterActivationClip : PlayableAsset, ITimelineClipAsset
{
    public ExposedReference<Transform> sourceObject;

    public bool isActive = true;

    public CharacterActivationBehaviour template = new CharacterActivationBehaviour ();

    #region UnityStaticFunc

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        // Create builds the playable around a copy of template, so the per-clip values are set on
        // that copy.
        var playable = ScriptPlayable<CharacterActivationBehaviour>.Create (graph, template);
        var clone = playable.GetBehaviour ();
        clone.sourceObject = this.sourceObject.Resolve (graph.GetResolver ());
        clone.isActive = this.isActive;
        return playable;
    }

    #endregion
}
