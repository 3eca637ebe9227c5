/*
 * Plays short character dialogue during a stage. It is either a voiced exchange between a caller
 * and a responder, or a talk popup built from the StageTalk_UI prefab and driven by
 * StageSerifPlayer. Each static Play overload forwards to the one instance stored in Awake, whose
 * private _Play filters the request and starts an IEPlay coroutine. m_isPlaying stays true while a
 * guarded coroutine runs, so the LineType and StageCharacter overloads drop any request that
 * arrives meanwhile; the master-data overload neither checks nor sets it. Speakers are picked at
 * random from enabled, living characters in PhotonView_Character.CharacterList whose IsOur is
 * true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HERO;
using HERO.Net;
using HERO.Net.Master;

public class StageSerifManager : UIBase
{
	/// <summary>
	/// Set by Awake and read by every static entry point, so a manager must have awoken before any
	/// Play call.
	/// </summary>
	private static StageSerifManager m_instance = null;
	private bool m_isPlaying = false;

	public static bool IsPlaying
	{
		// Reports false while no instance exists, so callers can query it before the manager is
		// created.
		get { 
			if (m_instance == null) {
				return false;
			}
			return m_instance.m_isPlaying;
		}
	}
	public static void Play(LineType lineType, StageCharacter triggerCharacter = null)
	{
		m_instance._Play(lineType, triggerCharacter);
	}
	/// <summary>
	/// Without a trigger, a random eligible character becomes the responder. The caller must then
	/// be a different eligible character, so fewer than two eligible characters means nothing
	/// plays. Playback also needs Offense mode and no dialogue already in progress.
	/// </summary>
	void _Play(LineType lineType, StageCharacter triggerCharacter)
	{
		if (triggerCharacter == null) {
			triggerCharacter = GetResCharacter();
		}
		if (triggerCharacter == null) {
			return;
		}
		if (triggerCharacter.CharacterSync.IsOur == false) {
			return;
		}
		if (StageManager.StageMode != StageMode.Offense) {
			return;
		}
		if (IsPlaying) {
			return;
		}
		StageCharacter callCharacter = GetCallCharacter(triggerCharacter);
		if (callCharacter == null) {
			return;
		}
		StageCharacter resCharacter = triggerCharacter;
		if (resCharacter == null) {
			return;
		}
		StartCoroutine(IEPlay(lineType, callCharacter, resCharacter));
	}
	public static void Play(HERO.Net.Master.MstLine.Data lineData)
	{
		m_instance._Play(lineData);
	}
	void _Play(HERO.Net.Master.MstLine.Data lineData)
	{
		StartCoroutine(IEPlay(lineData));
	}
	IEnumerator IEPlay(LineType lineType, StageCharacter callCharacter, StageCharacter resCharacter)
	{
		HERO.Net.Master.MstLine.Data callData = null;
		HERO.Net.Master.MstLine.Data resData = null;
		
		// Each line type pairs a caller scene with a responder scene: 4200 with 5200, 2000 with
		// 3000, 4100 with 5100, 4300 with 5300. The responder lookup also receives callData, and
		// any other LineType ends the coroutine without playing.
		if (lineType == LineType.Help)
		{
			callData = LineManager.GetLineData(4200, (int)callCharacter.CharacterSync.CharacterCN, (int)resCharacter.CharacterSync.CharacterCN);
			resData = LineManager.GetLineData(5200, (int)resCharacter.CharacterSync.CharacterCN, callData);
		}
		else if (lineType == LineType.Start)
		{
			callData = LineManager.GetLineData(2000, (int)callCharacter.CharacterSync.CharacterCN, (int)resCharacter.CharacterSync.CharacterCN);
			resData = LineManager.GetLineData(3000, (int)resCharacter.CharacterSync.CharacterCN, callData);
		}
		else if (lineType == LineType.EnemyDefeat)
		{
			callData = LineManager.GetLineData(4100, (int)callCharacter.CharacterSync.CharacterCN, (int)resCharacter.CharacterSync.CharacterCN);
			resData = LineManager.GetLineData(5100, (int)resCharacter.CharacterSync.CharacterCN, callData);
		}
		else if (lineType == LineType.SkillDefeat)
		{
			callData = LineManager.GetLineData(4300, (int)callCharacter.CharacterSync.CharacterCN, (int)resCharacter.CharacterSync.CharacterCN);
			resData = LineManager.GetLineData(5300, (int)resCharacter.CharacterSync.CharacterCN, callData);
		}
		else
		{
			yield break;
		}

		// Only the caller line is required. A null resData still plays, because IEVoicePlay and
		// StageSerifPlayer each skip a null side.
		if (callData == null) {
			// No Lines
			yield break;
		}

		m_isPlaying = true;

		if (lineType == LineType.Start)
		{
			// The wait ends when the player destroys its own game object, since Unity's overloaded
			// comparison reports a destroyed component as null.
			StageSerifPlayer player = InstantiatePrefab(gameObject, "StageTalk_UI").AddComponent<StageSerifPlayer>();
			player.Init(callCharacter, callData, resCharacter, resData);
			while (player != null)
			{
				yield return null;
			}
		}
		else
		{
			// Voice-only playback waits two seconds per present line, so a caller line plus a
			// response takes about four seconds.
			yield return StartCoroutine(IEVoicePlay(callData, resData));
		}

		// One more frame passes before the flag clears, so a request that reaches _Play before the
		// coroutine resumes is still rejected.
		yield return null;

		m_isPlaying = false;
	}
	/// <summary>
	/// Plays an already chosen master line without the mode or IsPlaying checks, and leaves
	/// m_isPlaying untouched.
	/// </summary>
	IEnumerator IEPlay(HERO.Net.Master.MstLine.Data lineData)
	{
		StageSerifPlayer player = InstantiatePrefab(gameObject, "StageTalk_UI").AddComponent<StageSerifPlayer>();
		player.Init (lineData);
		while (player != null) {
			yield return null;
		}
	}
	StageCharacter GetResCharacter()
	{
		List<StageCharacter> characters = new List<StageCharacter> ();
		foreach (SyncData_Character sync in PhotonView_Character.CharacterList.Values){
			if (!sync.IsEnabled) {
				continue;
			}
			if (sync.HP <= 0) {
				continue;
			}
			if (sync.IsOur == false) {
				continue;
			}
			if (sync.StageCharacter == null) {
				continue;
			}
			characters.Add (sync.StageCharacter);
		}
		if (characters.Count <= 0) {
			return null;
		}
		// Random.Range with int bounds excludes the upper bound, so with three candidates the
		// index is 0, 1 or 2, each equally likely.
		return characters [Random.Range (0, characters.Count)];
	}
	StageCharacter GetCallCharacter(StageCharacter triggerCharacter)
	{
		List<StageCharacter> characters = new List<StageCharacter> ();
        foreach (SyncData_Character sync in PhotonView_Character.CharacterList.Values)
        {
			if (!sync.IsEnabled) {
				continue;
			}
			if (sync.HP <= 0) {
				continue;
			}
			if (sync.IsOur == false) {
				continue;
			}
			if (sync.StageCharacter == null) {
				continue;
			}
			// Excluding the trigger by SyncID guarantees that the caller and the responder are
			// different characters.
			if (sync.SyncID == triggerCharacter.CharacterSync.SyncID) {
				continue;
			}
			characters.Add (sync.StageCharacter);
		}
		if (characters.Count <= 0) {
			return null;
		}
		return characters [Random.Range (0, characters.Count)];
	}
	IEnumerator IEVoicePlay(HERO.Net.Master.MstLine.Data callData, HERO.Net.Master.MstLine.Data resData)
	{
		if (callData != null) {
			VOManager.Play (callData.VoicePath);
			yield return new WaitForSeconds (2.0f);
		}
		if (resData != null) {
			VOManager.Play (resData.VoicePath);
			yield return new WaitForSeconds (2.0f);
		}
	}

	//-------------------------------------------------------------------------

	public static void Play(StageCharacter fromCharacter, int playScene = 1)
	{
		m_instance._Play (fromCharacter, playScene);
	}
	void _Play(StageCharacter fromCharacter, int playScene)
	{
		if (StageManager.StageMode != StageMode.Offense) {
			return;
		}
		if (IsPlaying) {
			return;
		}
		StartCoroutine (IEPlay (fromCharacter, playScene));
	}
	IEnumerator IEPlay(StageCharacter fromCharacter, int playScene)
	{
		// Here the flag is set before the popup exists and cleared as soon as the player component
		// is gone, with no extra frame.
		m_isPlaying = true;

		StageSerifPlayer player = InstantiatePrefab(gameObject, "StageTalk_UI").AddComponent<StageSerifPlayer>();
		player.Init (fromCharacter, playScene);
		while (player != null) {
			yield return null;
		}

		m_isPlaying = false;
	}

	//-------------------------------------------------------------------------

	void Awake()
	{
		// A later Awake overwrites the instance, so the most recently awoken manager receives all
		// static calls.
		m_instance = this;
	}
}
