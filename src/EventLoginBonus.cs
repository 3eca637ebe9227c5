/*
 * Draws the event login bonus board: a window of up to seven reward icons starting at the current
 * login day, the event period, a day-count title and a title image, then starts the shared stamp
 * coroutine. The base DrawIcon must run first, because the loop reads today and loginBonusReward,
 * which it fills. Reload is overridden so that the first icon drawn becomes todayIcon, which
 * StampAnim later stamps.
 */
using UnityEngine;
using UnityEngine.UI;
using HERO.Net;
using HERO.Net.Master;

/// <summary>
/// イベントログインボーナス用クラス.
/// </summary>
public class EventLoginBonus : LoginBonusBase
{
    [SerializeField]
    private GameObject prefab = null;

    [SerializeField]
    private GameObject contentDown = null;

    [SerializeField]
    private GameObject contentUp = null;

    private const int rewardDrawCountMax = 7;

    private bool stampFlg = false;

    /// <summary>
    /// 表示処理.
    /// </summary>
    public override void DrawIcon(LoginBonusManager loginBonusManager)
	{
        // 親クラス処理.
        base.DrawIcon(loginBonusManager);

        // Reset on every draw so that Reload picks the first icon of this draw, not one left from
        // a previous entry.
        stampFlg = false;

        // ログインボーナスデータ取得.
        MstLoginBonus.LoginBonus loginBonus = loginBonusManager.GetLoginBonus();

        // アイコン表示.
        int count = loginBonusReward.Count;
        for (int i = 1; i <= rewardDrawCountMax; i++)
        {
            GameObject obj = null;

            // Stops once the day would pass the last reward. For example, today 3 with 7 rewards
            // draws i from 1 to 5, covering days 3 to 7.
            if (today + i > count + 1)
            {
                break;
            }

            // The first four icons go into the upper row and the rest into the lower row.
            if (i <= 4)
            {
                obj = InstantiatePrefab(contentUp, prefab);
            }
            else
            {
                obj = InstantiatePrefab(contentDown, prefab);
            }
            obj.name = "item_" + i;
            obj.SetActive(true);
            ListItemLoginBonus loginbonusIcon = obj.GetComponentInChildren<ListItemLoginBonus>();
            // Slot i shows reward day today + i - 1, so slot 1 is today's reward.
            Reload(loginbonusIcon, today + i - 1);
            objList.Add(obj);
        }

        // イベント期間表記.
        Text period = GetComponentFromName<Text>("@EventPeriod");
        if (period != null)
        {
            period.text = string.Format("{0}～{1}", loginBonus.start_time, loginBonus.end_time);
        }

        // 記念日表記.
        Text logindaytitle = GetComponentFromName<Text>("@LoginDay");
        if (logindaytitle != null)
        {
            logindaytitle.text = string.Format("{0}{1}日目", loginBonus.title, today);
        }

        // 画像.
        string path = string.Format("UI/Login/{0}.png", loginCN);
        LoadLoginImage(path);

        // スタンプ処理.
        if (todayIcon != null)
        {
            // The event voice uses the character code read from team data, just before the stamp
            // coroutine starts.
            CharacterVoice.Play(CharacterVoice.Voice.event_login_bonus,HERO.Net.HERONetwork.TeamInfo.GetDataFromMain(1).GetCharacterDataFromPosition(1).CharacterCN);
            StartCoroutine(StampAnim(loginBonusManager));
        }
        
	}

    /// <summary>
    /// 再描画をするか決める.
    /// </summary>
    protected override void Reload(ListItemLoginBonus icon, int index)
    {
        base.Reload(icon, index);
        
        // Only the first call after DrawIcon sets todayIcon; later icons leave it unchanged.
        if (!stampFlg)
        {
            todayIcon = icon;
            stampFlg = true;
        }
    }

    /// <summary>
    /// イベントタイトル画像の描画.
    /// </summary>
    private void LoadLoginImage(string path)
    {
        AssetBundleManager.GetAssetAsync(path, (Object asset, bool error) =>
        {
            if (this == null)
            {
                return;
            }
            if (error)
            {
                return;
            }

            // Unlike the birthday banner, the title is not hidden first, and load errors are
            // dropped without a log.
            GetComponentFromName<RawImage>("@Title").texture = asset as Texture;
        });
    }
}
