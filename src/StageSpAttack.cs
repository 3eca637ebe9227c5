/*
 * Drives a special-attack panel with three StageSpAttackButton children and an SP readout for the
 * player character. Awake keeps one instance and gives each button the tap handler. Start shows
 * only the first button, and Update refreshes the SP text and gauge every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSpAttack : UIBase
{
	static StageSpAttack m_instance = null;

	void Awake()
	{
		// A second instance destroys only this component, not its game object, and skips the
		// button setup.
		if (m_instance != null) {
			Destroy (this);
			return;
		}

		m_instance = this;

		GetComponentFromName<StageSpAttackButton> ("BtnSpAttack_01",true).Init (DidTapSkillButton);
		GetComponentFromName<StageSpAttackButton> ("BtnSpAttack_02",true).Init (DidTapSkillButton);
		GetComponentFromName<StageSpAttackButton> ("BtnSpAttack_03",true).Init (DidTapSkillButton);
	}
	void Start()
	{
		GetComponentFromName<StageSpAttackButton> ("BtnSpAttack_01",true).UpdateView (1);
		GetComponentFromName<StageSpAttackButton> ("BtnSpAttack_02",true).UpdateView (0);
		GetComponentFromName<StageSpAttackButton> ("BtnSpAttack_03",true).UpdateView (0);
	}
	void DidTapSkillButton(StageSpAttackButton item)
	{
		Debug.Log ("***DidTapSkill");
	}
	void Update()
	{
		// Nothing updates while no player character exists.
		if (PhotonView_Character.PlayerCharacter == null) {
			return;
		}
		// The text shows SP cast to int, while the gauge uses SP divided by SPMax directly.
		int sp = (int)PhotonView_Character.PlayerCharacter.SP;
		int spMax = (int)PhotonView_Character.PlayerCharacter.SPMax;
		float fillAmount = PhotonView_Character.PlayerCharacter.SP / PhotonView_Character.PlayerCharacter.SPMax;

		GetComponentFromName<Text> ("@TextMP",true).text = sp.ToString ();
		GetComponentFromName<Image> ("@SpGauge",true).fillAmount = fillAmount;
	}
}
