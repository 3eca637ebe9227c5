/*
 * Drives one special-move button on the stage HUD every frame from a character's synced data. Init
 * stores the character, the move slot and the tap callback. Start snapshots the local transforms
 * of the children named @BG_01, @BG_02 and eff. LateUpdate compares the move's SP cost with
 * current SP to set interactability, labels and SP gauges. A two-level state machine
 * (m_mainState/m_subState) then picks the animation: entering a state restores the snapshot
 * through TransformLoad and plays Stage_btnActive forward or in reverse, while the process step
 * watches for the next state. OnEnable clears the state, so a re-enabled button starts again from
 * NONE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * 必殺技ボタン
 */
public class StagePlayerSkillButton : UIBase
{
	/// <summary>
	/// Set only by Init; LateUpdate dereferences it without a null check, so Init has to run before
	/// the first LateUpdate.
	/// </summary>
	SyncData_Character m_characterSync = null;

	/// <summary>
	/// Special-move slot passed to GetSpecialMoveSkillData and IsDuringSpecialMove; the status
	/// button passes 1 to 3.
	/// </summary>
	int m_index = 0;

	/// <summary>
	/// Called with this button on click; when null, taps do nothing.
	/// </summary>
	System.Action<StagePlayerSkillButton> m_didTap = null;

	/// <summary>
	/// Holds a MainState value; NONE makes the next LateUpdate adopt the state computed that frame
	/// and begin it at START.
	/// </summary>
	int m_mainState = 0;
	int m_subState = 0;

	/// <summary>
	/// Created lazily on the first LateUpdate that finds move data, then reused on later frames.
	/// </summary>
	StagePlayerAttributeIcon m_attrIcon = null;

	/// <summary>
	/// Null until Start, so TransformLoad does nothing before then.
	/// </summary>
	List<TransformSaveData> m_transformSaveList = null;

	/// <summary>
	/// The MP_ values compare the character's SP with the move's cost; EFFECT covers the time the
	/// move is running.
	/// </summary>
	enum MainState
	{
		NONE 			= 0,
		MP_ENOUGH 		= 1,
		MP_NOT_ENOUGH 	= 2,
		EFFECT 			= 3,
	}

	/// <summary>
	/// START runs a state's entry actions once and then advances to PROCESS, which runs on every
	/// later frame until the state changes.
	/// </summary>
	enum SubState
	{
		NONE 	= 0,
		START 	= 0,
		PROCESS = 1,
	}

	/// <summary>
	/// Snapshot of one transform's local position, rotation, scale and active flag, so animated
	/// children can be put back to their pose from before the animation.
	/// </summary>
	private class TransformSaveData
	{
		private Vector3 	m_position;
		private Quaternion 	m_rotation;
		private Vector3 	m_scale;
		private bool 		m_activeSelf;
		private Transform 	m_transform;

		public TransformSaveData(Transform transform)
		{
			m_transform 	= transform;

			m_position 		= m_transform.localPosition;
			m_rotation 		= m_transform.localRotation;
			m_scale 		= m_transform.localScale;

			m_activeSelf	= m_transform.gameObject.activeSelf;
		}

		public void TransformLoadData()
		{
			// A destroyed Transform compares equal to null through Unity's overloaded ==, so a
			// child destroyed since the snapshot is skipped.
			if(m_transform == null)
			{
				return;
			}

			m_transform.localPosition 	= m_position 			+ Vector3.zero;
			m_transform.localRotation 	= m_rotation;
			m_transform.localScale 		= m_scale;
			m_transform.gameObject.SetActive(m_activeSelf);
		}
	}

	void OnEnable()
	{
		m_mainState = (int)MainState.NONE;
		m_subState 	= (int)SubState.NONE;
	}

	public int Index
	{
		get
		{
			return m_index;
		}
	}

	public GameObject RootNode{
		get{
			return GetComponentFromName<Button>("@Button").gameObject;
		}
	}

	public void Init(SyncData_Character characterSync, int index, System.Action<StagePlayerSkillButton> didTap = null)
	{
		m_characterSync = characterSync;
		m_index 		= index;
		m_didTap 		= didTap;

		// AddListener adds a new listener on every call, so calling Init twice on one button makes
		// each tap invoke the callback twice.
		GetComponentFromName<Button>("@Button").onClick.AddListener(() =>
			{
				if(m_didTap != null){ m_didTap(this);}
			});
	}

	// 再生用
	// 初期化メソッド作っていたら取得できなくなるとか・・・ありそう
	void Start()
	{
		// Start runs before the first LateUpdate can animate these children, so the snapshot holds
		// their authored pose.
		TransformSave();
	}

	void LateUpdate()
	{
		// A slot with no move hides the button and skips all further work this frame.
		HERO.SkillData moveData = m_characterSync.GetSpecialMoveSkillData(m_index);

		if( moveData == null)
		{
			RootNode.SetActive(false);
			return;
		}

		if(m_attrIcon == null)
		{
			m_attrIcon = GetComponentFromName<RawImage>("@IconGenus").gameObject.AddComponent<StagePlayerAttributeIcon>();
			m_attrIcon.Init(m_characterSync, moveData.Attr);
		}

		// ボタンフレームをMPに合わせるにはSPを毎フレーム取得必要だけはあるからここに書いてる。
		// UpdateView()のほうにも影響アり
		float currentSP 	= m_characterSync.SP;
		// The cost that is compared and shown below comes from GetSPCost applied to the move's SP
		// value, not from the raw value.
		int needSP 			= m_characterSync.GetSPCost(moveData.SP);

		// The button is tappable only when SP covers the cost and the stage character currently
		// allows a special move.
		bool isSPEnabled = true;

		// NowSP < NeedSP
		if(needSP > currentSP)
		{
			isSPEnabled = false;
		}
		else
		{
			if(m_characterSync.StageCharacter.IsAvailableAttackSpecialMove == false)
			{
				isSPEnabled = false;
			}
		}

		// Looks up an Animation by this object's own name; without one the method stops before any
		// visuals or states change.
		Animation animationComponent = GetComponentFromName<Animation>(base.name);
		if(animationComponent == null)
		{
			return;
		}

		animationComponent.enabled = true;

		GetComponentFromName<Button>("@Button").interactable = isSPEnabled;

		RootNode.SetActive(true);

		// Kind 3 shows @BG_01 and Kind 2 shows @BG_02; any other kind shows neither.
		GetComponentFromName<Image>("@BG_01").gameObject.SetActive(moveData.Kind == 3);
		GetComponentFromName<Image>("@BG_02").gameObject.SetActive(moveData.Kind == 2);

		GetComponentFromName<Text>("@TextNeedMP").text		= needSP.ToString();
		GetComponentFromName<Text>("@TextAttackName").text	= moveData.Name;

		// Example: 30 SP against a cost of 40 fills 0.75, and 50 SP is clamped to 1. Both gauges
		// are shown only while SP is below the cost.
		float spPercentage = Mathf.Min(currentSP / needSP, 1.0f);
		GetComponentFromName<Image>("@SpGauge_01").fillAmount = spPercentage;
		GetComponentFromName<Image>("@SpGauge_01").gameObject.SetActive( currentSP < needSP);
		GetComponentFromName<Image>("@SpGauge_02").fillAmount = spPercentage;
		GetComponentFromName<Image>("@SpGauge_02").gameObject.SetActive( currentSP < needSP);

		// EFFECT is checked before SP, so a running move keeps the EFFECT state even after SP has
		// dropped below the cost.
		int currentState = (int)MainState.NONE;
		if(m_characterSync.StageCharacter.IsDuringSpecialMove(m_index))
		{
			currentState = (int)MainState.EFFECT;
		}
		else
		if(needSP > currentSP)
		{
			currentState = (int)MainState.MP_NOT_ENOUGH;
		}
		else
		{
			currentState = (int)MainState.MP_ENOUGH;
		}

		// True only on the first frame after OnEnable; after that, transitions happen inside the
		// switch.
		if(m_mainState == (int)MainState.NONE)
		{
			m_mainState = currentState;
			m_subState 	= (int)SubState.START;
		}

		switch(m_mainState)
		{
			case (int)MainState.MP_ENOUGH:
				switch(m_subState)
				{
					case (int)SubState.START:
						GetComponentFromName<Button>("@Button").interactable = !GetComponentFromName<Button>("@Button").interactable;
						GetComponentFromName<Button>("@Button").interactable = !GetComponentFromName<Button>("@Button").interactable;

						TransformLoad();

						// Entering MP_ENOUGH plays the activation clip forward; MP_NOT_ENOUGH
						// below plays the same clip at speed -1.
						animationComponent["Stage_btnActive"].speed = 1.0f;
						animationComponent.Play("Stage_btnActive");
						transform.localScale = Vector3.one;

						m_subState++;
						break;
					case (int)SubState.PROCESS:
						// Waits for the activation clip to end, then keeps the looping Stage_btn
						// clip playing. A switch to EFFECT goes straight to its PROCESS step, so
						// the tap clip starts without a transform reset.
						if(animationComponent.IsPlaying("Stage_btnActive"))
						{
						}
						else
						{
							if(animationComponent.IsPlaying("Stage_btn") == false)
							{
								animationComponent.Play("Stage_btn");
							}
						}

						if(currentState == (int)MainState.MP_NOT_ENOUGH)
						{
							m_mainState = (int)MainState.MP_NOT_ENOUGH;
							m_subState 	= (int)SubState.START;
						}
						else
						if(currentState == (int)MainState.EFFECT)
						{
							m_mainState = (int)MainState.EFFECT;
							m_subState 	= (int)SubState.PROCESS;
						}
						break;
				}
				break;

			case (int)MainState.MP_NOT_ENOUGH:
				switch(m_subState)
				{
					case (int)SubState.START:
						GetComponentFromName<Button>("@Button").interactable = !GetComponentFromName<Button>("@Button").interactable;
						GetComponentFromName<Button>("@Button").interactable = !GetComponentFromName<Button>("@Button").interactable;

						TransformLoad();

						// Speed -1 runs Stage_btnActive in reverse for the not-enough look.
						animationComponent["Stage_btnActive"].speed = -1.0f;
						animationComponent.Play("Stage_btnActive");
						transform.localScale = Vector3.one;

						m_subState++;
						break;
					case (int)SubState.PROCESS:
						// Leaving MP_NOT_ENOUGH always goes through the target state's START, so
						// both transitions replay the activation clip.
						if(currentState == (int)MainState.MP_ENOUGH)
						{
							m_mainState = (int)MainState.MP_ENOUGH;
							m_subState 	= (int)SubState.START;
						}
						else
						if(currentState == (int)MainState.EFFECT)
						{
							m_mainState = (int)MainState.EFFECT;
							m_subState 	= (int)SubState.START;
						}
						
						break;
				}
				break;

			case (int)MainState.EFFECT:
				switch(m_subState)
				{
					case (int)SubState.START:
						GetComponentFromName<Button>("@Button").interactable = !GetComponentFromName<Button>("@Button").interactable;
						GetComponentFromName<Button>("@Button").interactable = !GetComponentFromName<Button>("@Button").interactable;

						TransformLoad();

						animationComponent["Stage_btnActive"].speed = 1.0f;
						animationComponent.Play("Stage_btnActive");
						transform.localScale = Vector3.one;
						m_subState++;
						break;
					case (int)SubState.PROCESS:
						if(animationComponent.IsPlaying("Stage_btnActive"))
						{

						}
						else
						{
							if(animationComponent.IsPlaying("Stage_btnTap") == false)
							{
								animationComponent.Play("Stage_btnTap");
							}
						}
						// While the move is still running, the state stays EFFECT and the tap clip
						// keeps looping.
						if(currentState == (int)MainState.EFFECT)
						{
							// 攻撃中はまだループしてて良い為、ここから出す。
							break;
						}

						// When the move ends, all clips stop and every child named eff goes back
						// to unit scale and, if it has an Image, to fully transparent white.
						animationComponent.Stop();
						Transform[] allTransformChildren = transform.gameObject.GetComponentsInChildren<Transform>(true);
						foreach(Transform transformChild in allTransformChildren)
						{
							if(transformChild.name != "eff")
							{
								continue;
							}

							transformChild.localScale = Vector3.one;

							Image image = transformChild.gameObject.GetComponent<Image>();
							if(image == null)
							{
								continue;
							}

							image.color = new Color(1, 1, 1, 0);
						}

						// A return to MP_ENOUGH resumes at PROCESS, which restarts Stage_btn
						// without replaying the activation clip; MP_NOT_ENOUGH begins at START.
						if(currentState == (int)MainState.MP_ENOUGH)
						{
							m_mainState = (int)MainState.MP_ENOUGH;
							m_subState 	= (int)SubState.PROCESS;
						}
						else
						if(currentState == (int)MainState.MP_NOT_ENOUGH)
						{
							m_mainState = (int)MainState.MP_NOT_ENOUGH;
							m_subState 	= (int)SubState.START;
						}
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Rebuilds the list from scratch on each call; passing true to GetComponentsInChildren
	/// includes inactive children.
	/// </summary>
	public void TransformSave()
	{
		// Transform保存
		m_transformSaveList = new List<TransformSaveData>();
		Transform[] allTransformChildren = gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform transformChild in allTransformChildren)
		{
			if(transformChild.name != "@BG_01"
			&& transformChild.name != "@BG_02"
			&& transformChild.name != "eff")
			{
				continue;
			}

			m_transformSaveList.Add(new TransformSaveData(transformChild));
		}
	}

	public void TransformLoad()
	{
		if(m_transformSaveList == null)
		{
			return;
		}

		foreach(TransformSaveData transformSaveData in m_transformSaveList)
		{
			transformSaveData.TransformLoadData();
		}
	}
}
