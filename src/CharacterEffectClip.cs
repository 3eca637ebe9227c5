/*
 * Clip asset for effect clips: it copies the prefab, position and rotation offsets and isWorld
 * into a copy of the template behaviour, resolves the optional root, and takes the character from
 * the director's table entry named "CharacterController".
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[Serializable]
public class CharacterEffectClip : PlayableAsset, ITimelineClipAsset
{
    public ExposedReference<Transform> rootObject;
    public GameObject effectObject;
    public Vector3 offsetPosition;
    /// <summary>
    /// offsetRotation holds Euler angles in degrees, which the behaviour turns into a rotation with
    /// Quaternion.Euler.
    /// </summary>
    public Vector3 offsetRotation;

    public bool isWorld;

    public CharacterEffectBehaviour template = new CharacterEffectBehaviour ();

    #region UnityStaticFunc

    public ClipCaps clipCaps
    {
        get { return ClipCaps.None; }
    }

    public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CharacterEffectBehaviour>.Create (graph, template);
        var clone = playable.GetBehaviour ();
        clone.rootObject = this.rootObject.Resolve (graph.GetResolver ());
        clone.effectObject = this.effectObject;
        clone.offsetPosition = this.offsetPosition;
        clone.offsetRotation = this.offsetRotation;
        clone.isWorld = this.isWorld;
        bool exists = false;
        clone.characterController = (CharacterController)graph.GetResolver().GetReferenceValue("CharacterController", out exists);
        return playable;
    }

    #endregion
}
