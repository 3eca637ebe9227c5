/*
 * Clip asset for the translate move. Each behaviour it creates gets the asset's vector and curve,
 * plus the CharacterController resolved from the graph's exposed references.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CharacterTranslateClip : PlayableAsset, ITimelineClipAsset
{
	public Vector3 translateVector = Vector3.zero;
	public CharacterTranslateBehaviour template = new CharacterTranslateBehaviour();
	/// <summary>
	/// The default curve ramps straight from 0 at the start to 1 at the end, so the full vector is
	/// covered at a constant rate.
	/// </summary>
	public AnimationCurve translateCurve = AnimationCurve.Linear( 0.0f, 0.0f, 1.0f, 1.0f );

	public ClipCaps clipCaps
	{
        get { return ClipCaps.None; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
        var playable = ScriptPlayable<CharacterTranslateBehaviour>.Create( graph, template );
        var behaviour = playable.GetBehaviour();

        behaviour.translateVector = this.translateVector;
        behaviour.translateCurve = this.translateCurve;

        bool bFound = false;
		behaviour.characterController = (CharacterController)graph.GetResolver().GetReferenceValue( "CharacterController", out bFound );

		return playable;
    }
}
