/*
 * Timeline clip asset that builds the armor behaviour for each clip instance. It gives that
 * behaviour the object resolved from the graph's exposed-reference table under the name
 * CharacterController.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterSpArmorClip : PlayableAsset, ITimelineClipAsset
{
	public CharacterSpArmorBehaviour template = new CharacterSpArmorBehaviour();

	public ClipCaps clipCaps
	{
        // The clip supports no blending, looping or extrapolation.
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterSpArmorBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();

        bool bFound = false;
		behaviour.characterController = (CharacterController)graph.GetResolver().GetReferenceValue( "CharacterController", out bFound );

		return playable;
    }
}
