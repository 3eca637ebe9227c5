/*
 * Shows a town button for free agent quests and keeps it in step with QuestData by polling. Awake
 * hides the icon and wires the tap, and OnEnable starts a loop that rechecks the counts every 0.1
 * seconds. The loop shows the icon while any free agent quest is running or finished, and shows
 * the badge with the finished count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using HERO;
using HERO.Net;

public class AgentButton : UIBase {

	[SerializeField]
	private GameObject parentNode;

	private GameObject m_badgeObject;

	void  Awake()
	{
		Visible = false;

		m_badgeObject = GetComponentFromName<Transform>("@badge",true).gameObject;

		GetComponentFromName<Button>("icon", true).onClick.AddListener (()=> {

			SEManager.Play("se101");
			// With at least one running quest, the dispatch list opens. Otherwise it goes to
			// SceneLoader_Result, even when only finished quests remain.
			if (QuestData.GetRuntimeFreeAgentQuestDataCount() > 0)
			{

				var obj = InstantiatePrefab(parentNode, "Town_FreeQuestList_Dispatch");
				obj.GetComponent<TownFreeQuestListDispatch>().Init();
			}
			else
			{
				SceneLoader_Result.Load(21, 1);
			}

		});
		
	}

	void OnEnable()
	{
		StartCoroutine (UpdateIcon_IE());
	}

	/// <summary>
	/// Unity stops this coroutine when the object is deactivated. OnEnable starts a fresh one on
	/// reactivation, so only one loop runs at a time.
	/// </summary>
	IEnumerator UpdateIcon_IE() {

		while (true) {
      int agentFinishCount = QuestData.GetFinishFreeAgentQuestDataCount();
      int agentRunCount = QuestData.GetRuntimeFreeAgentQuestDataCount();
      if (agentFinishCount > 0) {

        m_badgeObject.gameObject.SetActive(true);
        m_badgeObject.transform.Find("@text").GetComponent<Text>().text = agentFinishCount.ToString();
      }else{

        m_badgeObject.gameObject.SetActive(false);
      }

      // For example, 0 running and 2 finished shows the icon with badge "2". With 0 of each, the
      // icon is hidden.
      if (agentRunCount > 0 || agentFinishCount >0){
        Visible = true;
      }else{
        Visible = false;
      }
			yield return new WaitForSeconds (0.1f);
		}
	}

	public bool Enable {

		get {
			// Toggles the whole object, which also stops or restarts the polling loop.
			return this.gameObject.GetActive ();
		}
		set
		{
			this.gameObject.SetActive (value);
		}
	}

	bool Visible {

		get{
			// Toggles only the "icon" child, so the object stays active and polling continues
			// while the icon is hidden.
			return GetComponentFromName<Transform> ("icon", true).gameObject.GetActive ();
		}
		set
		{
			GetComponentFromName<Transform> ("icon", true).gameObject.SetActive (value);
		}
	}
}
