/*
 * Shows a popup with three groups of toggles, found under "@Filters", "@Filters_Equip" and
 * "@Filters_rare", and uses them to edit the filter, equip and rarity sets held by
 * SortFilterManager.SharedInstance. Start wires the cancel, OK and clear buttons, then loads the
 * manager's current sets into the toggles through SetInitToggles. OK reads the toggles back
 * through SetActiveToggles, hands the sets to the manager and runs the done callback. Cancel runs
 * the optional cancel callback and destroys the popup without writing anything. In each group an
 * "all" toggle and the specific toggles exclude each other, and the shared isToggleMute flag stops
 * listeners from reacting to changes the code makes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FilterPopup : UIBase
{
    /// <summary>
    /// While true, every toggle listener below does nothing: no sound and no cascade. The code sets
    /// it around each change it makes to isOn, so that clearing one toggle from inside a listener
    /// does not re-enter the exclusion logic.
    /// </summary>
    private bool isToggleMute = false;

    public FilterPopup()
    {
    }

    void Start()
    {
        // Cancel leaves the manager's sets untouched, because only the OK path calls
        // SetActiveToggles, and then removes the popup.
        this.GetComponentFromName<Button>("@FilterCancel", true).onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            if (cancelCallBack != null)
            {
                cancelCallBack();
            }
            Destroy(gameObject);
        });

        // The toggle states are committed to the manager before doneCallBack runs, so the callback
        // sees the new sets. The popup is not destroyed here, and doneCallBack has no null check,
        // so SetCallBack must be called first or this throws.
        this.GetComponentFromName<Button>("@FilterOk", true).onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            SetActiveToggles();
            doneCallBack();
        });

        // Passing empty sets makes SetInitToggles clear every toggle and then fall back to the
        // three "all" toggles. Nothing reaches the manager until OK is pressed.
        this.GetComponentFromName<Button>("@FilterClear", true).onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            HashSet<SortFilterManager.Filter> filters = new HashSet<SortFilterManager.Filter>();
            HashSet<SortFilterManager.FilterRarity> rarities = new HashSet<SortFilterManager.FilterRarity>();
            HashSet<SortFilterManager.FilterEquip> equips = new HashSet<SortFilterManager.FilterEquip>();
            SetInitToggles(filters, rarities, equips);
        });

        // Builds the initial toggle state and attaches the group listeners, which the button
        // listeners above do not depend on.
        SetInitToggles(SortFilterManager.SharedInstance.ActiveFilters, SortFilterManager.SharedInstance.ActiveRarities, SortFilterManager.SharedInstance.ActiveEquips);
    }

    System.Action doneCallBack = null;
    System.Action cancelCallBack = null;
    /// <summary>
    /// Stores the OK and optional cancel actions. Calling it again replaces both, so a later call
    /// without a cancel action clears the earlier one.
    /// </summary>
    public void SetCallBack(Action action, Action cancel = null)
    {
        doneCallBack = action;
        cancelCallBack = cancel;
    }

    /// <summary>
    /// Works in three phases: it resets each group and attaches listeners, then turns on the
    /// toggles named after the values in the sets, then turns on a group's "all" toggle if nothing
    /// in that group is on. The mute flag is held for the whole run and released at the end.
    /// Because each toggle's runtime listeners are removed before new ones are added, repeated
    /// calls such as from Clear do not stack handlers.
    /// </summary>
    public void SetInitToggles(HashSet<SortFilterManager.Filter> filters, HashSet<SortFilterManager.FilterRarity> rarities, HashSet<SortFilterManager.FilterEquip> equips)
    {
        isToggleMute = true;

        // Every child of the group container is assumed to carry a Toggle, since GetComponent is
        // dereferenced without a check.
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters", true).transform)
        {
            // Turning the toggle off while muted means any listener still attached from a previous
            // call returns without acting.
            t.GetComponent<Toggle>().isOn = false;
            t.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();

            if (t.name == "ALL")
            {
                // When "ALL" is turned on, it clears the five named specific toggles. When the
                // user turns it off, it turns itself back on, so the group can leave the "all"
                // state only by picking a specific toggle.
                t.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                    if (isOn && !isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;

                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "POWER", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "SPEED", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "TECHNIQUE", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "PEACE", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "CHAOS", true).isOn = false;

                        isToggleMute = false;
                    }
                    else if (!isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "ALL", true).isOn = true;
                        isToggleMute = false;
                    }
                });
            } else
            {
                // When a specific toggle is turned on, it clears "ALL". When it is turned off, it
                // counts the toggles still on in the group and restores "ALL" if none remain. For
                // example, with only POWER on, unchecking POWER gives a count of 0 and "ALL" comes
                // back on; with POWER and SPEED on, unchecking POWER gives a count of 1 and
                // nothing else changes.
                t.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                    if (isOn && !isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "ALL", true).isOn = false;
                        isToggleMute = false;
                    }
                    else if(!isToggleMute)
                    {
                        SEManager.Play("se101");

                        int onCount = 0;
                        // The count covers every child, "ALL" included, but "ALL" is already off
                        // whenever a specific toggle was on.
                        foreach (Transform to in GetComponentFromName<RectTransform>("@Filters", true).transform) {
                            if(to.GetComponent<Toggle>().isOn)
                            {
                                onCount++;
                            }
                        }
                        if(onCount == 0)
                        {
                            isToggleMute = true;
                            AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters", true).gameObject, "ALL", true).isOn = true;
                            isToggleMute = false;
                        }
                    }
                });
            }
        }

        // Same exclusion pattern for the equip group: "EQUIPALL" against "EQUIP" and "NONEQUIP".
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters_Equip", true).transform)
        {
            t.GetComponent<Toggle>().isOn = false;
            t.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();

            if (t.name == "EQUIPALL")
            {
                t.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                    if (isOn && !isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;

                        // Only these two toggles are cleared by name, so a new equip toggle would
                        // also need to be listed here.
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_Equip", true).gameObject, "EQUIP", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_Equip", true).gameObject, "NONEQUIP", true).isOn = false;

                        isToggleMute = false;
                    }
                    else if (!isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_Equip", true).gameObject, "EQUIPALL", true).isOn = true;
                        isToggleMute = false;
                    }
                });
            }
            else
            {
                t.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                    if (isOn && !isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_Equip", true).gameObject, "EQUIPALL", true).isOn = false;
                        isToggleMute = false;
                    }
                    else if (!isToggleMute)
                    {
                        SEManager.Play("se101");

                        int onCount = 0;
                        foreach (Transform to in GetComponentFromName<RectTransform>("@Filters_Equip", true).transform)
                        {
                            if (to.GetComponent<Toggle>().isOn)
                            {
                                onCount++;
                            }
                        }
                        if (onCount == 0)
                        {
                            isToggleMute = true;
                            AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_Equip", true).gameObject, "EQUIPALL", true).isOn = true;
                            isToggleMute = false;
                        }
                    }
                });
            }
        }

        // Same exclusion pattern for the rarity group: "RARITYALL" against "RARITY2" through
        // "RARITY6".
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters_rare", true).transform)
        {
            t.GetComponent<Toggle>().isOn = false;
            t.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();

            if (t.name == "RARITYALL")
            {
                t.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                    if (isOn && !isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;

                        // The cleared toggles are listed by name, so a rarity toggle added to the
                        // group must be added here too.
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITY6", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITY5", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITY4", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITY3", true).isOn = false;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITY2", true).isOn = false;

                        isToggleMute = false;
                    }
                    else if (!isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITYALL", true).isOn = true;
                        isToggleMute = false;
                    }
                });
            }
            else
            {
                t.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                    if (isOn && !isToggleMute)
                    {
                        SEManager.Play("se101");
                        isToggleMute = true;
                        AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITYALL", true).isOn = false;
                        isToggleMute = false;
                    }
                    else if (!isToggleMute)
                    {
                        SEManager.Play("se101");

                        int onCount = 0;
                        foreach (Transform to in GetComponentFromName<RectTransform>("@Filters_rare", true).transform)
                        {
                            if (to.GetComponent<Toggle>().isOn)
                            {
                                onCount++;
                            }
                        }
                        if (onCount == 0)
                        {
                            isToggleMute = true;
                            AppUtil.FindObjectFromName<Toggle>(GetComponentFromName<RectTransform>("@Filters_rare", true).gameObject, "RARITYALL", true).isOn = true;
                            isToggleMute = false;
                        }
                    }
                });
            }
        }

        // Toggles are looked up by the enum value's name across the whole popup, so toggle names
        // must match enum member names and be unique across the three groups. For example,
        // Filter.SPEED turns on the toggle named "SPEED". NONE is skipped because no toggle
        // carries that name.
        foreach (var f in filters)
        {
            if(f != SortFilterManager.Filter.NONE)
            {
                isToggleMute = true;
                GetComponentFromName<Toggle>(f.ToString(), true).isOn = true;
                isToggleMute = false;
            }
        }
        foreach (var f in equips)
        {
            if (f != SortFilterManager.FilterEquip.NONE)
            {
                isToggleMute = true;
                GetComponentFromName<Toggle>(f.ToString(), true).isOn = true;
                isToggleMute = false;
            }
        }
        foreach (var f in rarities)
        {
            if (f != SortFilterManager.FilterRarity.NONE)
            {
                isToggleMute = true;
                GetComponentFromName<Toggle>(f.ToString(), true).isOn = true;
                isToggleMute = false;
            }
        }


        // This is the fallback for a group left with nothing on, for example when the set was
        // empty or held only NONE. With Clear's empty sets, all three "all" toggles end up on.
        bool isAnyOnFilters = false;
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters", true).transform)
        {
            if(t.GetComponent<Toggle>().isOn)
            {
                isAnyOnFilters = true;
                break;
            }
        }
        if(!isAnyOnFilters)
        {
            isToggleMute = true;
            // Relies on Filter.ALL's name matching the "ALL" toggle, just as the listeners above
            // find it by that literal name.
            GetComponentFromName<Toggle>(SortFilterManager.Filter.ALL.ToString(), true).isOn = true;
            isToggleMute = false;
        }


        bool isAnyOnEquips = false;
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters_Equip", true).transform)
        {
            if (t.GetComponent<Toggle>().isOn)
            {
                isAnyOnEquips = true;
                break;
            }
        }
        if (!isAnyOnEquips)
        {
            isToggleMute = true;
            // Relies on FilterEquip.EQUIPALL's name matching the "EQUIPALL" toggle in the equip
            // group.
            GetComponentFromName<Toggle>(SortFilterManager.FilterEquip.EQUIPALL.ToString(), true).isOn = true;
            isToggleMute = false;
        }

        bool isAnyOnRaritys = false;
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters_rare", true).transform)
        {
            if (t.GetComponent<Toggle>().isOn)
            {
                isAnyOnRaritys = true;
                break;
            }
        }
        if (!isAnyOnRaritys)
        {
            isToggleMute = true;
            // Relies on FilterRarity.RARITYALL's name matching the "RARITYALL" toggle in the
            // rarity group.
            GetComponentFromName<Toggle>(SortFilterManager.FilterRarity.RARITYALL.ToString(), true).isOn = true;
            isToggleMute = false;
        }

        // Leaves the listeners live for user input once setup finishes.
        isToggleMute = false;
    }

    /// <summary>
    /// Turns each group's toggles that are on into a set of enum values by parsing the child
    /// object's name, then passes each set to the matching SortFilterManager method. If the "all"
    /// toggle is on, the set holds only that value, for example Filter.ALL, because the listeners
    /// keep it exclusive.
    /// </summary>
    void SetActiveToggles()
    {
        HashSet<SortFilterManager.Filter> actives = new HashSet<SortFilterManager.Filter>();
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters", true).transform)
        {
            if (t.GetComponent<Toggle>().isOn)
            {
                try
                {
                    // Enum.Parse is case-sensitive here and throws when the name is not a member.
                    // The empty catch drops such children, so an unparsable toggle is silently
                    // left out of the set.
                    SortFilterManager.Filter filter = (SortFilterManager.Filter)Enum.Parse(typeof(SortFilterManager.Filter), t.name);
                    actives.Add(filter);
                }
                catch { }
            }
        }
        // The manager receives the filters first, then the equips, then the rarities. doneCallBack
        // runs only after all three.
        SortFilterManager.SharedInstance.CreateActiveFilters(actives);

        HashSet<SortFilterManager.FilterEquip> activesE = new HashSet<SortFilterManager.FilterEquip>();
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters_Equip", true).transform)
        {
            if (t.GetComponent<Toggle>().isOn)
            {
                try
                {
                    SortFilterManager.FilterEquip filter = (SortFilterManager.FilterEquip)Enum.Parse(typeof(SortFilterManager.FilterEquip), t.name);
                    activesE.Add(filter);
                }
                catch { }
            }
        }
        // The equip set goes to the manager the same way as the filters, with unparsable toggle
        // names dropped.
        SortFilterManager.SharedInstance.CreateActiveEquips(activesE);

        HashSet<SortFilterManager.FilterRarity> activesR = new HashSet<SortFilterManager.FilterRarity>();
        foreach (Transform t in GetComponentFromName<RectTransform>("@Filters_rare", true).transform)
        {
            if (t.GetComponent<Toggle>().isOn)
            {
                try
                {
                    SortFilterManager.FilterRarity filter = (SortFilterManager.FilterRarity)Enum.Parse(typeof(SortFilterManager.FilterRarity), t.name);
                    activesR.Add(filter);
                }
                catch { }
            }
        }
        // Rarity is the last of the three sets handed over before the OK handler runs
        // doneCallBack.
        SortFilterManager.SharedInstance.CreateActiveRaritys(activesR);
    }
}
