/*
 * Starts matching for a quest unless the player's energy list already holds at least the box
 * maximum. In that case it shows an error popup, drops any Photon connection, unloads this loader
 * and returns. Otherwise the quest type, quest CN, team number and room-creation flag go into the
 * data dictionary. IEInit fetches follow information before IEProc loads the Matching scene.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_Matching : SceneLoader
{
    public static void Load(int questType, int questCN, int teamNo, bool isCreateRoom = false)
    {
        int userMaxEnergy = HERO.Net.HERONetwork.UserData.BoxmaxEnergy;
        int userCurEnergyCount = HERO.Net.HERONetwork.EnergyInfo.EnergyList.Count;
        // With a maximum of 100, owning 100 energies stops here, while owning 99 lets matching go
        // ahead.
        if (userMaxEnergy <= userCurEnergyCount)
        {
            var popup = PopupManager.Create<PopupOK>("PopupSystemErrorOK");
            popup.Init("所持Rファクターは上限を超えています。");
            
            // Photon切断.
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }
            // Unload runs even though no Load happened in this call.
            SceneLoader.Unload<SceneLoader_Matching>();
            return;
        }

        var data = new Dictionary<string, object>();

        data["QuestType"] = questType;
        data["QuestCN"] = questCN;
        data["TeamNo"] = teamNo;
        data["IsCreateRoom"] = isCreateRoom;

        // isCreateRoom defaults to false and is always stored.
        Load<SceneLoader_Matching>(data);
    }

    public override IEnumerator IEInit()
    {
        //フォロー情報を取得する
        yield return StartCoroutine("ReqCommon", new HERO.Net.ReqFollowInfo());
    }

    public override IEnumerator IEProc()
    {
        //シーン読み込み
        yield return LoadScene("Matching", true);
    }
}
