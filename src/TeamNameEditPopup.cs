/*
 * Popup that edits a team name: Done trims the field text, rejects empty or over-ten-character
 * names with an error popup, and otherwise runs the callback from SetDoneCallBack; Cancel destroys
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamNameEditPopup : UIBase
{
	private System.Action doneAction;
	private string entername;

	public TeamNameEditPopup()
	{
	}

	public string EnterName { get => entername; }

	void Start()
	{
		GetComponentFromName<Button>("@NameEditCancel").onClick.AddListener(() =>
		{ 
			SEManager.Play("se102");
			Destroy(gameObject);
		});

		GetComponentFromName<Button>("@NameEditDone").onClick.AddListener(() =>
		{
			entername = GetComponentFromName<InputField>("@TeamNameField").text;
			entername = entername.Trim();
			// Whitespace-only input trims to empty, so it lands here and the field is also
			// cleared.
			if (entername.Length <= 0)
			{
				SEManager.Play("se103");
				PopupManager.Create<PopupOK>("PopupOK").Init("チーム名は入力必須です。");
				SetDefaultName(string.Empty);
				return;
			}

			if (entername.Length > 10)
			{
				SEManager.Play("se103");
				PopupManager.Create<PopupOK>("PopupOK").Init("チーム名は11文字以上設定できません。");
				return;
			}

			// EnterName already holds the accepted name here; this handler does not close the
			// popup.
			doneAction();
		});
	}

	public void SetDoneCallBack(System.Action action)
	{
		doneAction = action;
	}

	public void SetDefaultName(string name)
	{
		GetComponentFromName<InputField>("@TeamNameField").text = name;
	}
}
