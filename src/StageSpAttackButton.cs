/*
 * A special-attack button that reports taps to a stored callback and shows or hides itself by
 * skill ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSpAttackButton : UIBase
{
	int m_skillID = 0;
	System.Action<StageSpAttackButton> m_didTap = null;

	public void Init(System.Action<StageSpAttackButton> didTap)
	{
		m_didTap = didTap;

		GetComponentFromName<Button> ("@Btn",true).onClick.AddListener(
		() => {
			// m_didTap is read at click time, and the click does nothing while it is null.
			if (m_didTap != null) {
				m_didTap (this);
			}
		});
	}
	public void UpdateView(int skillID)
	{
		m_skillID = skillID;

		// Skill ID 0 hides the button; any other ID shows it with fixed cost and name text.
		if (skillID == 0) {
			GetComponentFromName<Button> ("@Btn",true).gameObject.SetActive(false);
		} else {
			GetComponentFromName<Button> ("@Btn",true).gameObject.SetActive(true);

			GetComponentFromName<Text> ("@TextNeedMP",true).text = "15";
			GetComponentFromName<Text> ("@TextAttackName",true).text = "DELAWARE SMASH";
		}
	}
}
