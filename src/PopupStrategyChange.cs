/*
 * Lets the player pick one of six tactics for each of up to three team positions, and saves the
 * choices on Yes. Init wraps each "@CharacterNN" object in a UIBase and hides positions with no
 * character data. For the others it turns on the toggle matching the current Tactics. DidTapYes
 * reads the toggles back, writes Tactics and the saved config, then clears the No callback. Awake
 * stores the instance in the static m_instance, which Close acts on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupStrategyChange : UIBase
{
    /// <summary>
    /// Set in Awake, so a newer popup overwrites it. Close destroys whichever instance it points
    /// to.
    /// </summary>
    public static PopupStrategyChange m_instance;

    private System.Action m_didTapYes;
    private System.Action m_didTapNo;

    /// <summary>
    /// Keyed by team position 1 to 3, so DidTapYes finds the same menu objects Init built.
    /// </summary>
    private Dictionary<int, UIBase> m_characterUIList;

    /// <summary>
    /// Runs the No callback and destroys the popup. OnDisable also calls it; the No callback is
    /// cleared once it has run or Yes was chosen, so it runs at most once.
    /// </summary>
    public static void Close()
    {
        if (m_instance == null) return;

        if (m_instance.m_didTapNo != null)
        {
            m_instance.m_didTapNo();
            m_instance.m_didTapNo = null;
        }

        Destroy(m_instance.gameObject);
    }

    public void Init(
        System.Action didTapYes = null,
        System.Action didTapNo = null
    )
    {
        m_didTapYes = didTapYes;
        m_didTapNo = didTapNo;

        m_characterUIList = new Dictionary<int, UIBase>();

        for (int i = 1; i <= 3; i++)
        {
            // Format d2 pads the position, so position 1 maps to "@Character01".
            UIBase menu = GetComponentFromName<Transform>("@Character" + i.ToString("d2"), true).gameObject.AddComponent<UIBase>();
            m_characterUIList[i] = menu;

            SyncData_Character characterData = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
            if (characterData == null)
            {
                menu.gameObject.SetActive(false);
            }
            else
            {
                var disp = InstantiatePrefab(menu.GetComponentFromName<Transform>("CommonChara_in", true).gameObject , "CommonChara");
                CommonCharacterIcon cc = disp.GetComponent<CommonCharacterIcon>();
                cc.Init(characterData);
                // Toggle names are two-digit tactic numbers, so Tactics 4 turns on toggle "04".
                menu.GetComponentFromName<Toggle>(characterData.Tactics.ToString("d2"), true).isOn = true;
            }

            for (int bb = 1; bb <= 6; bb++)
            {
                Toggle toggle = menu.GetComponentFromName<Toggle>(bb.ToString("d2"), true);
                if (toggle == null) continue;
                toggle.onValueChanged.AddListener(
                    (isOn) =>
                    {
                        // onValueChanged also fires for a toggle switching off. Only the one
                        // turning on plays the sound, so each switch plays it once.
                        if (toggle.isOn == false) return;

                        SEManager.Play("se101");
                    }
                );
            }
        }

        GetComponentFromName<Button>("@YesButton", true).onClick.AddListener(() => { DidTapYes(); });
        GetComponentFromName<Button>("@NoButton", true).onClick.AddListener(() => { DidTapNo(); });
    }

    private void DidTapYes()
    {
        if (m_didTapYes != null)
        {
            m_didTapYes();
        }

        SEManager.Play("se101");

        for (int i = 1; i <= 3; i++)
        {
            SyncData_Character characterData = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
            if (characterData == null) continue;

            UIBase menu = m_characterUIList[i];
            // If several toggles are on, the last one wins because j rises to 6. If none is on,
            // Tactics keeps its old value.
            for (int j = 1; j <= 6; j++)
            {
                if (menu.GetComponentFromName<Toggle>(j.ToString("d2"), true).isOn == false) continue;

                characterData.Tactics = j;
            }

            LocalSaveDataManager.ConfigData.SetStrategy(i, (int)characterData.Tactics);
        }

        // Clearing before Destroy means the Close run by OnDisable finds no No callback to fire
        // after Yes.
        m_didTapNo = null;
        Destroy(gameObject);
    }

    private void DidTapNo()
    {
        if (m_didTapNo != null)
        {
            m_didTapNo();
        }

        SEManager.Play("se102");

        // Cleared here too, so the Close run by OnDisable does not call it a second time.
        m_didTapNo = null;
        Destroy(gameObject);
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDisable()
    {
        Close();
    }
}
