/*
 * Lists the relations of one character as instantiated list items, each showing the partner's
 * icon, name, rank image and bonus text. Clicking an item or the base icon opens a PopupRelation
 * as a sibling. One Init takes a CharData directly. The other resolves the character from a team
 * slot and puts partners present in that team first. Closing invokes the optional callback, then
 * destroys the list.
 */
using System.Collections.Generic;
using UnityEngine;
using HERO;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

public class PopupRelationList : UIBase
{
    /// <summary>
    /// Indexed by relation rank minus one, so element 0 is rank 1 and element 9 is rank 10.
    /// </summary>
    public Texture[] rankTexture = new Texture[10];

    private CharData m_charData;

    /// <summary>
    /// Stored by Init and invoked only from the close button, before the popup is destroyed.
    /// </summary>
    System.Action callback;

    public void Init(CharData chardata, System.Action action = null)
    {
        m_charData = chardata;
        callback = action;
        // The "nothing" label is hidden first and shown only when the relation list is empty. No
        // items are created in that case.
        GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
        if (m_charData.RelationList.Count == 0)
        {
            GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);
        }

        for (int i = 0; i < m_charData.RelationList.Count; i++)
        {
            // data is declared inside the loop, so each click handler captures its own partner
            // rather than the last one.
            CharData data = HERONetwork.CharInfo.GetDataFromCN(m_charData.RelationList[i].CharCN);
            GameObject obj = Object.Instantiate(GetObject("listitem_RelationList") as GameObject, GetComponentFromName<RectTransform>("@Content"));
            obj.GetComponent<ButtonEx>().AddOnClickAction(()=> {
                SEManager.Play("se101");
                // Parenting under transform.parent makes the detail popup a sibling of this list,
                // not a child. Destroying the list therefore doesn't take it down.
                var popup = Object.Instantiate(GetObject("PopupRelation") as GameObject, transform.parent).GetComponent<PopupRelation>();
                popup.Init(data);
            });

            LoadCharacterIcon(obj, m_charData.RelationList[i].CharCN);
            LoadRelationData(obj, m_charData.RelationList[i]);
        }

        // 閉じるボタン
        GetComponentFromName<Button>("@Close").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            if (callback != null)
                callback();
            Destroy(gameObject);
        });

        // キャラ情報
        GameObject icon = GetComponentFromName<Image>("BaseCharaIcon").gameObject;
        LoadCharacterIcon(icon, m_charData.CharCN);

        GetComponentFromName<ButtonEx>("BaseCharaIcon").AddOnClickAction(() => {
            SEManager.Play("se101");
            var popup = Object.Instantiate(GetObject("PopupRelation") as GameObject, transform.parent).GetComponent<PopupRelation>();
            popup.Init(m_charData);
        });
    }

    /// <summary>
    /// Looks up the character at the given team position and casts its CharacterCN to int. The rest
    /// mirrors the other Init, except for the ordering of relations.
    /// </summary>
    public void Init(TeamData teamData, int position, System.Action action = null)
    {
        m_charData = HERONetwork.CharInfo.GetDataFromCN((int)teamData.GetCharacterDataFromPosition(position).CharacterCN);

        callback = action;
        GetComponentFromName<Text>("@Nothing").gameObject.SetActive(false);
        if (m_charData.RelationList.Count == 0)
        {
            GetComponentFromName<Text>("@Nothing").gameObject.SetActive(true);
        }

        List<RelationData> relationList = new List<RelationData>();
        List<RelationData> normalList = new List<RelationData>();
        List<RelationData> exceptList = new List<RelationData>();

        // Splits the relations into partners found in teamData.CharacterList and partners not
        // found, keeping the original order within each group. For example, relations A, B, C with
        // only C in the team become C, A, B.
        for (int i = 0; i < m_charData.RelationList.Count; i++)
        {
            var target = teamData.CharacterList.Find(j => (int)j.CharacterCN == m_charData.RelationList[i].CharCN);

            if(target != null)
            {
                normalList.Add(m_charData.RelationList[i]);
            }
            else {
                exceptList.Add(m_charData.RelationList[i]);
            }
        }

        relationList.AddRange(normalList);
        relationList.AddRange(exceptList);

        for (int i = 0; i < relationList.Count; i++)
        {
            CharData data = HERONetwork.CharInfo.GetDataFromCN(relationList[i].CharCN);
            GameObject obj = Object.Instantiate(GetObject("listitem_RelationList") as GameObject, GetComponentFromName<RectTransform>("@Content"));
            obj.GetComponent<ButtonEx>().AddOnClickAction(() => {
                SEManager.Play("se101");
                var popup = Object.Instantiate(GetObject("PopupRelation") as GameObject, transform.parent).GetComponent<PopupRelation>();
                popup.Init(data);
            });

            LoadCharacterIcon(obj, relationList[i].CharCN);
            LoadRelationData(obj, relationList[i]);
        }

        // 閉じるボタン
        GetComponentFromName<Button>("@Close").onClick.AddListener(() =>
        {
            SEManager.Play("se102");
            if (callback != null)
                callback();
            Destroy(gameObject);
        });

        // キャラ情報
        GameObject icon = GetComponentFromName<Image>("BaseCharaIcon").gameObject;
        LoadCharacterIcon(icon, m_charData.CharCN);

        GetComponentFromName<ButtonEx>("BaseCharaIcon").AddOnClickAction(() => {
            SEManager.Play("se101");
            var popup = Object.Instantiate(GetObject("PopupRelation") as GameObject, transform.parent).GetComponent<PopupRelation>();
            popup.Init(m_charData);
        });
    }

    /// <summary>
    /// Same lookup and async load as in PopupRelation. The model is found by char_cn, and its
    /// icon_path selects a _256.png asset.
    /// </summary>
    private void LoadCharacterIcon(GameObject root, int char_cn)
    {
        var model = MasterDataManager.Master.m_model.data.model.Find(j => j.char_cn == char_cn);
        var file_name = string.Format("UI/icon/chara_icon/{0}_256.png", model.icon_path);

        // 画像読み込み
        AssetBundleManager.GetAssetAsync(file_name, (asset, error) =>
        {
            // Skips the update if this list was destroyed before the asset finished loading.
            if (this == null)
                return;

            if (error)
                return;

            AppUtil.FindObjectFromName<RawImage>(root, "@icon").texture = asset as Texture;
            AppUtil.FindObjectFromName<Text>(root, "TextNum").text = model.name;
        }, true);
    }

    private void LoadRelationData(GameObject root, RelationData relationData)
    {

        // Converts rank to a texture index, with rank 3 mapping to index 2. Rank 0 or below is
        // held at index 0.
        int idx = Mathf.Max(relationData.Rank - 1, 0);


        var charData = HERONetwork.CharInfo.GetDataFromCN(relationData.CharCN);
        // The bonus text comes from the partner's SkillCN at this relation's rank, not from the
        // listed character's skill.
        var skillData = new SkillData(charData.SkillCN, relationData.Rank);

        var rankImage = AppUtil.FindObjectFromName<RawImage>(root, "RankImage");

        rankImage.texture = rankTexture[idx];


        var rankBonus = AppUtil.FindObjectFromName<Text>(root, "RankBonus");

        rankBonus.text = skillData.Detail;
    }

}
