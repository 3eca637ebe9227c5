/*
 * Drives one special-move button for a character. Init stores the character, the move number and a
 * tap callback. Update redraws the cost, name, SP gauges and availability each frame from the
 * synced data. During battle, a state machine in m_mainState and m_subState chooses the button
 * animation: state 1 when SP covers the cost and state 2 when it does not. Each of these states
 * first plays "Stage_btnActive" (reversed for state 2), waits for it to end, then loops
 * "Stage_btn" and switches when affordability changes. A third state plays "Stage_btnTap" and
 * resets the "eff" children when it is left.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using HERO;

public class StagePlayerCharacterSkill : UIBase
{
	private SyncData_Character m_characterSync;
	private int m_index;
	
	/// <summary>
	/// Called on tap with this component, so the receiver can read Index.
	/// </summary>
	private Action<StagePlayerCharacterSkill> m_didTap;
	
	/// <summary>
	/// 0 means no state has been chosen yet; Update then picks 1 or 2 from the current SP and
	/// starts at substate 0.
	/// </summary>
	private int m_mainState;
	private int m_subState;
	
	private StagePlayerAttributeIcon m_attrIcon;
	
	public int Index{
		get { return m_index; }
	}
	
	public GameObject RootNode{
		get { return GetComponentFromName<Button>("@Button", true).gameObject; }
	}
	
	public void Init(SyncData_Character characterSync, int index, Action<StagePlayerCharacterSkill> didTap = null)
	{
		m_characterSync = characterSync;
		m_index = index;
		m_didTap = didTap;
		
		// A tap passes through only for a character with HP above 0. SP cost and move availability
		// are enforced through the button's interactable flag in Update.
		GetComponentFromName<Button>("@Button", true).onClick.AddListener(() => {
			if(m_characterSync == null)
				return;
			
			if((int)m_characterSync.HP <= 0)
				return;
				
			if(m_didTap != null)
				m_didTap(this);
		});
		
		SkillData data = m_characterSync.GetSpecialMoveSkillData(m_index);
		
		// With no skill data for this index, the attribute icon is not added.
		if(data == null)
			return;
	
		(GetComponentFromName<RawImage>("@IconGenus", true).gameObject).AddComponent<StagePlayerAttributeIcon>().Init(m_characterSync, data.Attr);
	}
	
	/// <summary>
	/// Snapshot of a transform's local position, rotation and scale and its active flag, restorable
	/// with TransformLoadData.
	/// </summary>
	private class TransformSaveData{
		private Vector3 m_position;
		private Quaternion m_rotation;
		private Vector3 m_scale;
		private bool m_activeSelf;
		private Transform m_transform;
		
		public TransformSaveData(Transform transform) {
			m_transform = transform; 
			m_position = m_transform.localPosition; 
			m_rotation = m_transform.localRotation; 
			m_scale = m_transform.localScale;
			m_activeSelf = m_transform.gameObject.activeSelf;
		}
		
		public void TransformLoadData() {
			if(m_transform == null)
				return;
			
			m_transform.localPosition = m_position + Vector3.zero;
			m_transform.localRotation = m_rotation; 
			m_transform.localScale = m_scale;
			m_transform.gameObject.SetActive(m_activeSelf);
		}
	}
	
	private List<TransformSaveData> m_transformSaveList;
	
	void Start()
	{
		TransformSave();
	}
	
	void Update()
	{
		if(m_characterSync == null)
			return;
		
		if(m_characterSync.StageCharacter == null)
			return;
		
		SkillData data = m_characterSync.GetSpecialMoveSkillData(m_index);

		// Hides the button when the character has no move at this index.
		if(data == null)
		{
			RootNode.SetActive(false);
			
			return;
		}
		
		float sp = m_characterSync.SP;
		// The cost comes from GetSPCost applied to the skill's base SP, so it can differ from
		// data.SP.
		int spCost = m_characterSync.GetSPCost(data.SP);
		
		Animation ui_anim = GetComponentFromName<Animation>(name, true);
		if(ui_anim == null)
			return;
		
		ui_anim.enabled = true;
		RootNode.SetActive(true);

		GetComponentFromName<Image>("@BG_01", true).gameObject.SetActive(data.Kind == SkillData.KindEnum.SPMAX);
		GetComponentFromName<Image>("@BG_02", true).gameObject.SetActive(data.Kind == SkillData.KindEnum.SPHALF);
		GetComponentFromName<Text>("@TextNeedMP", true).text = spCost.ToString();
		GetComponentFromName<Text>("@TextAttackName", true).text = data.Name;

		// Fill fraction capped at 1; for example, 30 SP against a cost of 60 gives 0.5. Both
		// gauges hide once SP reaches the cost.
		float spRate = Mathf.Min(sp / spCost, 1f);
		
		GetComponentFromName<Image>("@SpGauge_01", true).fillAmount = spRate;
		GetComponentFromName<Image>("@SpGauge_01", true).gameObject.SetActive(sp < spCost);
		GetComponentFromName<Image>("@SpGauge_02", true).fillAmount = spRate;
		GetComponentFromName<Image>("@SpGauge_02", true).gameObject.SetActive(sp < spCost);
		
		// Outside battle only the display is updated; availability and the animation state keep
		// their last values.
		if(StageManager.IsDuringBattle == false)
			return;
		
		// Available needs SP at least equal to the cost and a StageCharacter that currently allows
		// a special move.
		bool isAvailable = true;
		
		if(spCost > sp)
			isAvailable = false;
		else if(m_characterSync.StageCharacter.IsAvailableAttackSpecialMove == false)
			isAvailable = false;
			
		GetComponentFromName<Outline>("@TextAttackName", true).enabled = isAvailable;

		GetComponentFromName<MultiImageButton>("@Button", true).interactable = isAvailable;
		
		// Target state from SP alone: 1 when the move is affordable, 2 when it is not.
		int sub = 0;

		if(spCost > sp){
			sub = 2;
		}else{
			sub = 1;
		}
		
		if(m_mainState == 0){
			m_mainState = sub;
			m_subState = 0;
		}

		switch(m_mainState)
		{
		case 1:
			switch(m_subState) 
			{
			// Substate 0 starts the intro clip forward and resets the scale, then substate 1 waits
			// for the clip to end.
			case 0:
				ui_anim["Stage_btnActive"].speed = 1;
				ui_anim.Play("Stage_btnActive");
				transform.localScale = Vector3.one;
				m_subState++;
				break;

			case 1:
				// Waits for the intro clip to finish before looping "Stage_btn" and placing the
				// attribute icon for this state.
				if(ui_anim.IsPlaying("Stage_btnActive"))
					break;	 

				if(ui_anim.IsPlaying("Stage_btn") == false){
					ui_anim.Play("Stage_btn");
					GetComponentFromName<RawImage>("@IconGenus", true).transform.localPosition = new Vector3(-56f, 48f, 0);
				}
				
				// Losing affordability moves to state 2, which begins with its reversed intro.
				if(sub == 2)
				{
					m_mainState = 2;
					m_subState = 0;
				}
				else if(sub == 3) {
					m_mainState = 3;
					m_subState = 1;
				}
				break;
			}
			break;

		case 2:
			switch(m_subState) 
			{
			case 0:
				// Negative speed plays the intro clip backwards for the unaffordable look.
				ui_anim["Stage_btnActive"].speed = -1;
				ui_anim.Play("Stage_btnActive");
				transform.localScale = Vector3.one;
				m_subState++;
				break;

			case 1:
				if(ui_anim.IsPlaying("Stage_btnActive"))
					break;	 

				if(ui_anim.IsPlaying("Stage_btn") == false){
					ui_anim.Play("Stage_btn");
					GetComponentFromName<RawImage>("@IconGenus", true).transform.localPosition = new Vector3(-26.9f, 12.8f, 0);
				}
				
				// Regaining SP moves back to state 1 at substate 0, replaying the forward intro.
				if(sub == 1)
				{
					m_mainState = 1;
					m_subState = 0;
				}
				else if(sub == 3) 
				{
					m_mainState = 3;
					m_subState = 0;
				}
				break;
			}
			break;

		case 3:
			switch(m_subState) 
			{
			case 0:
				ui_anim["Stage_btnActive"].speed = 1;
				ui_anim.Play("Stage_btnActive");
				transform.localScale = Vector3.one;
				m_subState++;
				break;

			case 1:
				if(ui_anim.IsPlaying("Stage_btnActive"))
					break;	 
				if(ui_anim.IsPlaying("Stage_btnTap") == false){
					ui_anim.Play("Stage_btnTap");
					GetComponentFromName<RawImage>("@IconGenus", true).transform.localPosition = new Vector3(-56f, 48f, 0);
				}
				if(sub == 3)
					break;
				
				// Leaving the tap state stops all clips and resets every child named "eff" to unit
				// scale, and any Image on it to fully transparent white, so no effect frame stays
				// visible.
				ui_anim.Stop();
				
				foreach(Transform t in gameObject.GetComponentsInChildren<Transform>(true))
				{		
					if(t.name != "eff")
						continue;
					
					t.localScale = Vector3.one;
					Image effImage = t.gameObject.GetComponent<Image>();
					
					if(effImage == null)
						continue;
						
					effImage.color = new Color(1,1,1,0);
				}
				
				// Returning to state 1 at substate 1 skips the intro clip and goes straight to the
				// idle loop.
				if(sub == 1)
				{
					m_mainState = 1;
					m_subState = 1;
				}
				else if(sub == 2)
				{
					m_mainState = 2;
					m_subState = 0;
				}
				break;
			}
			break;
		}
	}

	public void TransformSave() {
	}
	
	public void TransformLoad(){
	}
}
