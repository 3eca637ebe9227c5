using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// キャラクター音声トラック
/// CharacterVoiceClip　と紐づくクラス
/// </summary>
[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(CharacterVoiceClip))]
public class CharacterVoiceTrack : TrackAsset
{
	/// <summary>
	/// Timeline passes the clip count as inputCount, so the mixer gets one input per clip on this
	/// track.
	/// </summary>
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		// Create the mixer that will be used to blend between clips on this track
		return ScriptPlayable<CharacterVoiceMixerBehaviour>.Create(graph, inputCount);
	}
}
