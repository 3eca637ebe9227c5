/*
 * Reports a finished quest to the server and then loads the Result scene. IEInit records
 * experience and character relation points before and after the end request, under Bf and Af keys.
 * The end request is chosen by QuestType: 100, 40 or 41, 21, or any other value. When Clear is 0,
 * IEInit starts the town loader and then waits forever. Both Load overloads also store the
 * player's rank at call time.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_Result : SceneLoader
{
    /// <summary>
    /// Public so the scene can read the rank captured before the end request under the same key.
    /// </summary>
    public const string USER_RANK = "userRank";

    /// <summary>
    /// Stores the quest CN and the clear value along with the type.
    /// </summary>
    public static void Load(int questType, int questCN, int clear)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        data["QuestType"] = questType;
        data["QuestCN"] = questCN;
        data["Clear"] = clear;
        data[USER_RANK] = HERO.Net.HERONetwork.UserData.Rank;

        Load<SceneLoader_Result>(data);
    }
    
    /// <summary>
    /// Stores no QuestCN key. Clear defaults to 1.
    /// </summary>
    public static void Load(int questType, int clear = 1)
    {
        var data = new Dictionary<string, object>();

        data[USER_RANK] = HERO.Net.HERONetwork.UserData.Rank;
        data["QuestType"] = questType;
        data["Clear"] = clear;

        Load<SceneLoader_Result>(data);
    }

    public override IEnumerator IEInit()
    {
        // Turns off the Battle never-sleep tag before the server round trip.
        NeverSleepManager.SharedInstance.SetNeverSleep(NeverSleepManager.Tag.Battle, false);

        // Captured before any end request changes the player's data; AfExp is captured after.
        SetValue("BfExp", HERO.Net.HERONetwork.UserData.Exp);
        SetRelationPt("BfRelation");

        // QuestType 100 sends the raid end request, which also carries the acall value and
        // disconnected-user data from StageLog.
        if (GetInt("QuestType") == 100)
        {
            //結果通信
            var api = new HERO.Net.ReqFRaidEnd();
            api.quest_type = GetInt("QuestType");
            api.quest_cn = GetInt("QuestCN");
            api.acall = StageLog.Acall;
            api.clear = GetInt("Clear");
            api.skill_info = StageLog.SkillInfo;
            api.disconnect_user = StageLog.DisconnectUser;

            yield return StartCoroutine("ReqCommon", api);
        }
        else if (GetInt("QuestType") == 40 || GetInt("QuestType") == 41)
        {
            //結果通信
            var api = new HERO.Net.ReqExBattleEnd();
            api.quest_type = GetInt("QuestType");
            api.quest_cn = GetInt("QuestCN");
            api.clear = GetInt("Clear");
            api.skill_info = StageLog.SkillInfo;

            yield return StartCoroutine("ReqCommon", api);
        }
        else if (GetInt("QuestType") == 21)
        {
            // 自動周回.

            HERO.Net.ReqQuestAgentEnd api = new HERO.Net.ReqQuestAgentEnd();
            // 結果はサーバで持っているので引数は不要.

            yield return StartCoroutine("ReqCommon", api);
        }
        else
        {
            //クエストクリア

            //結果通信
            var api = new HERO.Net.ReqQuestBattleEnd();
            api.quest_type = GetInt("QuestType");
            api.quest_cn = GetInt("QuestCN");
            api.clear = GetInt("Clear");
            api.skill_info = StageLog.SkillInfo;

            yield return StartCoroutine("ReqCommon", api);
        }
        // Runs after whichever request was sent, so Bf and Af values differ by what that request
        // returned.
        SetValue("AfExp", HERO.Net.HERONetwork.UserData.Exp);
        SetRelationPt("AfRelation");

        //オートプレイで負けていたら、タウンへ
        if (GetInt("Clear") == 0)
        {
            OnLoadError();
            SceneLoader_Town.Load();
            while (true)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Stores the relation points between each ordered pair of different characters in team
    /// positions 1 to 3. If positions 1 and 2 hold CNs 10 and 20 and key is BfRelation, the keys
    /// are BfRelation_10_20 and BfRelation_20_10. Empty positions are skipped.
    /// </summary>
    private void SetRelationPt(string key)
    {
        for (int pos = 1, count = 3; pos <= count; ++pos)
        {
            var tData = PhotonView_Character.GetCharacterDataFromTeamPosition(pos);
            if (tData == null)
            {
                continue;
            }

            var cData = HERO.Net.HERONetwork.CharInfo.GetDataFromCN(tData.CharacterCN);
            if (cData == null)
            {
                // return, not continue: a character missing from CharInfo ends the whole scan, so
                // later positions get no values.
                return;
            }

            for (int i = 1, max = 3; i <= max; ++i)
            {
                var t = PhotonView_Character.GetCharacterDataFromTeamPosition(i);
                if (t == null)
                {
                    continue;
                }

                // Reference comparison. It skips pairing a character with itself at the same
                // position.
                if (t == tData)
                {
                    continue;
                }

                var rData = cData.GetRelationDataFromCN(t.CharacterCN);
                // A pair without relation data stores no key.
                if (rData == null)
                {
                    continue;
                }

                SetValue(string.Format("{0}_{1}_{2}", key, tData.CharacterCN, t.CharacterCN), rData.RelationPT);
            }
        }
    }

    public override IEnumerator IEProc()
    {
        //シーン読み込み
        yield return LoadScene("Result", true);
    }
}
