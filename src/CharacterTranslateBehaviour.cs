/*
 * Clip behaviour that moves a character along translateVector, scaled by translateCurve, over the
 * clip. The mixer calls UpdateTranslate with normalised time, and only the change since the
 * previous call is applied, either through the stage character's MoveVector or straight onto the
 * transform. OnGraphStart stores the reciprocal of the playable's duration for that normalisation.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CharacterTranslateBehaviour : PlayableBehaviour
{
	public CharacterController characterController = null;
	public Vector3 translateVector = Vector3.zero;
	public AnimationCurve translateCurve = null;

	public float inverseDuration = 0.0f;

	Vector3 m_lastVector = Vector3.zero;
	StageCharacter m_stageCharacter;

	public override void OnPlayableCreate(Playable playable)
	{
	}

	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		// Reset so that each play measures its first delta from zero.
		m_lastVector = Vector3.zero;
		if (characterController == null)
		{
			return;
		}

		m_stageCharacter = characterController.gameObject.GetComponent<StageCharacter>();
	}

    public override void OnGraphStart(Playable playable)
    {
        double duration = playable.GetDuration();

        // A zero duration would make inverseDuration infinite.
        if (Mathf.Approximately((float)duration, 0))
            throw new UnityException( "A TransformTween cannot have a duration of zero." );

        this.inverseDuration = 1f / (float)duration;
    }

    public void UpdateTranslate(float normalisedTime)
    {
	    // Without a stage character the move still applies; with one, only the owning side moves
	    // it.
	    if (m_stageCharacter != null)
        {
	    	if (m_stageCharacter.CharacterSync == null)
	    	{
		        return;
		    }

		    if (!m_stageCharacter.CharacterSync.IsOwner)
		    {
		        return;
		    }
        }

        if (characterController == null)
        {
            return;
        }

        var currentVector = translateVector * translateCurve.Evaluate(normalisedTime);
        // TransformVector takes the local delta into world space, including the controller's
        // rotation and scale.
        var moveVector = characterController.transform.TransformVector(currentVector - m_lastVector);
        if (m_stageCharacter != null)
        {
	        m_stageCharacter.MoveVector(moveVector);
        }
        else
        {
        	characterController.transform.position += moveVector;
        }
        m_lastVector = currentVector;
    }
}
