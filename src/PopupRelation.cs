/*
 * Shows one character's icon and name plus ten rows of relation bonus text. Init must be called
 * after instantiation. It wires the close button (plays a sound and destroys the popup), starts an
 * async icon load, then fills rows Row_1 to Row_10 from SkillData built from the character's
 * SkillCN at each rank.
 */
using UnityEngine;
using HERO;
using UnityEngine.UI;
using HERO.Net.Master;

public class PopupRelation : UIBase
{
    private CharData m_charData;

    public void Init(CharData charData)
    {
        m_charData = charData;
        // 閉じるボタン
        GetComponentFromName<Button>("@Close").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            Destroy(gameObject);
        });

        GameObject icon = AppUtil.FindObjectFromName<Image>(gameObject, "BaseCharaIcon").gameObject;
        LoadCharacterIcon(icon, m_charData.CharCN);

        LoadRelationBonus();
    }

    private void LoadCharacterIcon(GameObject root, int char_cn)
    {
        var model = MasterDataManager.Master.m_model.data.model.Find(j => j.char_cn == char_cn);
        var file_name = string.Format("UI/icon/chara_icon/{0}_256.png", model.icon_path);

        // 画像読み込み
        AssetBundleManager.GetAssetAsync(file_name, (asset, error) =>
        {
            // Unity's overloaded equality makes this true once the popup has been destroyed. A
            // callback arriving after the popup closes therefore returns without touching
            // destroyed UI.
            if (this == null)
                return;

            if (error)
                return;

            AppUtil.FindObjectFromName<RawImage>(root, "@icon").texture = asset as Texture;
            AppUtil.FindObjectFromName<Text>(root, "TextNum").text = model.name;
        }, true);
    }

    private void LoadRelationBonus()
    {
        // Ranks run 1 to 10 inclusive, so the prefab needs a child named Row_1 through Row_10 for
        // each rank.
        for (int rank = 1; rank <= 10; rank++)
        {
            SkillData skillData = new SkillData(m_charData.SkillCN, rank);

            GameObject root = GetComponentFromName<RectTransform>("Row_" + rank).gameObject;

            var rankBonus = AppUtil.FindObjectFromName<Text>(root, "RankBonus");

            rankBonus.text = skillData.Detail;
        }

    }
}
