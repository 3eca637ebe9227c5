/*
 * Drives one slot of a deck view. It records the slot position, wires optional tap callbacks to
 * the slot's buttons, and switches the slot between an empty look and a filled look for a
 * character. Init wires a button only when its callback is given, replacing any earlier listeners.
 * SetCharacter then decides which buttons are visible and whether the slot itself can be tapped.
 * Event bonus badges are drawn into the @EventSpecial_in container through the base class.
 */
using HERO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeckCharacterInfo : EventBonusViewBase
{
    public int Position { get; private set; }

    public CharacterData CharacterData { get; private set; }

    /// <summary>
    /// When false, taps on the slot itself are ignored. The change, energy and genus buttons don't
    /// check it.
    /// </summary>
    public bool m_changeable;
    
    public void Init(int position, Action<DeckCharacterInfo> onTapThis = null ,Action<DeckCharacterInfo> onTapChange = null, Action<DeckCharacterInfo> onTapEnergy = null, Action<DeckCharacterInfo> onTapChangeGenus = null)
    {
        Position = position;
        m_changeable = true;

        if (onTapThis != null)
        {
            var btn = GetComponent<Button>();
            if (btn != null)
            {
                // Removing old listeners first means a repeat Init replaces the callback instead
                // of firing both.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => {
                    if (m_changeable) 
                        onTapThis(this);
                });
            }
        }

        // Both change buttons get the same callback. SetCharacter shows BtnChange01 on an empty
        // slot and BtnChange02 on a filled one.
        if (onTapChange != null)
        {
            var btn = GetComponentFromName<Button>("BtnChange01");
            if(btn != null)
            {
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => {
                    onTapChange(this);
                });
            }
            btn = GetComponentFromName<Button>("BtnChange02");
            if(btn != null)
            {
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => {
                    onTapChange(this);
                });
            }
        }

        if (onTapEnergy != null)
        {
            ButtonEx btn = GetComponentFromName<ButtonEx>("@Energy");
            if (btn != null)
            {
                btn.RemoveAllOnClickAction();
                btn.AddOnClickAction(() => {
                    onTapEnergy(this);
                });
            }
        }

        if (onTapChangeGenus != null)
        {
            ButtonEx btn = GetComponentFromName<ButtonEx>("@ChangeGenus");
            if (btn != null)
            {
                btn.RemoveAllOnClickAction();
                btn.AddOnClickAction(() => {
                    onTapChangeGenus(this);
                });
            }
        }
    }

    public void SetActiveRelationBtn(bool active)
    { 
    }

    /// <summary>
    /// Changes interactable only; visibility stays as SetCharacter left it.
    /// </summary>
    public void SetActiveChangeBtn(bool active)
    {
        Button btn = GetComponentFromName<Button>("BtnChange01");
        if (btn)
        {
            btn.interactable = active;
        }
        btn = GetComponentFromName<Button>("BtnChange02");
        if (btn)
        {
            btn.interactable = active;
        }
    }

    public void SetCharacter(CharacterData characterData, bool changeable)
    {
        m_changeable = changeable;

        var commonChara = GetComponent<CharacterIcon>();

        // Empty slot: only BtnChange01 can appear, and only when changeable. The icon is hidden
        // only when not changeable, rarity is cleared and the slot button is disabled.
        if (characterData == null)
        {
            GetComponentFromName<Transform>("BtnChange02").gameObject.SetActive(false);
            GetComponentFromName<Transform>("@Energy").gameObject.SetActive(false);
            GetComponentFromName<Transform>("@ChangeGenus").gameObject.SetActive(false);
            SetActiveRelationBtn(false);
            GetComponentFromName<Transform>("BtnChange01").gameObject.SetActive(changeable);

            if (changeable == false)
            {
                commonChara.HideIcon();
            }

            GetComponentFromName<Transform>("mask").gameObject.SetActive(false);
            SetRarity(0);

            GetComponent<Button>().enabled = false;
        }
        else
        {
            // Filled slot: the icon loads with the character's attribute, rarity items match the
            // character, BtnChange02 takes the place of BtnChange01, and the slot button is
            // enabled.
            commonChara.LoadIcon(characterData.IconAssetPath, (int)characterData.Attr);
            GetComponentFromName<Transform>("mask").gameObject.SetActive(true);
            SetRarity(characterData.Rarity);
            GetComponentFromName<Transform>("BtnChange01").gameObject.SetActive(false);
            GetComponentFromName<Transform>("BtnChange02").gameObject.SetActive(changeable);
            GetComponentFromName<Transform>("@Energy").gameObject.SetActive(true);
            GetComponentFromName<Transform>("@ChangeGenus").gameObject.SetActive(true);
            SetActiveRelationBtn(true);

            GetComponent<Button>().enabled = true;
        }

        // Stored after the view is updated; null marks the slot as empty.
        CharacterData = characterData;
    }

    public void SetRarity(int rarity)
    {
        // Rebuilds the rarity row: existing children are destroyed, then one listitem_Rarity is
        // added per rarity point. For example, 3 gives three items, and 0 or less leaves none.
        foreach(Transform tr in GetComponentFromName<HorizontalLayoutGroup>("@Rarity").transform){
            Destroy(tr.gameObject);
        }
        for (int i = 0; i < rarity; i++)
        {
            var temp = Instantiate(GetObject("listitem_Rarity") as GameObject, GetComponentFromName<HorizontalLayoutGroup>("@Rarity").transform);
        }
    }

    public IEnumerator UpdateEventBonus_IE(Dictionary<EventBonusType, int> bonusRateDic)
    {
        // Uses the slot's @EventSpecial_in container as the parent for the base class's drawing.
        var parent = GetComponentFromName<Transform>("@EventSpecial_in");

        yield return UpdateEventBonus_IE(bonusRateDic, parent);
    }

    public void DestroyEventBonus()
    {
        // Clears every badge under the same container that UpdateEventBonus_IE fills.
        var parent = GetComponentFromName<Transform>("@EventSpecial_in");
        foreach (Transform tr in parent) {
            UnityEngine.Object.Destroy(tr.gameObject);
        }
    }
}
