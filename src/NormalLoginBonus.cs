using HERO.Net;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws the normal login bonus board with one icon per reward day, then starts the shared stamp
/// sequence and voice when an icon matched today.
/// </summary>
public class NormalLoginBonus : LoginBonusBase
{
    // ノーマルLoginボーナス用Prefabアイコン
    [SerializeField]
    private GameObject prefab = null;

    [SerializeField]
    private GameObject content = null;

    public override void DrawIcon(LoginBonusManager loginBonusManager)
    {
        // 親クラス処理.
        base.DrawIcon(loginBonusManager);

        // アイコン表示.
        for (int i = 1; i <= loginBonusReward.Count; i++)
        {
            // Every reward gets a cell under content, and objList keeps it for DestroyObj.
            GameObject obj = InstantiatePrefab(content, prefab);
            ListItemLoginBonus icon = obj.GetComponentInChildren<ListItemLoginBonus>();
            obj.name = "item_" + i;
            obj.SetActive(true);
            Reload(icon, i);
            objList.Add(obj);
        }

        // スタンプ演出の再生.
        if (todayIcon != null)
        {
            CharacterVoice.Play(CharacterVoice.Voice.login_bonus,HERO.Net.HERONetwork.TeamInfo.GetDataFromMain(1).GetCharacterDataFromPosition(1).CharacterCN);
            StartCoroutine(StampAnim(loginBonusManager));
        }
    }

    /// <summary>
    /// 再描画をするか決める.
    /// </summary>
    protected override void Reload(ListItemLoginBonus icon, int index)
    {
        base.Reload(icon, index);

        // 受取済み表示を出す.
        if (index < today)
        {
            Image finish = icon.GetComponentFromName<Image>("@Finishe");
            if (finish != null)
            {
                finish.gameObject.SetActive(true);
            }
        }

        // 今日以降に、スタンプを着けるか決める.
        if (index == today)
        {
            todayIcon = icon;
        }

        // 次のマスに、スタンプを着けるか決める.
        if (index == today + 1)
        {
            nextIcon = icon;
        }
    }
}
