/*
 * Fills the user info popup from the network user and team data and wires its buttons. Init shows
 * the leader, the character at position 1 of main team 1, with its icon, rarity marks, model name
 * and costume. It then shows the player name, rank, ID and remaining experience to the next rank.
 * Each button's handlers are cleared before new ones are added, so Init can run again on the same
 * popup.
 */
using HERO;
using HERO.Net;
using HERO.Net.Master;

using UnityEngine;
using UnityEngine.UI;

namespace HERO
{
public class UserInfoPopupManager : UIBase
{
    public void Init()
    {
        //リーダー
        var dataTeam = HERONetwork.TeamInfo.GetDataFromMain(1);
        var dataChar = dataTeam.GetCharacterDataFromPosition(1);
        // Drops the last seven characters of the icon path and appends Assemble.png, so
        // chara/001Ico.png becomes chara/001Assemble.png; a path shorter than seven characters
        // makes Substring throw.
        var path     = dataChar.IconAssetPath.Substring(0, dataChar.IconAssetPath.Length - 7) + "Assemble.png";
        GetComponentFromName<CharacterIcon>("@CharaIcon").LoadIcon(path, (int)dataChar.Attr);

        //レア
        foreach (Transform level in GetComponentFromName<HorizontalLayoutGroup>("@Rarity").transform)
        {
            Destroy(level.gameObject);
        }

        for (var i = 0; i < (int)dataChar.Rarity; i++)
        {
            Instantiate(GetObject("listitem_Rarity") as GameObject, GetComponentFromName<HorizontalLayoutGroup>("@Rarity").transform);
        }

        //キャラ名
        GetComponentFromName<Text>("@CharaName").text = MasterDataManager.Master.m_model.GetDataFromCN(dataChar.ModelData.ModelCN).name;

        //コスチューム
        GetComponentFromName<Text>("@Costume").text = MasterDataManager.Master.m_model.GetDataFromCN(dataChar.ModelData.ModelCN).costume_ver;

        //プレイヤー名
        GetComponentFromName<Text>("@name").text = HERONetwork.UserData.Name;

        GetComponentFromName<ButtonEx>("@UserName").RemoveAllOnClickAction();
        // The click opens the name edit popup, whose completion callback rereads
        // HERONetwork.UserData.Name so the label shows the edited name.
        GetComponentFromName<ButtonEx>("@UserName").AddOnClickAction(() =>
                                                                     {
                                                                         SEManager.Play("se101");

                                                                         // プレイヤー名編集ポップアップ
                                                                         PopupManager.Create<PopupUserNameEdit>("PopupUserNameEdit").Init(() =>
                                                                                                                                          {
                                                                                                                                              //プレイヤー名
                                                                                                                                              GetComponentFromName<Text>("@name").text = HERONetwork.UserData.Name;
                                                                                                                                          });
                                                                     });

        //ランク
        GetComponentFromName<Text>("@rank").text = HERONetwork.UserData.Rank.ToString();

        //ID
        GetComponentFromName<Text>("@ID").text = HERONetwork.UserData.UserId;

        GetComponentFromName<ButtonEx>("@IDCopyButton").RemoveAllOnClickAction();
        // Copies the raw user ID to the clipboard and confirms with an OK popup.
        GetComponentFromName<ButtonEx>("@IDCopyButton").AddOnClickAction(() =>
                                                                         {
                                                                             SEManager.Play("se101");

                                                                             //ID コピー
                                                                             UniClipboard.SetText(HERONetwork.UserData.UserId);

                                                                             PopupManager.Create<PopupOK>("PopupOK").Init("コピーしました!");
                                                                         });

        //次のランク
        if (HERONetwork.UserData.Rank < MasterDataManager.Master.m_user.GetMaxRank())
        {
            // Below the master data's maximum rank the remaining experience is shown; at or above
            // it the label reads MAX.
            GetComponentFromName<Text>("@nextRank").text = $"あと{HERONetwork.UserData.RestNextExp}";
        }
        else
        {
            GetComponentFromName<Text>("@nextRank").text = "MAX";
        }

        GetComponentFromName<Button>("@CloseButton").onClick.RemoveAllListeners();
        // Closing only deactivates the popup object, so it stays in the scene and can be shown and
        // initialised again.
        GetComponentFromName<Button>("@CloseButton").onClick.AddListener(() =>
                                                                         {
                                                                             SEManager.Play("se102");

                                                                             gameObject.SetActive(false);
                                                                         });
    }
}
}
