/*
 * Shows the automatic selection for review before it is applied. Init loads the rarity master rows
 * for the character's model and wires the cancel and done buttons: cancel destroys only this
 * popup, and done plays a sound and runs the supplied action. SetSelectionData then fills the
 * character panel and ten energy slots. Each slot starts as a locked frame labelled with the
 * rarity that opens it, slots within EquipMax switch to an empty frame, and slots named in the
 * energies map receive a new icon.
 */
using System;
using System.Collections.Generic;

using HERO;
using HERO.Net;
using HERO.Net.Master;

using UnityEngine;
using UnityEngine.UI;

public class PopupAutoSelectEnergyResult : UIBase
{
    /// <summary>
    /// GetEquipRarity walks these rows in their stored order, so that order decides which rarity is
    /// shown for each slot.
    /// </summary>
    private List<MstModel.ModelRarity> m_mstModelRarity;

    private CharacterData m_characterData;

    private int m_attr;

    public void Init(CharacterData characterData, Dictionary<int, EnergyData> energies, int attr, Action action)
    {
        m_characterData = characterData;
        m_attr = attr;
        m_mstModelRarity = MasterDataManager.Master.m_model.GetAllRarityDataFromCN(m_characterData.ModelData.ModelCN);

        GetComponentFromName<Button>("@AutoSelectCancel2", true).onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            Destroy(gameObject);
        });

        // Done does not destroy this popup; the supplied action decides what happens next.
        GetComponentFromName<Button>("@AutoSelectDone2", true).onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            action();
        });

        SetSelectionData(energies);
    }

    /// <summary>
    /// 選択されたEnergyをセット
    /// </summary>
    /// <param name="energies"></param>
    private void SetSelectionData(Dictionary<int, EnergyData> energies)
    {
        //キャラクター詳細の表示
        GameObject PanelCharacter = GetComponentFromName<RectTransform>("@Chara_01", true).gameObject;
        // Hides labels @01 to @03, then shows only the one that matches the character's Position.
        // For example, position 2 shows @02.
        for (int idx = 1; idx <= 3; idx++)
        {
            AppUtil.FindObjectFromName<Text>(AppUtil.FindObjectFromName<Image>(PanelCharacter, "BG002", true).gameObject, "@" + idx.ToString("d2"), true).gameObject.SetActive(false);
        }
        AppUtil.FindObjectFromName<Text>(AppUtil.FindObjectFromName<Image>(PanelCharacter, "BG002", true).gameObject, "@" + m_characterData.Position.ToString("d2"), true).gameObject.SetActive(true);

        CommonCharacterIcon deckCharacter = AppUtil.FindObjectFromName<CommonCharacterIcon>(PanelCharacter, "CommonChara", true);
        deckCharacter.Init(m_characterData);
        deckCharacter.UpdateAttribute(m_attr);
        GameObject iconBase = AppUtil.FindObjectFromName<CommonCharacterIcon>(PanelCharacter, "CommonChara", true).gameObject;

        iconBase.transform.Find("@Rarity").gameObject.SetActive(true);
        // Star children whose index is at or above Rarity are hidden. For example, Rarity 3 keeps
        // children 0, 1 and 2.
        for (var i = 0; i < iconBase.transform.Find("@Rarity").transform.childCount; i++)
        {
            if (i > (int)m_characterData.Rarity - 1)
            {
                iconBase.transform.Find("@Rarity").transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // 選択されたEnergyをセット
        GameObject parent = AppUtil.FindObjectFromName<RectTransform>(PanelCharacter, "empty_set", true).gameObject;

        //選択欄にRファクターのアイコン等を付加
        for (var equipNo = 1; equipNo <= 10; equipNo++)
        {
            // Every slot first shows as locked with its unlock rarity, then slots up to EquipMax
            // swap to the empty frame.
            GameObject gameObject = AppUtil.FindObjectFromName<Image>(parent, "Energy_" + equipNo.ToString("d2"), true).gameObject;

            //枠の表示
            GameObject unopened = AppUtil.FindObjectFromName<Image>(gameObject, "@Unopened", true).gameObject;
            unopened.SetActive(true);
            AppUtil.FindObjectFromName<RectTransform>(unopened, "@Conditions", true).anchoredPosition = Vector2.zero;
            AppUtil.FindObjectFromName<Text>(unopened, "@Conditions", true).text = "★" + GetEquipRarity(equipNo) + "<size=24>で\n開放 </size>";

            if ( equipNo <= m_characterData.EquipMax )
            {
                AppUtil.FindObjectFromName<Image>(gameObject, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(gameObject, "@EmptyFrame", true).gameObject.SetActive(true);
            }
        }

        // Each key picks its slot object by zero-padded name, so key 4 fills Energy_04. The new
        // icon then hides both the locked frame and the empty frame.
        foreach (var selectInfo in energies)
        {
            GameObject gameObject = AppUtil.FindObjectFromName<Image>(parent, "Energy_" + selectInfo.Key.ToString("d2"), true).gameObject;

            //アイコン等の初期化
            GameObject commonBase = Instantiate(GetObject("CommonIcon") as GameObject, gameObject.transform);
            commonBase.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            commonBase.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            commonBase.name = "@Energy" + selectInfo.Key;
            CommonIcon commonIcon = commonBase.GetComponent<CommonIcon>();

            // A null second argument is passed here, where the selection list passes a click
            // handler.
            commonIcon.Init(selectInfo.Value, null);

            //装備済ロックの追加
            if (selectInfo.Value.Protect == true)
            {
                AppUtil.FindObjectFromName<RectTransform>(commonBase, "@Lock", true).gameObject.SetActive(true);
            }

            AppUtil.FindObjectFromName<Image>(gameObject, "@Unopened", true).gameObject.SetActive(false);
            AppUtil.FindObjectFromName<Image>(gameObject, "@EmptyFrame", true).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 枠開放条件の取得
    /// </summary>
    /// <param name="equip_no"></param>
    /// <returns></returns>
    private int GetEquipRarity(int equip_no)
    {
        // Returns the rarity of the first row whose equip_max reaches this slot, or 0 if no row
        // does. For example, rows (rarity 1, equip_max 4) then (rarity 2, equip_max 6) give slot 5
        // rarity 2.
        foreach (var mstData in m_mstModelRarity)
        {
            if (mstData.equip_max >= equip_no)
            {
                return mstData.rarity;
            }
        }
        return 0;
    }

    /// <summary>
    /// アイコン読み込む
    /// </summary>
    /// <param name="path"></param>
    /// <param name="target"></param>
    private void LoadIcon(string path, RawImage target)
    {
        AssetBundleManager.GetAssetAsync(path, (asset, error) =>
        {
            // Unity's overloaded equality makes a destroyed popup compare equal to null, so a load
            // that finishes after the popup has closed does nothing.
            if (this == null)
            {
                return;
            }

            // On error the target's texture is left as it was.
            if (error == true)
            {
                return;
            }

            target.texture = asset as Texture;
        });
    }
}
