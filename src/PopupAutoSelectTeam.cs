/*
 * Builds a team automatically from the player's models and energy items, then hands the result
 * back as ReqTeamBuild.Equip entries. Init wires up the attribute toggles and the cancel and done
 * buttons. The done button runs SetActiveToggles, SelectCharacters and SetEquipData in that order,
 * because each step reads a field the one before it sets: first activeAttr, then m_characters. It
 * then opens a PopupAutoSelectTeamResult with m_equips, and that popup's callback passes the same
 * array on to the caller's action.
 */
using HERO;
using HERO.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopupAutoSelectTeam : UIBase
{
    private ToggleGroup attrGroup;
    private int activeAttr;
    /// <summary>
    /// Built by SetEquipData with one entry per picked slot, then passed both to the result popup
    /// and to the callback.
    /// </summary>
    private ReqTeamBuild.Equip[] m_equips;
    private List<AutoSelectCharacter> m_characters;
    /// <summary>
    /// Number of characters to pick and the length of m_equips: 3 when editType is 1, otherwise 1.
    /// </summary>
    private int m_modelCount = 3;
    private Action<ReqTeamBuild.Equip[]> callback;

    public void Init(int editType, Action<ReqTeamBuild.Equip[]> action)
    {
        if (editType == 1)
        {
            this.m_modelCount = 3;
        }
        else
        {
            this.m_modelCount = 1;
        }
        this.callback = action;
        this.attrGroup = base.GetComponentFromName<ToggleGroup>("@Genus_Set");
        // Only children that have a Toggle and no EventTrigger yet get a click-sound trigger, so a
        // child that already has one is skipped rather than given a second sound.
        IEnumerator enumerator = this.attrGroup.transform.Find("@Filters").transform.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                Transform transform = (Transform) enumerator.Current;
                if ((transform.GetComponent<Toggle>() != null) && (transform.GetComponent<EventTrigger>() == null))
                {
                    EventTrigger trigger = transform.GetComponent<Toggle>().gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry item = new EventTrigger.Entry {
                        eventID = EventTriggerType.PointerClick
                    };
                    item.callback.RemoveAllListeners();
                    item.callback.AddListener(delegate (BaseEventData data) {
                        SEManager.Play("se101");
                    });
                    trigger.triggers.Add(item);
                }
            }
        }
        finally
        {
            IDisposable disposable = enumerator as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        // Cancel destroys the popup without invoking the callback.
        this.GetComponentFromName<Button>("@AutoSelectCancel1").onClick.AddListener(delegate {
            SEManager.Play("se102");
            UnityEngine.Object.Destroy(this.gameObject);
        });
        // If no models exist, m_characters is empty and SetEquipData leaves m_equips as it was
        // before this press.
        this.GetComponentFromName<ButtonEx>("@AutoSelectDone1").AddOnClickAction(delegate {
            SEManager.Play("se101");
            this.SetActiveToggles();
            this.SelectCharacters();
            this.SetEquipData();
            UnityEngine.GameObject obj2 = UnityEngine.Object.Instantiate(this.GetObject("PopupAutoSelectTeamResult") as UnityEngine.GameObject, base.transform);
            obj2.GetComponent<PopupAutoSelectTeamResult>().Init(this.m_equips, delegate {
                this.callback(this.m_equips);
            });
        }, 0);
    }

    /// <summary>
    /// The list is copied before sorting, so HERONetwork's own EnergyList is not reordered. Sorting
    /// is by rarity descending, then level descending.
    /// </summary>
    private List<EnergyData> GetEnergyList(int attr = 0)
    {
        List<EnergyData> list = new List<EnergyData>(HERONetwork.EnergyInfo.EnergyList);
        if (attr == 0)
        {
            list.Sort(delegate (EnergyData a, EnergyData b) {
                int num = b.Rarity - a.Rarity;
                if (num == 0)
                {
                    return b.Level - a.Level;
                }
                return num;
            });
            return list;
        }
        // With an attribute chosen, matching items come first even when they are weaker. For
        // example, with attr 2, an item of attr 2 and rarity 3 is placed ahead of an item of attr
        // 1 and rarity 5.
        List<EnergyData> list2 = list.FindAll(i => i.Attr == attr);
        List<EnergyData> list3 = list.FindAll(i => i.Attr != attr);
        list2.Sort(delegate (EnergyData a, EnergyData b) {
            int num = b.Rarity - a.Rarity;
            if (num == 0)
            {
                return b.Level - a.Level;
            }
            return num;
        });
        list3.Sort(delegate (EnergyData a, EnergyData b) {
            int num = b.Rarity - a.Rarity;
            if (num == 0)
            {
                return b.Level - a.Level;
            }
            return num;
        });
        list2.AddRange(list3);
        return list2;
    }

    private void SelectCharacters()
    {
        List<ModelData> modelList = new List<ModelData>(HERONetwork.ModelInfo.ModelList);
        // Highest rarity first; equal rarity falls back to the lower ModelID.
        modelList.Sort(delegate (ModelData a, ModelData b) {
            int num = b.Rarity - a.Rarity;
            if (num == 0)
            {
                return a.ModelID - b.ModelID;
            }
            return num;
        });
        this.m_characters = new List<AutoSelectCharacter>();
        for (int i = 0; i < modelList.Count; i++)
        {
            AutoSelectCharacter save = new AutoSelectCharacter(this.activeAttr);
            // Only the first model seen for each CharacterCN is kept, so the highest-rarity one
            // represents that character. Later duplicates are skipped, although a fresh
            // AutoSelectCharacter is still constructed for them.
            if (this.m_characters.Find(j => j.charCN == modelList[i].CharacterCN) == null)
            {
                save.modelID = modelList[i].ModelID;
                save.charCN = modelList[i].CharacterCN;
                save.ModelData = modelList[i];
                save.equip_max = modelList[i].EquipMax;
                this.m_characters.Add(save);
            }
            // The count is checked after every model, so the loop stops as soon as m_modelCount
            // distinct characters exist. With fewer distinct characters, fewer are picked.
            if (this.m_characters.Count >= this.m_modelCount)
            {
                break;
            }
        }
        // Items no character took go here, in GetEnergyList order. Skill items pushed out by a
        // kind 3 item are appended at the moment they are pushed out.
        List<EnergyData> list2 = new List<EnergyData>();
        foreach (EnergyData data2 in this.GetEnergyList(this.activeAttr))
        {
            bool flag = false;
            for (int j = 0; (j < this.m_characters.Count) && !flag; j++)
            {
                // The loop stops once a character takes the item, so each item goes to at most
                // one character.
                if (data2.SkillData.IsValidSkill(this.m_characters[j].ModelData))
                {
                    // Kinds other than 2, 7 and 3 are never placed, so they always fall through to
                    // the leftover list.
                    switch (data2.SkillData.Kind)
                    {
                        case 2:
                            // Skill items share a cap of 3 with special items, so a character that
                            // already holds 3 specials takes no skill items at all.
                            if ((this.m_characters[j].specialEnergies.Count + this.m_characters[j].skillEnergies.Count) < 3)
                            {
                                this.m_characters[j].skillEnergies.Add(data2);
                                flag = true;
                            }
                            break;

                        case 7:
                            if (this.m_characters[j].passiveEnergies.Count < this.m_characters[j].equip_max)
                            {
                                this.m_characters[j].passiveEnergies.Add(data2);
                                flag = true;
                            }
                            break;

                        // A character with 3 specials refuses the item and releases all its skill
                        // items into the leftovers. For example, with 3 specials and 1 skill, that
                        // skill moves to list2 and this item is offered to the next character.
                        case 3:
                            if (this.m_characters[j].specialEnergies.Count >= 3)
                            {
                                if (this.m_characters[j].skillEnergies.Count > 0)
                                {
                                    list2.AddRange(this.m_characters[j].skillEnergies);
                                    this.m_characters[j].skillEnergies.Clear();
                                }
                                break;
                            }
                            this.m_characters[j].specialEnergies.Add(data2);
                            flag = true;
                            break;
                    }
                }
            }
            if (!flag)
            {
                list2.Add(data2);
            }
        }
        // Ten round-robin rounds, each giving every character at most one item, so equipEnergies
        // holds at most ten entries. Each step weighs the head of the character's passive list
        // against the head of the shared leftovers.
        for (int i = 0; i < 10; i++)
        {
            foreach (AutoSelectCharacter character in this.m_characters)
            {
                // Once the leftovers run out, passive items are drained one per round. A character
                // whose lists are both empty gains nothing.
                if (list2.Count == 0)
                {
                    if (character.passiveEnergies.Count > 0)
                    {
                        character.equipEnergies.Add(character.passiveEnergies[0]);
                        character.passiveEnergies.RemoveAt(0);
                    }
                    continue;
                }
                if (this.activeAttr == 0)
                {
                    // The passive item wins only if the leftover is no better in both rarity and
                    // level. For example, passive R4 L10 against leftover R5 L1 takes the
                    // leftover, while a leftover of R4 L10 keeps the passive.
                    if (((character.passiveEnergies.Count > 0) && (list2[0].Rarity <= character.passiveEnergies[0].Rarity)) && (list2[0].Level <= character.passiveEnergies[0].Level))
                    {
                        character.equipEnergies.Add(character.passiveEnergies[0]);
                        character.passiveEnergies.RemoveAt(0);
                        continue;
                    }
                    character.equipEnergies.Add(list2[0]);
                    list2.RemoveAt(0);
                    continue;
                }
                // A matching leftover beats the passive item unless the passive item also matches
                // and is at least as good in both rarity and level.
                if (list2[0].Attr == this.activeAttr)
                {
                    if (((character.passiveEnergies.Count > 0) && (character.passiveEnergies[0].Attr == this.activeAttr)) && ((list2[0].Rarity <= character.passiveEnergies[0].Rarity) && (list2[0].Level <= character.passiveEnergies[0].Level)))
                    {
                        character.equipEnergies.Add(character.passiveEnergies[0]);
                        character.passiveEnergies.RemoveAt(0);
                    }
                    else
                    {
                        character.equipEnergies.Add(list2[0]);
                        list2.RemoveAt(0);
                    }
                    continue;
                }
                // A non-matching leftover always loses to a matching passive item; otherwise the
                // plain rarity and level comparison applies.
                if ((character.passiveEnergies.Count > 0) && (character.passiveEnergies[0].Attr == this.activeAttr))
                {
                    character.equipEnergies.Add(character.passiveEnergies[0]);
                    character.passiveEnergies.RemoveAt(0);
                    continue;
                }
                if (((character.passiveEnergies.Count > 0) && (list2[0].Rarity <= character.passiveEnergies[0].Rarity)) && (list2[0].Level <= character.passiveEnergies[0].Level))
                {
                    character.equipEnergies.Add(character.passiveEnergies[0]);
                    character.passiveEnergies.RemoveAt(0);
                }
                else
                {
                    character.equipEnergies.Add(list2[0]);
                    list2.RemoveAt(0);
                }
            }
        }
        // Final slots are filled with specials then skills (at most 3 together), followed by the
        // equip items. Passive items never moved into equipEnergies are not placed.
        foreach (AutoSelectCharacter character2 in this.m_characters)
        {
            List<EnergyData> list3 = new List<EnergyData>();
            character2.specialEnergies.AddRange(character2.skillEnergies);
            if (character2.specialEnergies.Count > 3)
            {
                for (int j = 0; j < 3; j++)
                {
                    list3.Add(character2.specialEnergies[j]);
                }
            }
            else
            {
                list3.AddRange(character2.specialEnergies);
            }
            list3.AddRange(character2.equipEnergies);
            if (character2.equip_max == 0)
            {
                character2.equip_max = character2.ModelData.EquipMax;
            }
            // Slots are filled from index 0 up to equip_max, and extra items are dropped. Slots
            // from equip_max to 9 stay null, with energy ID 0.
            for (int k = 0; k < 10; k++)
            {
                if (list3.Count == 0)
                {
                    break;
                }
                if (k < character2.equip_max)
                {
                    character2.energies[k] = list3[0];
                    character2.energyIDs[k] = list3[0].EnergyID;
                    list3.RemoveAt(0);
                }
            }
        }
    }

    private void SetActiveToggles()
    {
        this.activeAttr = 0;
        // Checks @Attr_01 to @Attr_05, with "d2" padding 3 to "03". The highest-numbered toggle
        // that is on wins, and 0 means no attribute preference.
        for (int i = 1; i <= 5; i++)
        {
            if (base.GetComponentFromName<Toggle>("@Attr_" + i.ToString("d2")).isOn)
            {
                this.activeAttr = i;
            }
        }
    }

    private void SetEquipData()
    {
        // With no characters, m_equips is not rebuilt.
        if (this.m_characters.Count != 0)
        {
            // Every slot starts as model 0 with a cleared energy list, so unfilled positions are
            // still sent. For example, with m_modelCount 3 and 2 characters, position 3 stays
            // model 0.
            this.m_equips = new ReqTeamBuild.Equip[this.m_modelCount];
            for (int i = 0; i < this.m_modelCount; i++)
            {
                ReqTeamBuild.Equip equip = new ReqTeamBuild.Equip();
                equip.model_id = 0;
                equip.position = i + 1;
                equip.attr = 0;
                equip.ClearEnergy();
                this.m_equips[i] = equip;
            }
            int num2 = (this.m_modelCount >= this.m_characters.Count) ? this.m_characters.Count : this.m_modelCount;
            for (int j = 0; j < num2; j++)
            {
                this.m_equips[j].model_id = this.m_characters[j].modelID;
                this.m_equips[j].position = j + 1;
                // Attr is computed from the character's final energy slots by GetAttr, not taken
                // from the toggle directly.
                this.m_equips[j].attr = this.m_characters[j].Attr;
                for (int m = 0; m < 10; m++)
                {
                    // All ten IDs are copied, and empty slots carry 0.
                    this.m_equips[j].SetEnergyID(m, this.m_characters[j].energyIDs[m]);
                }
            }
        }
    }

    /// <summary>
    /// Working state for one picked character: sorted item lists first, then the ten final slots in
    /// energies and energyIDs, which are kept in step index by index.
    /// </summary>
    private class AutoSelectCharacter
    {
        private int activeAttr;

        public AutoSelectCharacter(int attr)
        {
            this.energies = new EnergyData[10];
            this.energyIDs = new int[10];
            this.specialEnergies = new List<EnergyData>();
            this.skillEnergies = new List<EnergyData>();
            this.passiveEnergies = new List<EnergyData>();
            this.equipEnergies = new List<EnergyData>();
            this.Attr = attr;
        }

        /// <summary>
        /// Counts attributes among the filled slots. No filled slots gives 0. If the preferred
        /// attribute appears at all, it wins. Otherwise the most frequent attribute wins, and
        /// because the comparison is strict, a tie keeps the key reached first. For example, slots
        /// with attributes 1, 1, 2 and preference 3 give 1.
        /// </summary>
        private int GetAttr()
        {
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            foreach (EnergyData data in this.energies)
            {
                if (data != null)
                {
                    if (dictionary.ContainsKey(data.Attr))
                    {
                        dictionary[data.Attr] = dictionary[data.Attr] + 1;
                    }
                    else
                    {
                        dictionary[data.Attr] = 1;
                    }
                }
            }
            if (dictionary.Count == 0)
            {
                return 0;
            }
            if (dictionary.ContainsKey(this.activeAttr))
            {
                return this.activeAttr;
            }
            int num = 0;
            int num2 = 0;
            foreach (KeyValuePair<int, int> pair in dictionary)
            {
                if (pair.Value > num2)
                {
                    num2 = pair.Value;
                    num = pair.Key;
                }
            }
            return num;
        }

        public int charCN { get; set; }

        public int modelID { get; set; }

        public int equip_max { get; set; }

        public EnergyData[] energies { get; set; }

        public int[] energyIDs { get; set; }

        public ModelData ModelData { get; set; }

        public List<EnergyData> specialEnergies { get; set; }

        public List<EnergyData> skillEnergies { get; set; }

        public List<EnergyData> passiveEnergies { get; set; }

        public List<EnergyData> equipEnergies { get; set; }

        /// <summary>
        /// The getter recomputes from energies on every read, while the private setter, used only
        /// by the constructor, stores the preferred attribute.
        /// </summary>
        public int Attr
        {
            get
            {
                return this.GetAttr();
            }
            private set
            {
                this.activeAttr = value;
            }
        }
    }
}
