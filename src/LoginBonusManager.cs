/*
 * Runs the login bonus sequence for every entry in the cached login response. Start builds one
 * board per type, turns the response into LoginInfo entries sorted by type and display order,
 * shows the first entry and wires each board's close button. m_loginbonusIndex is the shared
 * cursor: the getters read the current entry, LoginBonusPopup advances it after showing the day's
 * reward, and ChangeType then draws the entry it points to. Past the end, ChangeType clears the
 * cached response and unloads the scene. Boards are reused, and only a change of type swaps which
 * board is active.
 */
using HERO.Net;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using HERO.Net.Master;
public class LoginBonusManager : UIBase
{

    // ロードのキャンバス.
    [SerializeField]
    private GameObject parent;

    // ログインボーナス配列番号.
    private int m_loginbonusIndex;

    // 今触っている画面.
    private int nowLoginType;

    // 古く、使わなくなった画面.
    private int oldLoginType;

    /// <summary>
    /// ログイン情報.
    /// </summary>
    private class LoginInfo
    {
        /// <summary>
        /// ログイン情報.
        /// </summary>
        public MstLoginBonus.LoginBonus loginBonus;

        /// <summary>
        /// ログイン報酬情報.
        /// </summary>
        public List<MstLoginBonus.LoginBonusReward> loginBonusReward;

        /// <summary>
        /// 取得済みのログイン情報.
        /// </summary>
        public ResRLoginBonus.LoginBonus resLoginBonus;

        public LoginInfo(MstLoginBonus.LoginBonus _login, List<MstLoginBonus.LoginBonusReward> _reward, ResRLoginBonus.LoginBonus _resLogin)
        {
            loginBonus = _login;
            loginBonusReward = _reward;
            resLoginBonus = _resLogin;
        }
    }

    // ログイン情報格納配列.
    List<LoginInfo> m_loginInfo = new List<LoginInfo>();

    // 作動させたPrefab格納配列.
    private Dictionary<LOGIN_BONUS_TYPE, GameObject> m_loginBonusPrefab = new Dictionary<LOGIN_BONUS_TYPE, GameObject>();

    // 作動させたいPrefab名.
    private Dictionary<LOGIN_BONUS_TYPE, string> m_str = new Dictionary<LOGIN_BONUS_TYPE, string>()
    {
        { LOGIN_BONUS_TYPE.Login_Bonus_Normal, "LoginBonus" },
        { LOGIN_BONUS_TYPE.Login_Bonus_Event, "EventLoginBonus" },
        { LOGIN_BONUS_TYPE.Login_Bonus_Birthday, "BirthdayLoginBonus" },
    };

    // ログインボーナスタイプ.
    private enum LOGIN_BONUS_TYPE : int
    {
        /// <summary>
        /// These values match loginBonus.type from master data. ChangeType casts that int to this
        /// enum, so an entry with any other type has no board and the dictionary lookup throws.
        /// </summary>
        Login_Bonus_Normal = 1,
        Login_Bonus_Event = 2,
        Login_Bonus_Birthday = 3,
    }

    /// 比較メソッドデリゲート用フィールド
    static System.Comparison<LoginInfo> cni = delegate (LoginInfo a, LoginInfo b)
    {// ログインボーナス種別
        // Sorts by type ascending, then display_order: (2,1), (1,5), (1,2) become (1,2), (1,5),
        // (2,1). A null loginBonus compares equal to anything, though GetResponseData never adds
        // one.
        if (a.loginBonus != null && b.loginBonus != null)
        {
            if (a.loginBonus.type == b.loginBonus.type)
            {// 順序
                return a.loginBonus.display_order - b.loginBonus.display_order;
            }
            return a.loginBonus.type - b.loginBonus.type;
        }
        return 0;
    };

    void Start()
    {
        // 表示順とログインボーナスtypeによってログインボーナスの種類を決める
        // 作動させるかの確認処理はログインAPI側で勝手にしてるためここでは表示するだけ.

        // 初期化一通り.
        m_loginbonusIndex = 0;
        nowLoginType = 0;
        // 0 means no board has been shown yet.
        oldLoginType = 0;

        // prefab初期化.
        foreach (var obj in m_str)
        {
            // Every type's board is created here under parent, so the dictionary holds all three
            // before ChangeType draws one and ButtonPush searches them for close buttons.
            GameObject tmp = InstantiatePrefab(parent, obj.Value);
            m_loginBonusPrefab.Add(obj.Key, tmp);
        }

        // データで情報渡し
        GetResponseData();

        // ログインボーナス表示更新
        ChangeType();

        // ボタンに登録
        ButtonPush();
    }

    /// <summary>
    /// タイプ変更.
    /// 表示するログインボーナスを変える.
    /// ログインボーナスの登録がなくなればログインボーナスを終了させる.
    /// </summary>
    private void ChangeType()
    {
		// 　ログインボーナス配列分処理.
        if (m_loginbonusIndex < m_loginInfo.Count)
        {
            // 　配列から今のログインボーナスのタイプを取り出す.
            nowLoginType = m_loginInfo[m_loginbonusIndex].loginBonus.type;

            // 　全部破棄.
            DestroyObj();

            // 　古い画面の判定処理と今の画面の処理.
            if (oldLoginType != nowLoginType)
            {
                // The active board is swapped only on a type change; consecutive entries of one
                // type redraw the same board.
                SetActiveType((LOGIN_BONUS_TYPE)nowLoginType, (LOGIN_BONUS_TYPE)oldLoginType);
            }

            // 　今の画面処理を取得しアニメーションを流す.
            GameObject obj = m_loginBonusPrefab[(LOGIN_BONUS_TYPE)nowLoginType].gameObject;
            // The "anim" Animation is optional; each entry replays it when present.
            Animation anim = AppUtil.FindObjectFromName<Animation>(obj, "anim");
            if (anim != null)
            {
                anim.Play();
            }

            // 　画面表示.
            m_loginBonusPrefab[(LOGIN_BONUS_TYPE)nowLoginType].GetComponent<LoginBonusBase>().DrawIcon(this);

            // 　画面IDの更新.
            oldLoginType = nowLoginType;
        }
        else
        {
            // ポップアップのループが終了したので、ログインボーナスのデータを全部破棄.

            // 　保持している情報を破棄.
            NetworkManager.ResponseCache.r_login_bonus = null;

            // 　ロードをアンロード
            SceneLoader.Unload<SceneLoader_LoginBonus>();
        }
    }

    // 画面切り替え.
    private void SetActiveType(LOGIN_BONUS_TYPE nowType, LOGIN_BONUS_TYPE oldType)
    {
        // ContainsKey covers the initial old type 0, which has no board.
        if (m_loginBonusPrefab.ContainsKey(nowType))
        {
            m_loginBonusPrefab[nowType].gameObject.SetActive(true);
        }
        if (m_loginBonusPrefab.ContainsKey(oldType))
        {
            m_loginBonusPrefab[oldType].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ログインボーナスポップ（PopupPresentSend）を処理する.
    /// </summary>
    /// <param name="flg">更新フラグ.</param>
    /// <returns></returns>
    public IEnumerator LoginBonusPopup(bool flg = false)
    {
        PopupPresentSend LoginPopup = PopupManager.Create<PopupPresentSend>("PopupPresentSend", null);

        // types配列番目のrewardを活用して.
        // ログインボーナスごとの初期化処理.

        int no = GetResLoginBonus().no;
        List<MstLoginBonus.LoginBonusReward> reward = GetLoginBonusReward();
        // The response day is 1-based, so day 3 pays out reward[2]; no must lie between 1 and the
        // reward count.
        int num = reward[no - 1].num;
        int contentType = reward[no - 1].content_type;
        int contentCN = reward[no - 1].content_cn;

        LoginPopup.Init(contentType, contentCN, num);

        // 次のバナーを配信するように.
        m_loginbonusIndex++;
        // The index has already advanced before this wait, so while the popup is open the getters
        // return the next entry, which ChangeType below or the close button then draws.
        while (!LoginPopup.CloseFlg)
        {
            // ポップアップを閉じるまで待機.
            yield return null;
        }

        // 画面切り替え.
        if (flg)
        {
            // Only the birthday close button passes true; the other boards call ChangeType from
            // their close button once CloseFlg is set.
            ChangeType();
        }
    }

    // 閉じるボタンを押したときのボタンイベント.
    private void ButtonPush()
    {
        foreach (var ui in m_loginBonusPrefab)
        {
            // 内包物読み込み
            Button btn = AppUtil.FindObjectFromName<Button>(ui.Value, "Close");
            if (btn != null)
            {
                btn.onClick.RemoveAllListeners();
                // Event and normal boards ignore the close button until their stamp sequence has
                // set CloseFlg, then move to the next entry. The birthday board has no stamp
                // sequence, so its button opens the reward popup itself, and the move happens
                // after that popup closes.
                if (ui.Key != LOGIN_BONUS_TYPE.Login_Bonus_Birthday)
                {
                    btn.onClick.AddListener(() =>
                    {
                        // 閉じきったか確認
                        if (m_loginBonusPrefab[(LOGIN_BONUS_TYPE)nowLoginType].GetComponent<LoginBonusBase>().CloseFlg)
                        {
                            SEManager.Play("se102");
                            ChangeType();
                        }
                    });
                }
                else
                {
                    btn.onClick.AddListener(() =>
                    {
                        SEManager.Play("se102");
						StartCoroutine(LoginBonusPopup(true));
                    });
                }
            }
        }
    }

    /// <summary>
    /// オブジェクトをすべて破棄する.
    /// </summary>
    private void DestroyObj()
    {
        // Clears the icons on every board, active or not, before the next draw.
        foreach (GameObject obj in m_loginBonusPrefab.Values)
        {
            if (obj != null)
            {
                obj.GetComponent<LoginBonusBase>().DestroyObj();
            }
        }
    }

    // ゲッター関連.
    public MstLoginBonus.LoginBonus GetLoginBonus()
    {
        // Each getter returns the current entry's data, or null once the cursor has passed the
        // last entry.
        if (m_loginbonusIndex < m_loginInfo.Count)
        {
            return m_loginInfo[m_loginbonusIndex].loginBonus;
        }

        return null;
    }
    public List<MstLoginBonus.LoginBonusReward> GetLoginBonusReward()
    {
        if (m_loginbonusIndex < m_loginInfo.Count)
        {
            return m_loginInfo[m_loginbonusIndex].loginBonusReward;
        }

        return null;
    }
    public ResRLoginBonus.LoginBonus GetResLoginBonus()
    {
        if (m_loginbonusIndex < m_loginInfo.Count)
        {
            return m_loginInfo[m_loginbonusIndex].resLoginBonus;
        }

        return null;
    }

    /// <summary>
    /// NetworkManager.ResponseCacheよりログインボーナス（r_login_bonus）関連でリストを生成.
    /// </summary>
    private void GetResponseData()
    {
        // 全データ取得
        ResRLoginBonus.LoginBonus[] logins = NetworkManager.ResponseCache.r_login_bonus.LoginBonuses;

        // 　取得したログインボーナス用のCNからログインボーナス形式で取得.
        foreach (ResRLoginBonus.LoginBonus res_login in logins)
        {
            int cn = res_login.login_bonus_cn;

            MstLoginBonus.LoginBonus login = MasterDataManager.Master.m_login_bonus.GetDataFromLoginBonusCN(cn);
            // Response entries whose code is absent from the master are logged and dropped, so
            // m_loginInfo can be shorter than the response.
            if (login == null)
            {
                Debug.LogError(string.Format("cannot found [login_bonus_cn:{0}] in login bonus master.", cn));
                continue;
            }

            // 　報酬取得.
            List<MstLoginBonus.LoginBonusReward> reward = MasterDataManager.Master.m_login_bonus.GetDataFromLoginBonusRewardListCN(cn);

            // 　リストに追加.
            m_loginInfo.Add(new LoginInfo(login, reward, res_login));
        }

        // ログインボーナスのリストを整列化する.
        m_loginInfo.Sort(cni);
    }
}
