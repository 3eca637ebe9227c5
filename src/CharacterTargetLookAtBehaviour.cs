/*
 * Clip behaviour that, each frame, turns a stage character toward its target about the character's
 * up axis, limited to turnSpeed degrees per second. It acts only while the character is targeting
 * and its sync object reports ownership.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterTargetLookAtBehaviour : PlayableBehaviour
{
	public CharacterController characterController = null;
	public float turnSpeed;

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

		// Zeroing the local height keeps the look direction in the character's horizontal plane,
		// so the turn stays about the up axis.
		var targetLocalPosition = m_stageCharacter.transform.worldToLocalMatrix.MultiplyPoint(m_stageCharacter.TargetCharacterSync.Position);
		targetLocalPosition = new Vector3(targetLocalPosition.x, 0, targetLocalPosition.z);
		var targetPosition = m_stageCharacter.transform.localToWorldMatrix.MultiplyPoint(targetLocalPosition);
		var toTargetVector = targetPosition - m_stageCharacter.transform.position;
		var targetRrotation = Quaternion.LookRotation(toTargetVector, m_stageCharacter.transform.up);

		// For example, 720 degrees per second at 1/60 s allows 12 degrees this frame.
		var maxDegree = turnSpeed * info.deltaTime;
        m_stageCharacter.transform.rotation = Quaternion.RotateTowards(m_stageCharacter.transform.rotation, targetRrotation, maxDegree);
	}
}
