/*
 * Fills a popup with up to three character cards, built from an array of team equip entries: each
 * card shows a name, an icon, an attribute icon, rarity stars and ten energy slots. Init wires the
 * cancel and confirm buttons and then calls SetSelectionData. SetSelectionData looks up model and
 * energy records by id through HERONetwork. Slots up to the model's EquipMax show an empty frame.
 * Later slots stay closed, with a label whose rarity comes from GetEquipRarity. Filled slots get
 * an instantiated CommonIcon. The character icon loads asynchronously through LoadIcon, so its
 * texture can arrive after the rest of the card is built.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HERO;
using HERO.Net;
using HERO.Net.Master;
using static HERO.Net.Master.MstModel;

public class PopupAutoSelectTeamResult : UIBase {

    public PopupAutoSelectTeamResult()
    {

    }

    /// <summary>
    /// Pass the equip entries to display and the callback to run on confirm. Each call adds
    /// listeners with AddListener rather than replacing them, so calling Init twice on the same
    /// popup makes each button fire its handler twice.
    /// </summary>
    public void Init(ReqTeamBuild.Equip[] equips, Action action)
    {
        // Cancel closes the popup itself by destroying its GameObject, which also stops any
        // pending icon load from writing to it (see LoadIcon).
        GetComponentFromName<Button>("@AutoSelectCancel2", true).onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            UnityEngine.Object.Destroy(gameObject);
        });

        // Confirm only plays a sound and runs the caller's action; it does not destroy the popup,
        // so closing it after confirm is up to that action.
        GetComponentFromName<Button>("@AutoSelectDone2", true).onClick.AddListener(() =>
        {
            SEManager.Play("se101");
            action();
        });

        // Buttons are wired before the cards are filled.
        SetSelectionData(equips);
    }

    /// <summary>
    /// Builds one card per entry with a non-zero model_id, choosing the card by position 1 to 3.
    /// Each energy field then fills its own slot in that card.
    /// </summary>
    private void SetSelectionData(ReqTeamBuild.Equip[] equps)
    {
        // Cards 2 and 3 start hidden and are shown only when an entry targets them. Card 1 is left
        // as the prefab has it, so a team with one member shows a single card.
        GetComponentFromName<RectTransform>("@Chara_02", true).gameObject.SetActive(false);
        GetComponentFromName<RectTransform>("@Chara_03", true).gameObject.SetActive(false);
        foreach (var equp in equps)
        {
            // model_id 0 marks an empty entry; skipping it keeps that card hidden.
            if (equp.model_id == 0)
            {
                continue;
            }

            GameObject target = null;
            // Positions other than 1, 2 or 3 leave target null, and the lookups below need a real
            // target.
            switch (equp.position)
            {
                case 1:
                    target = GetComponentFromName<RectTransform>("@Chara_01", true).gameObject;
                    break;
                case 2:
                    target = GetComponentFromName<RectTransform>("@Chara_02", true).gameObject;
                    GetComponentFromName<RectTransform>("@Chara_02", true).gameObject.SetActive(true);
                    break;
                case 3:
                    target = GetComponentFromName<RectTransform>("@Chara_03", true).gameObject;
                    GetComponentFromName<RectTransform>("@Chara_03", true).gameObject.SetActive(true);
                    break;
                default:
                    break;
            }

            // The model record supplies the name, icon path, rarity, EquipMax and ModelCN used for
            // the rest of this card.
            var mdoelData = HERONetwork.ModelInfo.GetDataFromID(equp.model_id);

            AppUtil.FindObjectFromName<Text>(target, "@Name", true).text = mdoelData.Name;
            LoadIcon(mdoelData.IconAssetPath, AppUtil.FindObjectFromName<RawImage>(target, "@Character", true));
            AppUtil.FindObjectFromName<RawImage>(target, "@IconGenus", true).gameObject.SetActive(true);
            AppUtil.FindObjectFromName<RawImage>(target, "@IconGenus", true).texture = AttributeManager.GetTexture(equp.attr);
            var star = AppUtil.FindObjectFromName<Image>(target, "CommonChara", true).gameObject;

            // Stars are turned off by index, from Rarity onward. For example, Rarity 3 with five
            // star children keeps indices 0 to 2 and hides 3 and 4. Stars are only ever hidden
            // here, never re-enabled.
            star.transform.Find("@Rarity").gameObject.SetActive(true);
            for(int i = 0; i < star.transform.Find("@Rarity").transform.childCount; i++)
            {
                if (i > mdoelData.Rarity - 1)
                {
                    star.transform.Find("@Rarity").transform.GetChild(i).gameObject.SetActive(false);
                }
            }

            var energys = AppUtil.FindObjectFromName<RectTransform>(target, "empty_set", true).gameObject;

            // Slots are named Energy_01 to Energy_10 through the "d2" format, so i = 7 finds
            // Energy_07.
            for (int i = 1; i <= 10; i++)
            {
                GameObject energy = AppUtil.FindObjectFromName<Image>(energys, "Energy_" + i.ToString("d2"), true).gameObject;
                GameObject unopened = AppUtil.FindObjectFromName<Image>(energy, "@Unopened", true).gameObject;
                unopened.SetActive(true);
                // Each slot is first reset to its closed state, with the condition label centred
                // at the zero anchored position.
                AppUtil.FindObjectFromName<RectTransform>(unopened, "@Conditions", true).anchoredPosition = Vector2.zero;
                // The label shows a star followed by the rarity that GetEquipRarity returns for
                // this slot number, then fixed smaller text.
                AppUtil.FindObjectFromName<Text>(unopened, "@Conditions", true).text = "★" + GetEquipRarity(i, mdoelData) + "<size=24>で\n開放 </size>";
                // Slots numbered up to EquipMax swap the closed cover for an empty frame. With
                // EquipMax 4, slots 1 to 4 show frames and slots 5 to 10 stay closed.
                if (i <= mdoelData.EquipMax)
                {
                    AppUtil.FindObjectFromName<Image>(energy, "@Unopened", true).gameObject.SetActive(false);
                    AppUtil.FindObjectFromName<Image>(energy, "@EmptyFrame", true).gameObject.SetActive(true);
                }
            }

            // 各スロットにエナジーを設置
            if (equp.skill_energy_id1 != 0)
            {
                // The three skill energy ids map to slots Energy_01 to Energy_03. The seven equip
                // energy ids below map to Energy_04 to Energy_10. Each block repeats the same
                // steps for its own slot.
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.skill_energy_id1);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_01", true).gameObject;
                // A fresh CommonIcon is instantiated as a child of the slot and renamed @EnergyN
                // to match its slot number.
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy1";
                // Setting both anchors to (0.5, 0.5) pins the icon to the centre of its slot.
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                // Only energies flagged Protect show the @Lock child of the icon.
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                // A filled slot hides both the closed cover and the empty frame so only the icon
                // is visible, whatever the EquipMax pass set above.
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.skill_energy_id2 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.skill_energy_id2);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_02", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy2";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.skill_energy_id3 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.skill_energy_id3);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_03", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy3";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            // From here on the equip energy fields fill slot 4 onward; equip_energy_id1 lands in
            // Energy_04.
            if (equp.equip_energy_id1 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.equip_energy_id1);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_04", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy4";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.equip_energy_id2 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.equip_energy_id2);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_05", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy5";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.equip_energy_id3 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.equip_energy_id3);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_06", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy6";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.equip_energy_id4 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.equip_energy_id4);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_07", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy7";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.equip_energy_id5 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.equip_energy_id5);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_08", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy8";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.equip_energy_id6 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.equip_energy_id6);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_09", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy9";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }

            if (equp.equip_energy_id7 != 0)
            {
                var data = HERONetwork.EnergyInfo.GetDataFromID(equp.equip_energy_id7);
                GameObject score2 = AppUtil.FindObjectFromName<Image>(target, "Energy_10", true).gameObject;
                GameObject gameObject2 = UnityEngine.Object.Instantiate(GetObject("CommonIcon") as GameObject, score2.transform);
                gameObject2.name = "@Energy10";
                gameObject2.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                gameObject2.GetComponent<CommonIcon>().Init(data);
                if (data.Protect)
                    AppUtil.FindObjectFromName<RectTransform>(gameObject2, "@Lock", true).gameObject.SetActive(true);
                AppUtil.FindObjectFromName<Image>(score2, "@Unopened", true).gameObject.SetActive(false);
                AppUtil.FindObjectFromName<Image>(score2, "@EmptyFrame", true).gameObject.SetActive(false);
            }
        }

    }


    /// <summary>
    /// Finds the first rarity, in the order the master list returns them, whose equip_max reaches
    /// the given slot number. For example, entries (3, max 4), (4, max 7), (5, max 10) give 4 for
    /// slot 6.
    /// </summary>
    private int GetEquipRarity(int equip_no, ModelData mdoelData)
    {
        // 同じCNのモデルのレアリティをすべて取得
        var list = MasterDataManager.Master.m_model.GetAllRarityDataFromCN(mdoelData.ModelCN);

        // 初期レアリティループ
        foreach (var rarity in list)
        {
            // 欠けたエナジースロットを見つける
            if (rarity.equip_max >= equip_no)
            {
                // The first match wins, so a list not ordered by rarity could return a higher
                // rarity than the lowest one that opens the slot.
                return rarity.rarity;
            }
        }

        // 0 is returned when no rarity of this ModelCN opens the slot, and the label then shows
        // ★0.
        return 0;
    }

    /// <summary>
    /// Requests the asset asynchronously and writes it to the RawImage when the callback runs.
    /// </summary>
    private void LoadIcon(string path, RawImage target)
    {
        AssetBundleManager.GetAssetAsync(path, (asset, error) =>
        {
            // Unity's overloaded equality makes this true once the component is destroyed, as
            // after the cancel button. Returning here keeps a late callback from touching a
            // destroyed image.
            if (this == null)
            {
                return;
            }

            // On a load error the image keeps whatever texture it already had.
            if (error) { return; }

            // An asset that is not a Texture becomes null through as, which clears the image.
            target.texture = asset as Texture;
        }, true);
    }




}
