/*
 * Drives the camera shake for one timeline clip: ShakeStart receives this clip's speed and x, y
 * amplitudes when it starts playing, and ShakeEnd runs when it pauses or ends.
 */
using UnityEngine;
using UnityEngine.Playables;
using System;

/// <summary>
/// カメラ振動トラックのPlayableBehaviour。
/// </summary>
[Serializable]
public class StageCameraShakeBehaviour : PlayableBehaviour
{
	// クリップの時間情報に影響しない共通のデータを保持する	
	public float speed = 15f;
	public float x = 0.008f;
	public float y = 0.008f;

	public override void OnPlayableCreate(Playable playable)
	{

	}

	/// <summary>
	/// ここでカメラ振動の開始
	/// </summary>
	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		StageCameraManager.ShakeStart(speed, x, y);
	}

	public override void OnBehaviourPause(Playable playable, FrameData info)
	{
		StageCameraManager.ShakeEnd();
	}
}
