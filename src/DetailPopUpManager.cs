/*
 * Fills the gasha detail popup for one energy. It builds the energy's data at level 99 with skill
 * level 1, writes its seven stats into text fields, and adds a CommonIcon for it under this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO;

//ガシャの詳細を開く際に開かれるポップアップ.
public class DetailPopUpManager : UIBase
{
    const int MaxLevel = 99;

    public void Init(HERO.Net.Master.MstEnergy.Energy energy)
    {
        // Lv99のものを取る
        var element = new HERO.EnergyData(energy.energy_cn, DetailPopUpManager.MaxLevel, 1);
        GetComponentFromName<Text>(string.Empty, true).text = element.Atk.ToString();
        GetComponentFromName<Text>(string.Empty, true).text = element.Def.ToString();
        GetComponentFromName<Text>(string.Empty, true).text = element.Avo.ToString();
        GetComponentFromName<Text>(string.Empty, true).text = element.HP.ToString();
        GetComponentFromName<Text>(string.Empty, true).text = element.SP.ToString();
        GetComponentFromName<Text>(string.Empty, true).text = element.Hit.ToString();
        GetComponentFromName<Text>(string.Empty, true).text = element.Luk.ToString();
        {
            GameObject icon = InstantiatePrefab(gameObject, "CommonIcon");
            icon.GetComponent<CommonIcon>().Init(element,null);
            // Places the new icon at its anchor point, regardless of the position stored in the
            // prefab.
            icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        }
    }

    public void CloseButton_onClick()
    {
    }
}
