/*
 * Clip behaviour that, each frame, steps a stage character toward its target in the character's
 * horizontal plane and stops short of contact. It acts only while the character is targeting and
 * its sync object reports ownership. Each step is capped at moveSpeed times the frame time and is
 * applied through MoveVector.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterTargetAccessBehaviour : PlayableBehaviour
{
	public CharacterController characterController = null;
	public float moveSpeed = 9f;
	public float stopDistance = 1f;

	StageCharacter m_stageCharacter;

	public override void OnPlayableCreate(Playable playable)
	{
	}

	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		if (characterController == null)
		{
			return;
		}

		m_stageCharacter = characterController.gameObject.GetComponent<StageCharacter>();
	}

	public override void PrepareFrame(Playable playable, FrameData info)
	{
		if (m_stageCharacter == null)
		{
			return;
		}

		if (!m_stageCharacter.IsDuringTarget)
		{
			return;
		}

		if (m_stageCharacter.CharacterSync == null)
		{
			return;
		}

		if (!m_stageCharacter.CharacterSync.IsOwner)
		{
			return;
		}

		if (m_stageCharacter.TargetCharacterSync.CharacterController == null)
		{
			return;
		}

		// Moves the target into the character's local space and drops its local height, so the
		// move stays level with the character.
		var targetLocalPosition = m_stageCharacter.transform.worldToLocalMatrix.MultiplyPoint(m_stageCharacter.TargetCharacterSync.Position);
		targetLocalPosition = new Vector3(targetLocalPosition.x, 0, targetLocalPosition.z);

		var targetPosition = m_stageCharacter.transform.localToWorldMatrix.MultiplyPoint(targetLocalPosition);
		var moveVector = targetPosition - m_stageCharacter.transform.position;

		// The remaining gap excludes both radii and stopDistance. For example, centres 5 apart
		// with radii of 0.5 each and stopDistance 1 give a 3-unit move. A gap already smaller than
		// this gives a negative length, and the move then points away from the target.
		var characterRadius = m_stageCharacter.CharacterController.Radius + m_stageCharacter.TargetCharacterSync.CharacterController.Radius;
		var length = moveVector.magnitude - characterRadius;

		moveVector = moveVector.normalized * (length - stopDistance);

		// For example, 9 units per second at 1/60 s allows 0.15 units this frame.
		var moveLength = moveSpeed * info.deltaTime;
		if (moveVector.magnitude > moveLength)
		{
			moveVector = moveVector.normalized * moveLength;
		}

		m_stageCharacter.MoveVector(moveVector);
	}
}
