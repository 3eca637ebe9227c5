// Stand-in for the game's server: the API handlers and the in-memory players they change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using LitJson;

namespace HeroServer
{
    public partial class GameServer
    {
        private static readonly HashSet<string> s_noSession = new HashSet<string>
        {
            "Server/info", "Title/info", "System/cacheClear", "Debug", "User/preCreate", "User/create", "User/login",
            "User/transfer", "takeover/GetTakeoverTargetID", "takeover/StartTakeover",
        };

        private readonly Dictionary<string, Action<Call>> m_apis = new Dictionary<string, Action<Call>>();
        private readonly List<User> m_users = new List<User>();
        private readonly Dictionary<string, User> m_sessions = new Dictionary<string, User>();
        private readonly Dictionary<string, string> m_createCodes = new Dictionary<string, string>();
        private readonly Random m_random = new Random(1);
        // A takeover drops the new account, so numbers are not taken from the player count.
        private int m_lastNumber = 100000;
        private readonly Dictionary<int, List<User>> m_finalStandings = new Dictionary<int, List<User>>();

        private void RegisterApis()
        {
            Action<Call> plain = c => { };
            foreach (string name in new[] { "Title/info", "System/cacheClear", "Debug", "Shop/history" })
            {
                m_apis[name] = plain;
            }
            m_apis["Server/info"] = c => c.Add("m_client", J.Obj("client_version", J.Int(c.P, "client_version"), "api_url", BaseUrl,
                "takeover_url", BaseUrl, "assets_url", AssetsUrl, "photon_app_id", "", "photon_server_address", ""));
            m_apis["Master/info"] = c => MasterInfo(c, false);
            m_apis["Master/infoS3"] = c => MasterInfo(c, true);
            m_apis["User/preCreate"] = PreCreate;
            m_apis["User/create"] = Create;
            m_apis["User/login"] = Login;
            m_apis["User/name"] = c => { c.U.Name = J.Str(c.P, "name") ?? string.Empty; c.Add("d_user", c.U.DUser()); };
            m_apis["User/birthday"] = c => { c.U.Birthday = J.Str(c.P, "birthday"); c.Add("d_user", c.U.DUser()); };
            m_apis["User/passwd"] = c => c.U.TransferPass = J.Str(c.P, "user_passwd");
            m_apis["User/transfer"] = Transfer;
            m_apis["takeover/GetTakeoverTargetID"] = GetTakeoverTarget;
            m_apis["takeover/StartTakeover"] = StartTakeover;
            m_apis["Tutorial/info"] = c => c.Add("d_tutorial", c.U.DTutorial());
            m_apis["Tutorial/save"] = TutorialSave;
            m_apis["Home/Info"] = Home;
            m_apis["Assets/info"] = AssetsInfo;
            m_apis["Acall/info"] = AcallInfo;
            m_apis["Acall/answer"] = AcallAnswer;
            m_apis["Team/info"] = c => c.Add("d_team", c.U.DTeam());
            m_apis["Team/build"] = TeamBuild;
            m_apis["Team/main"] = TeamMain;
            m_apis["Model/into"] = c => Sections(c, "d_model", "d_char");
            m_apis["Model/unlock"] = ModelUnlock;
            m_apis["Model/rarityUp"] = ModelRarityUp;
            m_apis["Energy/powerUp"] = EnergyPowerUp;
            m_apis["Energy/rankUp"] = EnergyRankUp;
            m_apis["Energy/limitUp"] = c => { TakeMaterials(c, new[] { J.Int(c.P, "material_energy_id") }, J.Int(c.P, "base_energy_id")); Sections(c, "d_energy"); };
            m_apis["Energy/skillUp"] = EnergySkillUp;
            m_apis["Energy/protect"] = EnergyProtect;
            m_apis["Assets/sell"] = AssetsSell;
            m_apis["Item/consume"] = ItemConsume;
            m_apis["Gasha/info"] = c => Sections(c, "d_gasha", "d_gasha_step");
            m_apis["Gasha/draw"] = GashaDraw;
            m_apis["Shop/info"] = c => c.Add("r_shop_list", ShopList(c.U));
            m_apis["Shop/buy"] = ShopBuy;
            m_apis["Shop/purchaseCheck"] = c => c.Add("r_purchase_check", J.Obj("birthday_regist", c.U.Birthday == null ? 0 : 1,
                "buy_enable", 1, "purchase_enable", 1, "adult", Birth(c.U).AddYears(J.Int(m_data.Settings, "adult_age")) <= DateTime.Now ? 1 : 0,
                "hold_enable", c.U.Paid < 9999 ? 1 : 0));
            m_apis["Shop/purchaseAndroid"] = Purchase;
            m_apis["Shop/purchaseIOS"] = Purchase;
            m_apis["Present/info"] = c => c.Add("d_present", c.U.DPresent());
            m_apis["Present/receive"] = PresentReceive;
            m_apis["Mission/info"] = c => c.Add("r_mission_list", MissionList(c.U));
            m_apis["Mission/receive"] = MissionReceive;
            m_apis["Quest/info"] = c => c.Add("r_quest_list", QuestList(c.U));
            foreach (string name in new[] { "Quest/battleStart", "ExBattle/start", "FRaid/start" })
            {
                m_apis[name] = QuestStart;
            }
            foreach (string name in new[] { "Quest/battleRetry", "ExBattle/retry" })
            {
                m_apis[name] = QuestRetry;
            }
            foreach (string name in new[] { "Quest/battleEnd", "ExBattle/end", "FRaid/end" })
            {
                m_apis[name] = QuestEnd;
            }
            m_apis["Quest/agentStart"] = AgentStart;
            m_apis["Quest/agentEnd"] = AgentEnd;
            m_apis["Follow/info"] = c => c.Add("r_follow_list", FollowList(c.U));
            m_apis["Follow/search"] = FollowSearch;
            m_apis["Follow/follow"] = c => Follow(c, true);
            m_apis["Follow/unfollow"] = c => Follow(c, false);
            m_apis["Ranking/realtime"] = c => Ranking(c, true);
            m_apis["Ranking/fixed"] = c => Ranking(c, false);
            m_apis["Ranking/history"] = c => Ranking(c, false);
        }

        // Adds the named player sections in the order given.
        private void Sections(Call c, params string[] names)
        {
            foreach (string name in names)
            {
                switch (name)
                {
                    case "d_user": c.Add(name, c.U.DUser()); break;
                    case "d_vmoney": c.Add(name, c.U.DVmoney()); break;
                    case "d_item": c.Add(name, c.U.DItem()); break;
                    case "d_char": c.Add(name, c.U.DChar()); break;
                    case "d_model": c.Add(name, c.U.DModel()); break;
                    case "d_energy": c.Add(name, c.U.DEnergy()); break;
                    case "d_team": c.Add(name, c.U.DTeam()); break;
                    case "d_tutorial": c.Add(name, c.U.DTutorial()); break;
                    case "d_gasha": c.Add(name, c.U.DGasha(m_data)); break;
                    case "d_gasha_step": c.Add(name, c.U.DGashaStep(m_data)); break;
                    case "d_present": c.Add(name, c.U.DPresent()); break;
                }
            }
        }

        private static string NewCode()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static Warning Short(string what)
        {
            return new Warning("wrn_com_001", what + "が足りません。");
        }

        #region account

        private void MasterInfo(Call c, bool changedOnly)
        {
            List<JsonData> changed = new List<JsonData>();
            foreach (JsonData t in J.Items(J.Get(c.P, "target")))
            {
                string name = "m_" + J.Str(t, "name");
                if (!m_data.TableNames.Contains(name) || J.Str(t, "ver") == m_data.Ver(name))
                {
                    continue;
                }
                if (changedOnly)
                {
                    changed.Add(J.Obj("name", name));
                }
                else
                {
                    c.Raw(name, System.Text.Encoding.UTF8.GetString(m_data.Raw(name)));
                }
            }
            if (changedOnly)
            {
                c.Add("r_master_changed", J.Arr(changed));
            }
        }

        private void PreCreate(Call c)
        {
            string code = NewCode();
            m_createCodes[code] = J.Str(c.P, "endemic_code");
            c.Add("r_pre_create", J.Obj("create_code", code));
        }

        private void Create(Call c)
        {
            string code = J.Str(c.P, "create_code");
            if (code == null || !m_createCodes.Remove(code))
            {
                throw new Warning("wrn_usr_003", "アカウントを作成できませんでした。");
            }
            c.U = NewUser(null, null);
            c.Add("r_login", J.Obj("login_id", c.U.LoginId, "login_passwd", c.U.Password));
            Sections(c, "d_user", "d_vmoney");
        }

        // A login id this server has not issued (the state is in memory) gets a fresh player.
        private void Login(Call c)
        {
            string id = J.Str(c.P, "login_id");
            string pass = J.Str(c.P, "login_passwd");
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pass))
            {
                throw new Warning("wrn_usr_001", "ログインできませんでした。");
            }
            User u = m_users.FirstOrDefault(x => x.LoginId == id);
            if (u == null)
            {
                u = NewUser(id, pass);
            }
            else if (u.Password != pass)
            {
                throw new Warning("wrn_usr_001", "ログインできませんでした。");
            }
            c.U = u;
            DateTime now = DateTime.Now;
            bool daily = u.LastLogin.Date != now.Date;
            if (daily)
            {
                u.LoginDays++;
                u.AddCount(1);
            }
            List<JsonData> bonuses = LoginBonus(c, now, daily);
            u.LastLogin = now;
            string session = NewCode();
            m_sessions[session] = u;
            c.Add("d_session", J.Obj("session_id", session));
            c.Add("r_login", J.Obj("login_id", u.LoginId, "login_passwd", u.Password));
            Sections(c, "d_user", "d_vmoney");
            if (bonuses.Count > 0)
            {
                c.Add("r_login_bonus", J.Arr(bonuses));
            }
        }

        // Each running login bonus gives the reward of the day in its cycle as a present: at the first login of a day,
        // the birthday bonus (type 3) at the first login on the stored birthday of a year.
        private List<JsonData> LoginBonus(Call c, DateTime now, bool daily)
        {
            List<JsonData> list = new List<JsonData>();
            DateTime birth = Birth(c.U);
            bool birthday = c.U.BirthdayYear != now.Year && c.U.Birthday != null && birth.Month == now.Month && birth.Day == now.Day;
            foreach (JsonData b in m_data.Rows("m_login_bonus", "login_bonus"))
            {
                DateTime t;
                if (!(J.Int(b, "type") == 3 ? birthday : daily) ||
                    (J.Str(b, "start_time") != null && DateTime.TryParse(J.Str(b, "start_time"), out t) && t > now) ||
                    (J.Str(b, "end_time") != null && DateTime.TryParse(J.Str(b, "end_time"), out t) && t < now))
                {
                    continue;
                }
                int cn = J.Int(b, "login_bonus_cn");
                List<JsonData> rewards = m_data.Rows("m_login_bonus", "login_bonus_reward").Where(r => J.Int(r, "login_bonus_cn") == cn && J.Int(r, "pattern") == 1).ToList();
                if (rewards.Count == 0)
                {
                    continue;
                }
                int no = (c.U.LoginDays - 1) % rewards.Max(r => J.Int(r, "no")) + 1;
                foreach (JsonData r in rewards.Where(r => J.Int(r, "no") == no))
                {
                    AddPresent(c.U, J.Int(r, "content_type"), J.Int(r, "content_cn"), J.Int(r, "num"), J.Str(b, "title") + " " + no + "日目", "ログインボーナス");
                }
                list.Add(J.Obj("login_bonus_cn", cn, "login_time", User.Time(now), "pattern", 1, "no", no));
                c.U.BirthdayYear = J.Int(b, "type") == 3 ? now.Year : c.U.BirthdayYear;
            }
            return list;
        }

        private void Transfer(Call c)
        {
            string id = J.Str(c.P, "user_id");
            string pass = J.Str(c.P, "user_passwd");
            User u = TakeoverTarget(id, pass);
            if (u == null)
            {
                throw new Warning("wrn_usr_002", "ユーザーIDまたは引継ぎコードが違います。");
            }
            u.TransferPass = null;
            c.Add("r_login", J.Obj("login_id", u.LoginId, "login_passwd", u.Password));
        }

        // The old user by id and transfer code, as User/transfer checks them; the code is the client's encrypted one.
        private User TakeoverTarget(string id, string pass)
        {
            return m_users.FirstOrDefault(x => x.UserId == id && x.TransferPass != null && x.TransferPass == pass);
        }

        // The code goes back as the client sent it: TitleScene decrypts it and encrypts it again for StartTakeover.
        private void GetTakeoverTarget(Call c)
        {
            User u = TakeoverTarget(J.Str(c.P, "take_over_code"), J.Str(c.P, "take_over_password"));
            if (u == null)
            {
                throw new Warning("war_tak_003", "引継ぎ対象が見つかりません。");
            }
            c.Add("r_takeover_target", J.Obj("result", 0, "user_id_old", u.UserId, "login_password_old", u.TransferPass));
        }

        // Moves the old user onto the new account's login: 1 done, -1 no such old user, -2 no such new account.
        private void StartTakeover(Call c)
        {
            User old = TakeoverTarget(J.Str(c.P, "user_id_old"), J.Str(c.P, "login_password_old"));
            User target = m_users.FirstOrDefault(x => x.LoginId == J.Str(c.P, "user_id_new") && x.Password == J.Str(c.P, "login_password_new"));
            int result = old == null ? -1 : target == null ? -2 : 1;
            if (result == 1 && target != old)
            {
                m_users.Remove(target);
                old.LoginId = target.LoginId;
                old.Password = target.Password;
                old.TransferPass = J.Int(c.P, "code_reset") != 0 ? null : old.TransferPass;
            }
            c.Add("r_takeover", J.Obj("result", result));
        }

        private User NewUser(string loginId, string password)
        {
            JsonData start = m_data.Settings["start"];
            User u = new User();
            u.Number = ++m_lastNumber;
            u.UserId = u.Number.ToString();
            u.LoginId = loginId ?? "hero_" + u.Number + "-" + NewCode();
            u.Password = password ?? NewCode();
            u.Free = J.Int(start, "free");
            u.Paid = J.Int(start, "purchased");
            u.BoxMax = J.Int(start, "boxmax_energy", 100);
            u.ExBattle = J.Int(start, "exbattle");
            u.RaidNow = J.Int(start, "raid");
            u.SetStamina(J.Int(m_data.Find("m_user", null, "rank", 1), "stamina_max", 50));
            u.LastLogin = DateTime.MinValue;
            foreach (JsonData i in J.Items(start["items"]))
            {
                u.Items[J.Int(i, "item_cn")] = J.Int(i, "num");
            }
            foreach (JsonData m in J.Items(start["models"]))
            {
                AddModel(u, (int)m);
            }
            foreach (JsonData e in J.Items(start["energies"]))
            {
                AddEnergy(u, (int)e, 1, 1);
            }
            for (int type = 1; type <= J.Int(start, "teams", 2); type++)
            {
                for (int no = 1; no <= J.Int(start, "team_count", 5); no++)
                {
                    Team t = new Team { Id = u.NextId(), Type = type, No = no, Name = "チーム" + no, Main = no == 1 ? 1 : 0, Equip = J.Arr() };
                    for (int pos = 1; pos <= 3; pos++)
                    {
                        t.Equip.Add(Equip(pos, no == 1 && pos <= u.Models.Count ? u.Models[pos - 1].Id : 0, null));
                    }
                    u.Teams.Add(t);
                }
            }
            m_users.Add(u);
            return u;
        }

        private static JsonData Equip(int position, int modelId, JsonData from)
        {
            JsonData e = J.Obj("position", position, "model_id", modelId, "attr", J.Int(from, "attr"));
            foreach (string key in new[] { "skill_energy_id1", "skill_energy_id2", "skill_energy_id3", "equip_energy_id1", "equip_energy_id2",
                "equip_energy_id3", "equip_energy_id4", "equip_energy_id5", "equip_energy_id6", "equip_energy_id7" })
            {
                e[key] = J.Int(from, key);
            }
            return e;
        }

        private void TutorialSave(Call c)
        {
            int no = J.Int(c.P, "tutorial_no");
            if (c.U.Tutorials.Add(no))
            {
                JsonData t = m_data.Find("m_tutorial", null, "tutorial_no", no);
                if (J.Int(t, "num") > 0)
                {
                    AddPresent(c.U, J.Int(t, "content_type"), J.Int(t, "content_cn"), J.Int(t, "num"), J.Str(t, "mail_text"), "チュートリアル報酬");
                }
            }
            c.Add("d_tutorial", c.U.DTutorial());
        }

        // Sent before the master data is loaded too, so only sections that need no master data.
        private void Home(Call c)
        {
            User u = c.U;
            // quest_free counts the dispatches that can be sent (status 0) and the finished ones (status 2).
            List<int> agents = AgentQuests(u, AgentType).Select(q => J.Int(q["quest_free_info"], "status")).ToList();
            c.Add("r_home", J.Obj("v_money", u.Free + u.Paid, "g_money", u.ItemCount(1), "present_num", u.Presents.Count(p => p.Type != 100),
                "mission_clear_num", J.Items(MissionList(u)).Count(m => J.Int(m, "status") == 1),
                "quest_free", J.Obj("sending", agents.Count(s => s == 0), "finished", agents.Count(s => s == 2)), "ticker", m_data.Settings["ticker"]));
            // The client shows the banners as sent, so only those in their period go; the notice's page lies under the assets.
            c.Add("r_banner", J.Arr(J.Items(m_data.Settings["banner"]).Where(b => InPeriod(b, DateTime.Now))));
            JsonData info = m_data.Settings["info"];
            c.Add("r_info", J.Obj("info_cn", J.Int(info, "info_cn"), "last_modified_time", J.Str(info, "last_modified_time"), "url", AssetsUrl + J.Str(info, "path")));
            Sections(c, "d_user", "d_vmoney");
        }

        private static bool InPeriod(JsonData row, DateTime now)
        {
            DateTime t;
            return !(DateTime.TryParse(J.Str(row, "start_time"), out t) && t > now) && !(DateTime.TryParse(J.Str(row, "end_time"), out t) && t < now);
        }

        private void AssetsInfo(Call c)
        {
            foreach (JsonData t in J.Items(J.Get(c.P, "target")))
            {
                Sections(c, "d_" + J.Str(t, "name"));
            }
        }

        #endregion

        #region goods

        // Pays a price row times n: hero souls (content_cn 0: free ones first, 1: paid ones only, as the client reads it) or items.
        private void Pay(User u, JsonData price, int n = 1)
        {
            if (price == null)
            {
                return;
            }
            int type = J.Int(price, "content_type");
            int cn = J.Int(price, "content_cn");
            int num = J.Int(price, "num") * n;
            if (type == 10)
            {
                int free = cn == 1 ? 0 : Math.Min(u.Free, num);
                if (free + u.Paid < num)
                {
                    throw Short("英雄魂");
                }
                u.Free -= free;
                u.Paid -= num - free;
            }
            else if (type == 30)
            {
                if (u.ItemCount(cn) < num)
                {
                    throw Short(J.Str(m_data.Item(cn), "name") ?? "アイテム");
                }
                u.Items[cn] = u.ItemCount(cn) - num;
            }
        }

        // Gives content to the player; what does not fit (limits, owned characters, a full box) goes to r_overflow.
        private void Grant(Call c, int type, int cn, int num, int? level = null, int? skillLv = null)
        {
            User u = c.U;
            int over = 0;
            switch (type)
            {
                case 1:
                    AddExp(u, num);
                    break;
                case 10:
                    int souls = Math.Min(num, Math.Max(0, 9999 - u.Free));
                    u.Free += souls;
                    over = num - souls;
                    break;
                case 30:
                    int limit = J.Int(m_data.Item(cn), "limit_num");
                    int items = limit > 0 ? Math.Min(num, Math.Max(0, limit - u.ItemCount(cn))) : num;
                    u.Items[cn] = u.ItemCount(cn) + items;
                    over = num - items;
                    break;
                case 40:
                    over = num;
                    if (u.Models.All(m => m.Cn != cn) && m_data.Model(cn) != null)
                    {
                        AddModel(u, cn);
                        over--;
                    }
                    break;
                case 50:
                    for (int i = 0; i < num; i++)
                    {
                        if (u.Energies.Count >= u.BoxMax)
                        {
                            over = num - i;
                            break;
                        }
                        AddEnergy(u, cn, level ?? 1, skillLv ?? 1);
                    }
                    break;
            }
            if (over > 0)
            {
                c.Overflow.Add(J.Obj("content_type", type, "content_cn", cn, "num", over, "status", 1, "level", level, "skill_lv", skillLv));
            }
        }

        private void AddModel(User u, int cn)
        {
            u.Models.Add(new Model { Id = u.NextId(), Cn = cn, Obtained = User.Time(DateTime.Now) });
            int charCn = J.Int(m_data.Model(cn), "char_cn");
            if (charCn != 0 && u.Chars.All(x => x.Cn != charCn))
            {
                u.Chars.Add(new Char { Id = u.NextId(), Cn = charCn });
            }
        }

        private static void AddEnergy(User u, int cn, int level, int skillLv)
        {
            u.Energies.Add(new Energy { Id = u.NextId(), Cn = cn, Level = level, SkillLv = skillLv, Obtained = User.Time(DateTime.Now) });
        }

        private void AddExp(User u, int exp)
        {
            u.Exp += exp;
            JsonData next;
            while ((next = m_data.Find("m_user", null, "rank", u.Rank + 1)) != null && u.Exp >= J.Int(next, "need_exp"))
            {
                u.Rank++;
                u.SetStamina(Math.Max(u.StaminaNow(m_data), J.Int(next, "stamina_max")));
            }
        }

        // A present expires the days after its arrival that present_limit_days sets for its reason; without one it has
        // the far date that the present box shows as no limit.
        private void AddPresent(User u, int type, int cn, int num, string message, string reason)
        {
            DateTime now = DateTime.Now;
            int days = J.Int(J.Get(m_data.Settings, "present_limit_days"), reason ?? string.Empty);
            u.Presents.Add(new Present { Id = u.NextId(), Type = type, Cn = cn, Num = num, Message = message ?? string.Empty,
                Reason = reason, Time = User.Time(now), Limit = days > 0 ? User.Time(now.AddDays(days)) : "2099-12-31 23:59:59",
                Level = type == 50 ? (int?)1 : null, SkillLv = type == 50 ? (int?)1 : null });
        }

        private void GrantSections(Call c)
        {
            Sections(c, "d_user", "d_vmoney", "d_item", "d_char", "d_model", "d_energy");
        }

        private void PresentReceive(Call c)
        {
            List<JsonData> results = new List<JsonData>();
            foreach (JsonData r in J.Items(J.Get(c.P, "present_list")))
            {
                int id = J.Int(r, "present_id");
                Present p = c.U.Presents.FirstOrDefault(x => x.Id == id);
                if (p == null)
                {
                    results.Add(J.Obj("present_id", id, "status", 1));
                    continue;
                }
                c.U.Presents.Remove(p);
                Grant(c, p.Type, p.Cn, p.Num, p.Level, p.SkillLv);
                results.Add(J.Obj("present_id", id, "status", 3));
            }
            c.Add("r_present_receive", J.Arr(results));
            GrantSections(c);
            Sections(c, "d_present");
        }

        private void GashaDraw(Call c)
        {
            User u = c.U;
            int id = J.Int(c.P, "gasha_id");
            JsonData g = m_data.Find("m_gasha", "gasha", "id", id);
            if (g == null)
            {
                throw new Warning("wrn_gsh_002", "ガシャが見つかりません。");
            }
            int drawn;
            u.GashaDraws.TryGetValue(id, out drawn);
            if (J.Has(g, "limit_draw") && drawn >= J.Int(g, "limit_draw"))
            {
                throw new Warning("wrn_gsh_002", "このガシャはもう引けません。");
            }
            // A step-up gasha (category != 0) draws only its next step: the one after the last drawn,
            // past the last step step 1 again for step_type 2 (loop), none for step_type 1.
            int cn = J.Int(g, "gasha_cn");
            int step = J.Int(g, "step_no");
            if (J.Int(g, "category") != 0 && step != m_data.NextGashaStep(cn, u.GashaStep(cn)))
            {
                throw new Warning("wrn_gsh_002", "ガシャステップがリセットされました。");
            }
            Pay(u, m_data.Price(J.Int(g, "price_cn")));
            int draws = Math.Max(1, J.Int(g, "draw"));
            int vouch = J.Int(g, "vouch_draw");
            List<JsonData> results = new List<JsonData>();
            for (int i = 0; i < draws; i++)
            {
                int lotCn = vouch > 0 && i >= draws - vouch ? J.Int(g, "vouch_lot_cn") : J.Int(g, "lot_cn");
                List<JsonData> lots = m_data.Rows("m_gasha", "gasha_lot").Where(l => J.Int(l, "lot_cn") == lotCn).ToList();
                if (lots.Count == 0)
                {
                    continue;
                }
                JsonData lot = lots[m_random.Next(lots.Count)];
                int type = J.Int(lot, "content_type");
                int content = J.Int(lot, "content_cn");
                bool isNew = type == 50 ? u.Energies.All(e => e.Cn != content) : type == 40 && u.Models.All(m => m.Cn != content);
                int? level = type == 50 ? (int?)1 : null;
                Grant(c, type, content, J.Int(lot, "num"), level, level);
                results.Add(J.Obj("level", level, "skill_lv", level, "is_new", isNew ? 1 : 0, "content_type", type, "content_cn", content, "num", J.Int(lot, "num")));
            }
            // The gasha_bonus rows of the gasha's gasha_bonus_cn come with the draw, as GashaBonusPopup shows them.
            foreach (JsonData b in m_data.Rows("m_gasha", "gasha_bonus").Where(r => J.Int(r, "gasha_bonus_cn") == J.Int(g, "gasha_bonus_cn")))
            {
                Grant(c, J.Int(b, "content_type"), J.Int(b, "content_cn"), J.Int(b, "num"));
            }
            if (J.Int(g, "category") != 0)
            {
                u.GashaSteps[cn] = step;
            }
            u.GashaDraws[id] = drawn + 1;
            u.GashaTimes[id] = User.Time(DateTime.Now);
            u.AddCount(3);
            c.Add("r_gasha", J.Arr(results));
            GrantSections(c);
            Sections(c, "d_gasha", "d_gasha_step");
        }

        private JsonData ShopList(User u)
        {
            return J.Arr(m_data.Rows("m_shop", "shop").Select(s =>
            {
                int n;
                u.ShopBuys.TryGetValue(J.Int(s, "shop_cn"), out n);
                return J.Obj("shop_cn", J.Int(s, "shop_cn"), "buy_count", n);
            }));
        }

        private void ShopBuy(Call c)
        {
            User u = c.U;
            int cn = J.Int(c.P, "shop_cn");
            int count = Math.Max(1, J.Int(c.P, "change_cnt", 1));
            JsonData shop = m_data.Find("m_shop", "shop", "shop_cn", cn);
            if (shop == null)
            {
                throw new Warning("wrn_com_001", "商品が見つかりません。");
            }
            int bought;
            u.ShopBuys.TryGetValue(cn, out bought);
            if (J.Int(shop, "limit_buy") > 0 && bought + count > J.Int(shop, "limit_buy"))
            {
                throw new Warning("wrn_com_001", "購入回数の上限に達しています。");
            }
            Pay(u, m_data.Price(J.Int(shop, "price_cn")), count);
            foreach (JsonData goods in m_data.Rows("m_shop", "shop_goods").Where(x => J.Int(x, "shop_cn") == cn))
            {
                Grant(c, J.Int(goods, "content_type"), J.Int(goods, "content_cn"), J.Int(goods, "num") * count);
            }
            u.ShopBuys[cn] = bought + count;
            c.Add("r_shop_list", ShopList(u));
            GrantSections(c);
        }

        // The birthday as BirthDayPopUpManager sends it: "yyyy-MM-dd", encrypted with the client's key; none yet gives DateTime.MinValue.
        private DateTime Birth(User u)
        {
            return u.Birthday == null ? DateTime.MinValue : DateTime.ParseExact(ClientDecrypt(u.Birthday), "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        // A store purchase: the receipt is the store's purchase JSON, encrypted with the client's key (StoreManager). The shop
        // entry with its productId gives its goods, souls as paid souls.
        private void Purchase(Call c)
        {
            string product = J.Str(JsonMapper.ToObject(ClientDecrypt(J.Str(c.P, "receipt"))), "productId");
            JsonData shop = m_data.Rows("m_shop", "shop").FirstOrDefault(x => J.Str(x, "product_id") == product);
            if (shop == null)
            {
                throw new Warning("wrn_com_001", "商品が見つかりません。");
            }
            foreach (JsonData goods in m_data.Rows("m_shop", "shop_goods").Where(x => J.Int(x, "shop_cn") == J.Int(shop, "shop_cn")))
            {
                if (J.Int(goods, "content_type") == 10)
                {
                    c.U.Paid += J.Int(goods, "num");
                    continue;
                }
                Grant(c, J.Int(goods, "content_type"), J.Int(goods, "content_cn"), J.Int(goods, "num"));
            }
            GrantSections(c);
        }

        // The client's AESEncryptUtil scheme (AES-CBC, PKCS7, Base64) with the key and IV in server.json.
        private string ClientDecrypt(string text)
        {
            using (RijndaelManaged aes = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (ICryptoTransform decryptor = aes.CreateDecryptor(s_utf8.GetBytes(J.Str(m_data.Settings, "client_key")), s_utf8.GetBytes(J.Str(m_data.Settings, "client_iv"))))
            {
                byte[] data = Convert.FromBase64String(text);
                return s_utf8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private void ItemConsume(Call c)
        {
            User u = c.U;
            int cn = J.Int(c.P, "item_cn");
            int num = Math.Max(1, J.Int(J.Get(c.P, "item_params"), "num", 1));
            JsonData item = m_data.Item(cn);
            if (item == null || u.ItemCount(cn) < num)
            {
                throw Short(J.Str(item, "name") ?? "アイテム");
            }
            u.Items[cn] = u.ItemCount(cn) - num;
            int value = J.Int(item, "effect_val") * num;
            switch (J.Int(item, "effect_type"))
            {
                case 1:
                    u.SetStamina(u.StaminaNow(m_data) + value);
                    break;
                case 2:
                    u.RaidNow += value;
                    break;
            }
            // ItemUseBase takes the used count off itself, so the item counts are not sent.
            Sections(c, "d_user");
        }

        #endregion

        #region team, models, energies

        private Team FindTeam(Call c)
        {
            int type = J.Int(c.P, "type", 1);
            int no = J.Int(c.P, "team_no");
            Team t = c.U.Teams.FirstOrDefault(x => x.Type == type && x.No == no);
            if (t == null)
            {
                throw new Warning("wrn_inp_001", "チームが見つかりません。");
            }
            return t;
        }

        private void TeamBuild(Call c)
        {
            Team t = FindTeam(c);
            if (J.Has(c.P, "name"))
            {
                t.Name = J.Str(c.P, "name");
            }
            if (J.Has(c.P, "equip"))
            {
                t.Equip = J.Arr(J.Items(J.Get(c.P, "equip")).Select(e =>
                {
                    int model = J.Int(e, "model_id");
                    return Equip(J.Int(e, "position"), c.U.Models.Any(m => m.Id == model) ? model : 0, e);
                }));
            }
            c.Add("d_team", c.U.DTeam());
        }

        private void TeamMain(Call c)
        {
            Team main = FindTeam(c);
            foreach (Team t in c.U.Teams.Where(x => x.Type == main.Type))
            {
                t.Main = t == main ? 1 : 0;
            }
            c.Add("d_team", c.U.DTeam());
        }

        private void ModelUnlock(Call c)
        {
            int cn = J.Int(c.P, "model_cn");
            JsonData model = m_data.Model(cn);
            if (model == null || c.U.Models.Any(m => m.Cn == cn))
            {
                throw new Warning("wrn_com_001", "このキャラクターは入手できません。");
            }
            Pay(c.U, m_data.Price(J.Int(model, "unlock_price_cn")));
            AddModel(c.U, cn);
            Sections(c, "d_vmoney", "d_item", "d_char", "d_model");
        }

        private void ModelRarityUp(Call c)
        {
            int id = J.Int(c.P, "model_id");
            Model m = c.U.Models.FirstOrDefault(x => x.Id == id);
            if (m == null || m_data.ModelRarity(m.Cn, m.Rarity + 1) == null)
            {
                throw new Warning("wrn_com_001", "これ以上進化できません。");
            }
            Pay(c.U, m_data.Price(J.Int(m_data.ModelRarity(m.Cn, m.Rarity), "rar_price_cn")));
            m.Rarity++;
            Sections(c, "d_vmoney", "d_item", "d_model");
        }

        private Energy FindEnergy(User u, int id)
        {
            Energy e = u.Energies.FirstOrDefault(x => x.Id == id);
            if (e == null)
            {
                throw new Warning("wrn_inp_001", "カードが見つかりません。");
            }
            return e;
        }

        // Removes material energies (never the base one) and returns them; the reply lists them in d_energy_del.
        private List<Energy> TakeMaterials(Call c, IEnumerable<int> ids, int baseId)
        {
            List<Energy> taken = ids.Where(id => id != 0 && id != baseId).Distinct().Select(id => FindEnergy(c.U, id)).ToList();
            foreach (Energy e in taken)
            {
                c.U.Energies.Remove(e);
            }
            if (taken.Count > 0)
            {
                c.Add("d_energy_del", J.Arr(taken.Select(e => J.Obj("energy_id", e.Id, "energy_cn", e.Cn))));
            }
            return taken;
        }

        // Material exp as the power-up screen counts it: 1.5 times, rounded up, when the attribute matches the base card's.
        private static int SameAttrExp(int exp, bool same)
        {
            return same ? (int)Math.Ceiling(exp * 1.5) : exp;
        }

        private void EnergyPowerUp(Call c)
        {
            User u = c.U;
            Energy target = FindEnergy(u, J.Int(c.P, "base_energy_id"));
            int rarity = m_data.EnergyRarity(target.Cn);
            List<int> ids = J.Items(J.Get(c.P, "material_energy_list")).Select(x => J.Int(x, "energy_id")).ToList();
            List<JsonData> items = J.Items(J.Get(c.P, "material_item_list")).ToList();
            ids.Where(id => id != 0).ToList().ForEach(id => FindEnergy(u, id));
            foreach (JsonData i in items)
            {
                if (u.ItemCount(J.Int(i, "item_cn")) < J.Int(i, "num"))
                {
                    throw Short(J.Str(m_data.Item(J.Int(i, "item_cn")), "name") ?? "アイテム");
                }
            }
            // The skill-up (skill_up_item set) takes the skill-up items (type 3) of the skill level's pow_item_price_cn, as SkillUpItem counts them.
            JsonData mst = m_data.Energy(target.Cn);
            int skillCn = J.Int(m_data.EnergyGroup(target.Cn), "skill_cn");
            JsonData skillLevel = m_data.Rows("m_skill", "skill_level").FirstOrDefault(r => J.Int(r, "skill_cn") == skillCn && J.Int(r, "level") == target.SkillLv && J.Int(r, "seq_no") == 1);
            int skillLvMax = SkillLvMax(skillCn);
            if (J.Int(c.P, "skill_up_item") != 0 && target.SkillLv >= skillLvMax)
            {
                throw new Warning("wrn_com_001", "これ以上スキルレベルを上げられません。");
            }
            List<JsonData> skillItems = J.Int(c.P, "skill_up_item") == 0 ? new List<JsonData>() : m_data.Rows("m_price").Where(p => J.Int(p, "price_cn") ==
                J.Int(skillLevel, "pow_item_price_cn") && J.Int(p, "content_type") == 30 && J.Int(m_data.Item(J.Int(p, "content_cn")), "type") == 3).ToList();
            JsonData lacking = skillItems.FirstOrDefault(p => u.ItemCount(J.Int(p, "content_cn")) < J.Int(p, "num"));
            if (lacking != null)
            {
                throw Short(J.Str(m_data.Item(J.Int(lacking, "content_cn")), "name"));
            }
            // The coins the screen asks for (GetAllCoin): the level price per material (each card and each item piece) and, with
            // the skill-up item, the coin rows of the skill level's pow_price_cn and pow_item_price_cn (GetNeedSkillCoin).
            int coins = (ids.Count + items.Sum(i => J.Int(i, "num"))) * J.Int(m_data.Price(J.Int(m_data.EnergyLevel(rarity, target.Level), "pow_price_cn")), "num");
            coins += J.Int(c.P, "skill_up_item") == 0 ? 0 : m_data.Rows("m_price").Where(p => J.Int(p, "content_type") == 30 && J.Int(p, "content_cn") == 1 &&
                (J.Int(p, "price_cn") == J.Int(skillLevel, "pow_price_cn") || J.Int(p, "price_cn") == J.Int(skillLevel, "pow_item_price_cn"))).Sum(p => J.Int(p, "num"));
            Pay(u, J.Obj("content_type", 30, "content_cn", 1, "num", coins));
            skillItems.ForEach(p => Pay(u, p));
            int exp = 0;
            foreach (Energy e in TakeMaterials(c, ids, target.Id))
            {
                JsonData m = m_data.Energy(e.Cn);
                exp += SameAttrExp(J.Int(m_data.EnergyLevel(m_data.EnergyRarity(e.Cn), e.Level), "material_exp"), J.Int(m, "attr") == J.Int(mst, "attr"));
                target.SkillLv += J.Int(m, "energy_init_cn") == J.Int(mst, "energy_init_cn") ? 1 : 0;
            }
            foreach (JsonData i in items)
            {
                int cn = J.Int(i, "item_cn");
                u.Items[cn] = u.ItemCount(cn) - J.Int(i, "num");
                JsonData item = m_data.Item(cn);
                exp += J.Int(item, "type") != 1 ? 0 : SameAttrExp(J.Int(item, "effect_val") * J.Int(i, "num"), J.Int(item, "effect_cn") == J.Int(mst, "attr"));
            }
            target.Exp += exp;
            JsonData next;
            while ((next = m_data.EnergyLevel(rarity, target.Level + 1)) != null && target.Exp >= J.Int(next, "need_exp"))
            {
                target.Level++;
            }
            if (J.Int(c.P, "skill_up_item") != 0)
            {
                target.SkillLv++;
            }
            target.SkillLv = Math.Min(skillLvMax, target.SkillLv);
            u.AddCount(4);
            Sections(c, "d_item", "d_energy");
        }

        private void EnergyRankUp(Call c)
        {
            Energy target = FindEnergy(c.U, J.Int(c.P, "base_energy_id"));
            JsonData mst = m_data.Energy(target.Cn);
            if (J.Int(mst, "evo_energy_cn") == 0)
            {
                throw new Warning("wrn_com_001", "このカードは進化できません。");
            }
            Pay(c.U, m_data.Price(J.Int(mst, "evo_price_cn")));
            target.Cn = J.Int(mst, "evo_energy_cn");
            target.Level = 1;
            target.Exp = 0;
            Sections(c, "d_item", "d_energy");
        }

        private void EnergySkillUp(Call c)
        {
            Energy target = FindEnergy(c.U, J.Int(c.P, "energy_id"));
            target.SkillLv = Math.Min(SkillLvMax(J.Int(m_data.EnergyGroup(target.Cn), "skill_cn")), target.SkillLv + TakeMaterials(c, J.Items(J.Get(c.P, "material_energy_list")).Select(x => J.Int(x, "energy_id")), target.Id).Count);
            Sections(c, "d_energy");
        }

        // The highest m_skill level of a skill.
        private int SkillLvMax(int skillCn)
        {
            return m_data.Rows("m_skill", "skill_level").Where(r => J.Int(r, "skill_cn") == skillCn).Select(r => J.Int(r, "level")).DefaultIfEmpty(1).Max();
        }

        private void EnergyProtect(Call c)
        {
            foreach (JsonData x in J.Items(J.Get(c.P, "energy_list")))
            {
                FindEnergy(c.U, J.Int(x, "energy_id")).Protect = J.Int(x, "protect");
            }
            Sections(c, "d_energy");
        }

        private void AssetsSell(Call c)
        {
            List<int> ids = J.Items(J.Get(c.P, "energy_list")).Select(x => J.Int(x, "energy_id")).ToList();
            if (ids.Select(id => FindEnergy(c.U, id)).Any(e => e.Protect == 1))
            {
                throw new Warning("wrn_com_001", "ロック中のカードは売却できません。");
            }
            // A card sells for the sales rows of its group and of its level row, as the sell screen adds them up.
            foreach (Energy e in TakeMaterials(c, ids, 0))
            {
                int group = J.Int(m_data.EnergyGroup(e.Cn), "sales_cn");
                int level = J.Int(m_data.EnergyLevel(m_data.EnergyRarity(e.Cn), e.Level), "sales_cn");
                foreach (int sales in new[] { group, level })
                {
                    foreach (JsonData s in m_data.Rows("m_sales").Where(r => J.Int(r, "sales_cn") == sales))
                    {
                        Grant(c, J.Int(s, "content_type"), J.Int(s, "content_cn"), J.Int(s, "num"));
                    }
                }
            }
            Sections(c, "d_vmoney", "d_item");
        }

        #endregion

        #region quests and missions

        private JsonData QuestList(User u)
        {
            return J.Arr(m_data.Quests().Select(q =>
            {
                int type = J.Int(q, "quest_type");
                int cn = J.Int(q, "quest_cn");
                int[] state = u.Quest(type, cn);
                return J.Obj("quest_type", type, "quest_cn", cn, "quest_no", J.Int(q, "quest_no"), "is_unlock", IsUnlocked(u, q) ? 1 : 0,
                    "execute_cnt", state[0], "clear_cnt", state[1], "quest_free_info", null);
            }).Concat(AgentQuests(u, AgentType)).Concat(AgentQuests(u, FreeType)));
        }

        private static bool IsUnlocked(User u, JsonData q)
        {
            int need = J.Int(q, "unlock_quest_cn");
            return need == 0 || u.Quests.Any(kv => kv.Key.EndsWith(":" + need, StringComparison.Ordinal) && kv.Value[1] > 0);
        }

        private JsonData Quest(Call c)
        {
            JsonData q = m_data.Quest(J.Int(c.P, "quest_type"), J.Int(c.P, "quest_cn"));
            if (q == null || !IsUnlocked(c.U, q))
            {
                throw new Warning("wrn_qst_007", "クエストが見つかりません。");
            }
            return q;
        }

        // Pays the quest's price: items, raid points for raids, else stamina.
        private void QuestStart(Call c)
        {
            User u = c.U;
            JsonData q = Quest(c);
            int type = J.Int(q, "quest_type");
            JsonData price = m_data.Price(J.Int(q, "price_cn"));
            int num = J.Int(price, "num");
            if (J.Int(price, "content_type") == 30)
            {
                Pay(u, price);
            }
            else if (type == 100)
            {
                if (u.RaidNow < num)
                {
                    throw Short("ポイント");
                }
                u.RaidNow -= num;
            }
            else
            {
                int stamina = u.StaminaNow(m_data);
                if (stamina < num)
                {
                    throw Short("スタミナ");
                }
                u.SetStamina(stamina - num);
            }
            u.Quest(type, J.Int(q, "quest_cn"))[0]++;
            u.BattleType = type;
            u.BattleCn = J.Int(q, "quest_cn");
            u.BattleRetry = 0;
            u.BattleTeam = J.Int(c.P, "team_no");
            c.Add("r_retry", J.Obj("now_count", 0, "rest_count", J.Int(q, "retry_cnt", -1)));
            Sections(c, "d_user", "d_item");
        }

        private void QuestRetry(Call c)
        {
            JsonData q = m_data.Quest(c.U.BattleType, c.U.BattleCn);
            if (J.Has(q, "retry_cnt") && c.U.BattleRetry >= J.Int(q, "retry_cnt"))
            {
                throw new Warning("wrn_com_001", "これ以上コンティニューできません。");
            }
            Pay(c.U, J.Obj("content_type", 10, "content_cn", 0, "num", 1));
            c.U.BattleRetry++;
            c.Add("r_retry", J.Obj("now_count", c.U.BattleRetry, "rest_count", J.Has(q, "retry_cnt") ? J.Int(q, "retry_cnt") - c.U.BattleRetry : -1));
            Sections(c, "d_vmoney");
        }

        // A cleared quest gives its exp, coins, one draw from each of its reward lots and relation points in the team used.
        // campaign_rate multiplies num on the client: 1 when no campaign runs.
        private void QuestEnd(Call c)
        {
            User u = c.U;
            JsonData q = Quest(c);
            int type = J.Int(q, "quest_type");
            int cn = J.Int(q, "quest_cn");
            int clear = J.Int(c.P, "clear") != 0 ? 1 : 0;
            List<JsonData> rewards = new List<JsonData>();
            Team team = u.Teams.FirstOrDefault(t => t.Type == 1 && t.No == u.BattleTeam);
            List<JsonData> equip = team == null ? new List<JsonData>() : J.Items(team.Equip).ToList();
            JsonData ranking = RankingPoints(u, q, clear, equip);
            if (clear == 1)
            {
                AddRelations(u, equip);
                u.Quest(type, cn)[1]++;
                u.AddCount(2);
                AddExp(u, J.Int(q, "exp_user"));
                if (J.Int(q, "reward_coin") > 0)
                {
                    Grant(c, 30, 1, J.Int(q, "reward_coin"));
                    rewards.Add(J.Obj("reward_type", "reward_coin", "content_type", 30, "content_cn", 1, "num", J.Int(q, "reward_coin"), "campaign_rate", 1));
                }
                for (int i = 1; i <= 3; i++)
                {
                    JsonData lot = m_data.DrawLot(J.Int(q, "reward_lot_cn" + i), m_random);
                    if (lot != null)
                    {
                        Grant(c, J.Int(lot, "content_type"), J.Int(lot, "content_cn"), J.Int(lot, "num"));
                        rewards.Add(J.Obj("reward_type", "reward_lot_cn" + i, "content_type", J.Int(lot, "content_type"),
                            "content_cn", J.Int(lot, "content_cn"), "num", J.Int(lot, "num"), "campaign_rate", 1));
                    }
                }
            }
            u.BattleType = 0;
            u.BattleCn = 0;
            c.Add("r_quest_result", J.Arr(new[] { J.Obj("quest_type", type, "quest_cn", cn, "result", clear, "quest_reward", J.Arr(rewards),
                "ex_battle_ranking", ranking, "acall_answer", null) }));
            c.Add("r_quest_list", QuestList(u));
            GrantSections(c);
        }

        // Each two characters of the team add the relation_personal points of their rank to each other, ranked up by m_relation.
        private void AddRelations(User u, List<JsonData> equip)
        {
            List<Char> chars = equip.Select(e => u.Models.FirstOrDefault(m => m.Id == J.Int(e, "model_id"))).Where(m => m != null)
                .Select(m => u.Chars.FirstOrDefault(x => x.Cn == J.Int(m_data.Model(m.Cn), "char_cn"))).Where(x => x != null).Distinct().ToList();
            foreach (Char from in chars)
            {
                foreach (Char to in chars.Where(x => x != from))
                {
                    int[] r = from.Relation(to.Cn);
                    r[1] += J.Int(m_data.Rows("m_relation", "relation_personal").FirstOrDefault(p => J.Int(p, "from_char_cn") == from.Cn &&
                        J.Int(p, "to_char_cn") == to.Cn && J.Int(p, "rank") == r[0]), "add_relation_pt");
                    r[0] = m_data.Rows("m_relation", "relation").Where(x => J.Int(x, "need_relation_pt") <= r[1]).Select(x => J.Int(x, "rank")).DefaultIfEmpty(1).Max();
                }
            }
        }

        // An EX battle of a running ranking (ranking_cn) adds its ranking_pt when cleared, raised by the bonus_rate of each
        // ex_battle_energy card of the quest in the team; the answer is the result screen's ex_battle_ranking.
        private JsonData RankingPoints(User u, JsonData q, int clear, List<JsonData> equip)
        {
            int rankingCn = J.Int(q, "ranking_cn");
            if (rankingCn == 0)
            {
                return null;
            }
            HashSet<int> cards = new HashSet<int>(equip.SelectMany(e => e.Keys.Where(k => k.Contains("energy_id")).Select(k => J.Int(e, k)))
                .Select(id => u.Energies.FirstOrDefault(x => x.Id == id)).Where(x => x != null).Select(x => x.Cn));
            int bonus = 100 + m_data.Rows("m_ex_battle", "ex_battle_energy").Where(x => J.Int(x, "quest_cn") == J.Int(q, "quest_cn") &&
                cards.Contains(J.Int(x, "energy_cn"))).Sum(x => J.Int(x, "bonus_rate"));
            int pt = clear == 1 && !RankingEnded(rankingCn) ? J.Int(q, "ranking_pt") * bonus / 100 : 0;
            u.RankingPts[rankingCn] = u.RankingPt(rankingCn) + pt;
            return J.Obj("total_energy_bonus", bonus, "total_ranking_pt", pt);
        }

        private bool RankingEnded(int rankingCn)
        {
            JsonData r = m_data.Find("m_ranking", "ranking", "ranking_cn", rankingCn);
            DateTime end;
            return r != null && DateTime.TryParse(J.Str(r, "end_time"), out end) && end < DateTime.Now;
        }

        // Status 0: not achieved, 1: achieved, 2: received. Progress comes from the player's counters.
        private JsonData MissionList(User u)
        {
            return J.Arr(m_data.Rows("m_mission").Select(m =>
            {
                int cn = J.Int(m, "mission_cn");
                int need = Math.Max(1, J.Int(m, "need_cnt"));
                int progress = Math.Min(need, u.Count(J.Int(m, "need_cnd")));
                int status = u.MissionsDone.Contains(cn) ? 2 : progress >= need ? 1 : 0;
                return J.Obj("mission_cn", cn, "status", status, "progress", progress, "limit_time", J.Str(m, "end_time") ?? "0000-00-00");
            }));
        }

        private void MissionReceive(Call c)
        {
            int cn = J.Int(c.P, "mission_cn");
            JsonData state = J.Items(MissionList(c.U)).FirstOrDefault(x => J.Int(x, "mission_cn") == cn);
            if (J.Int(state, "status") != 1)
            {
                throw new Warning("wrn_com_001", "このミッションの報酬は受け取れません。");
            }
            JsonData m = m_data.Find("m_mission", null, "mission_cn", cn);
            c.U.MissionsDone.Add(cn);
            Grant(c, J.Int(m, "content_type"), J.Int(m, "content_cn"), J.Int(m, "num"));
            c.Add("r_mission_list", MissionList(c.U));
            GrantSections(c);
        }

        #endregion

        #region other players

        private JsonData FollowList(User u)
        {
            return J.Arr(m_users.Where(o => o != u && (u.Follows.ContainsKey(o.UserId) || o.Follows.ContainsKey(u.UserId))).Select(o => o.FollowEntry(u)));
        }

        // An unknown id answers one entry without login_time, which the client shows as an invalid user.
        private void FollowSearch(Call c)
        {
            string id = J.Str(c.P, "user_id");
            User o = m_users.FirstOrDefault(x => x.UserId == id && x != c.U);
            JsonData entry = o != null ? o.FollowEntry(c.U) : J.Obj("follow_id", null, "status", null, "user_id", id ?? string.Empty,
                "name", string.Empty, "rank", 0, "login_time", null, "status_time", null, "model_cn", 0);
            c.Add("r_follow_list", J.Arr(new[] { entry }));
        }

        private void Follow(Call c, bool follow)
        {
            User u = c.U;
            string id = J.Str(c.P, "user_id");
            User o = m_users.FirstOrDefault(x => x.UserId == id && x != u);
            if (o == null)
            {
                throw new Warning("wrn_flw_001", "ユーザーが見つかりません。");
            }
            if (!follow)
            {
                u.Follows.Remove(id);
            }
            else if (!u.Follows.ContainsKey(id))
            {
                if (u.Follows.Count >= J.Int(m_data.Find("m_user", null, "rank", u.Rank), "follow_max", 20))
                {
                    throw new Warning("wrn_flw_002", "これ以上フォローできません。");
                }
                u.Follows[id] = User.Time(DateTime.Now);
            }
            c.Add("r_follow_list", FollowList(u));
        }

        // Every player on this server, ordered by the points of the requested ranking_cn. ranking_rate is the top percentage
        // times 10000. Fixed and history answer the standings kept when the ranking's period ended; before that none, which
        // the ranking screen shows as still being counted.
        private void Ranking(Call c, bool live)
        {
            int cn = J.Int(c.P, "ranking_cn");
            List<User> order = m_users.OrderByDescending(x => x.RankingPt(cn)).ThenBy(x => x.Number).ToList();
            if (!live && m_finalStandings.ContainsKey(cn))
            {
                order = m_finalStandings[cn];
            }
            else if (!live && RankingEnded(cn))
            {
                m_finalStandings[cn] = order;
            }
            else if (!live)
            {
                order = new List<User>();
            }
            Func<User, JsonData> entry = x =>
            {
                int rank = order.IndexOf(x) + 1;
                Model leader = x.LeaderModel();
                int status = J.Int(x.FollowEntry(c.U), "status");
                return J.Obj("ranking", rank, "ranking_rate", (int)(rank * 1000000L / order.Count), "name", x.Name, "user_id", x.UserId,
                    "follow_status", x == c.U ? 0 : status, "ranking_pt", x.RankingPt(cn), "model_cn", leader == null ? 0 : leader.Cn);
            };
            int self = order.IndexOf(c.U);
            c.Add("r_ranking", J.Obj("ranking_count", order.Count, "ranking_self", self < 0 ? null : entry(c.U),
                "ranking_up_class", self < 0 ? null : entry(order[Math.Max(0, self - 1)]),
                "ranking_around", J.Arr(self < 0 ? new JsonData[0] : order.Skip(Math.Max(0, self - 5)).Take(11).Select(entry)),
                "ranking_top", J.Arr(order.Take(10).Select(entry))));
        }

        #endregion
    }
}
