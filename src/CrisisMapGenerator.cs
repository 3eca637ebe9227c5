/*
 * Builds a crisis map for a quest by resolving a stage script path and an enemy team CN. Free
 * quests take these from the cached quest_free_info, and other quests take them from master quest
 * data. The script is loaded asynchronously, then a coroutine parses it. Parsing produces a
 * wave-to-point map, seeded at 0 from the team's waves, plus a set of points carrying a wave
 * effect, and extracts a field stage name. It then loads the "CrisisMap_<stage>" prefab, hides its
 * children, and re-shows each referenced point with its wave label and effect icon. Both
 * dictionaries are recreated by the path Init and filled by the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using HERO.Net;
using HERO.Net.Master;

public class CrisisMapGenerator : UIBase {
    /// <summary>
    /// Maps wave number to map point number. A value of 0 means that wave shows no point.
    /// </summary>
    Dictionary<int, int> m_crisisPointList;
    /// <summary>
    /// Keys are point numbers taken from effect lines. The stored value is always 1, so only the
    /// presence of a key matters.
    /// </summary>
    Dictionary<int, int> m_crisisEffectList;

    /// <summary>
    /// CrisisMap作成
    /// </summary>
    public void Init(int questType, int questCN) {
        // Tutorial quests build no map.
        if (questType == (int)QuestManager.QuestType.TUTORIAL) return;
        ResRQuestList.Quest questData = NetworkManager.ResponseCache.r_quest_list.GetQuestDataFromTypeAndCN(questType, questCN);
        if (questData == null) return;

        string stagePath = string.Empty;
        int teamCN = 0;

        // タイプが自由だったら
        if (questData.quest_type == (int)QuestManager.QuestType.SEKAI_FREE) {
            ResRQuestList.QuestFree questFree = questData.quest_free_info;
            if (questFree == null) return;
            // For example, location_cn 12 gives "FreeLocation_0012".
            stagePath = string.Format("FreeLocation_{0}", questFree.location_cn.ToString("d4"));
            teamCN = questFree.team_cn;
        } else {
            MstQuest.Quest mstQuest = MasterDataManager.Master.m_quest.GetDataFromTypeAndCN(questType, questCN);
            if (mstQuest == null) return;
            stagePath = mstQuest.text_path;
            teamCN = mstQuest.team_cn;
        }
        
        Init(stagePath, teamCN);
    }
    /// <summary>
    /// Old children are destroyed right away, while the new content arrives only when the asset
    /// callback runs.
    /// </summary>
    public void Init(string path, int team_cn) {
        m_crisisPointList = new Dictionary<int, int>();
        m_crisisEffectList = new Dictionary<int, int>();

        // 初期化
        foreach(Transform t in transform) Destroy(t.gameObject);

        // データ取得
        AssetBundleManager.GetAssetAsync($"Stage/{path}.txt", (asset, error) => {
            // Unity's null check becomes true if this component was destroyed before the load
            // finished.
            if(this == null) return;
			if(error) return;

            TextAsset textAsset = asset as TextAsset;
            // An asset that is not text destroys the whole map object. An error, by contrast,
            // returns and leaves it empty.
            if (textAsset == null) {
                Destroy(gameObject);
                return;
            }
            StartCoroutine(IEGenerate(textAsset.text, team_cn));
        });
    }

    /// <summary>
    /// CrisisMap作成
    /// </summary>
    IEnumerator IEGenerate(string text, int team_cn) {

        // team_cnデータを全部0で初期化
        foreach(MstEnemy.EnemyTeam teamData in MasterDataManager.Master.m_enemy.GetTeamListFromCN(team_cn)) m_crisisPointList[teamData.wave] = 0;

        // 解析
        string crisis_stage = string.Empty;
        // Counts "●WAVE" lines in order, so the Nth such line describes wave N.
        int crisis_count = 0;
        string[] text_list = text.Split('\n');
        foreach (var t in text_list) {
            // Token 1 is matched against the field path. For example, "Field/x/Town01_level"
            // yields "Town01", and the last match wins.
            if (t.IndexOf("■シーン読み込み") != -1) {
                string[] callText = GetCommandFromText(t);

                Regex regex = new Regex(@"Field/\S+/(?<Stage>\S+)_level");
                foreach (Match m in regex.Matches(callText[1])) {
                    crisis_stage = m.Groups["Stage"].Value;
                }
            } else if (t.IndexOf("●WAVE") != -1) {
                crisis_count++;
                string[] crisisText = GetCommandFromText(t);
                // Each WAVE line needs a numeric second token. The count advances even for waves
                // the team lacks, so if the team has waves 1 and 2, a third WAVE line is skipped.
                int point = int.Parse(crisisText[1]);
                if (!m_crisisPointList.ContainsKey(crisis_count)) continue;
                m_crisisPointList[crisis_count] = point;
            } else if (t.IndexOf("■WAVE効果") != -1) {
                string[] cetText = GetCommandFromText(t);
                // The effect argument is stored as a point number, because the display loop below
                // checks it against pointNum.
                int crisisEffect = int.Parse(cetText[1]);
                m_crisisEffectList[crisisEffect] = 1;
            }
        }

        // マップロード
        if (string.IsNullOrEmpty(crisis_stage)) yield break;
        // The prefab is parented under this object with every child hidden. The loop below then
        // re-enables only the points in use.
        yield return AssetBundleManager.GetAssetAsync($"Town/{"CrisisMap_" + crisis_stage}.prefab", (asset, error) => {
            if(this == null) return;
			if(error) return;
                
            GameObject prefab = Instantiate(asset) as GameObject;
            prefab.transform.SetParent(transform, false);

            // 一旦全て非表示
            for (int i = 0; i < prefab.transform.childCount; i++) {
                Transform child = prefab.transform.GetChild(i);
                if (child == null) continue;
                child.gameObject.SetActive(false);
            }
        });

        // CrisisPointの表示更新
        foreach (var hash in m_crisisPointList) {
            int wave = hash.Key;
            int pointNum = hash.Value;
            // For example, wave 2 at point 5 shows "Point05" labelled CRISIS followed by a size-28
            // "2".
            if (pointNum == 0) continue;
            Transform trans = AppUtil.FindObjectFromName<Transform>(gameObject, "Point" + pointNum.ToString("d2"));
            if (trans == null) continue;
            // 表示ON
            trans.gameObject.SetActive(true);
            // Crisisの情報を取ってくる
            Text crisisCount = AppUtil.FindObjectFromName<Text>(trans.gameObject, "@Crisis");
            if (crisisCount == null) continue;
            crisisCount.text = $"CRISIS<size=28>{wave}</size>";
            // The effect icon appears only when an effect line named this point number.
            if (m_crisisEffectList.ContainsKey(pointNum) == false) continue;
            RawImage effectIcon = AppUtil.FindObjectFromName<RawImage>(trans.gameObject, "@EffectIcon");
            if(effectIcon != null) effectIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// コマンド分解
    /// </summary>
    private string[] GetCommandFromText(string text) {
        // Splitting on spaces, commas, tabs and line breaks with empty entries removed turns
        // "●WAVE 3" into ["●WAVE", "3"], so index 1 is the first argument.
        return text.Split(new char[] { ' ', ',', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// エフェクト取得
    /// </summary>
    /// <param name="wave"></param>
    /// <returns></returns>
    private int GetCrisisEffectFromWave(int wave) {
        // Returns 0 when no effect line named this key, otherwise the stored 1.
        if (!m_crisisEffectList.ContainsKey(wave)) return 0;
        return m_crisisEffectList[wave];
    }
}
