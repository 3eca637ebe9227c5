// Stand-in for the game's server: one player's state and its JSON sections (d_user, d_item, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

namespace HeroServer
{
    public class Energy
    {
        public int Id, Cn, Level = 1, Exp, SkillLv = 1, Protect = 2;
        public string Obtained;
    }

    public class Model
    {
        public int Id, Cn, Rarity = 1;
        public string Obtained;
    }

    public class Char
    {
        public int Id, Cn, ActivePt, Level = 1;
        private readonly Dictionary<int, int[]> m_relations = new Dictionary<int, int[]>();

        // Rank and points of the relation to another character.
        public int[] Relation(int charCn)
        {
            int[] r;
            if (!m_relations.TryGetValue(charCn, out r))
            {
                r = new[] { 1, 0 };
                m_relations[charCn] = r;
            }
            return r;
        }
    }

    public class Team
    {
        public int Id, Type, No, Main;
        public string Name;
        public JsonData Equip;
    }

    public class Present
    {
        public int Id, Type, Cn, Num;
        public int? Level, SkillLv;
        public string Message, Reason, Time, Limit;
    }

    public class User
    {
        public int Number;
        public string UserId, LoginId, Password, TransferPass, Birthday;
        public string Name = "";
        public int Rank = 1, Season = 1, Exp, Stamina, ExBattle, RaidNow, BoxMax, Free, Paid;
        public DateTime StaminaUpd, LastLogin;
        public int LoginDays, BirthdayYear;
        public readonly SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
        public readonly List<Energy> Energies = new List<Energy>();
        public readonly List<Model> Models = new List<Model>();
        public readonly List<Char> Chars = new List<Char>();
        public readonly List<Team> Teams = new List<Team>();
        public readonly SortedSet<int> Tutorials = new SortedSet<int>();
        public readonly SortedDictionary<int, int> GashaDraws = new SortedDictionary<int, int>();
        public readonly Dictionary<int, string> GashaTimes = new Dictionary<int, string>();
        public readonly Dictionary<int, int> GashaSteps = new Dictionary<int, int>();
        public readonly List<Present> Presents = new List<Present>();
        public readonly Dictionary<string, int[]> Quests = new Dictionary<string, int[]>();
        public readonly Dictionary<int, int> ShopBuys = new Dictionary<int, int>();
        public readonly HashSet<int> MissionsDone = new HashSet<int>();
        public readonly Dictionary<int, int> Counters = new Dictionary<int, int>();
        public readonly Dictionary<string, string> Follows = new Dictionary<string, string>();
        public int BattleType, BattleCn, BattleRetry, BattleTeam;
        public readonly Dictionary<int, long> RankingPts = new Dictionary<int, long>();
        private int m_nextId = 1;

        public int NextId()
        {
            return m_nextId++;
        }

        public static string Time(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public int Count(int counter)
        {
            int n;
            return Counters.TryGetValue(counter, out n) ? n : 0;
        }

        public void AddCount(int counter, int n = 1)
        {
            Counters[counter] = Count(counter) + n;
        }

        public int[] Quest(int type, int cn)
        {
            string key = type + ":" + cn;
            int[] q;
            if (!Quests.TryGetValue(key, out q))
            {
                q = new int[2];
                Quests[key] = q;
            }
            return q;
        }

        public long RankingPt(int rankingCn)
        {
            long n;
            return RankingPts.TryGetValue(rankingCn, out n) ? n : 0;
        }

        public int ItemCount(int cn)
        {
            int n;
            return Items.TryGetValue(cn, out n) ? n : 0;
        }

        // Stamina after the recovery of one point per 180 s since the last update, up to the rank's maximum.
        public int StaminaNow(GameData data)
        {
            int max = J.Int(data.Find("m_user", null, "rank", Rank), "stamina_max", 50);
            if (Stamina >= max)
            {
                return Stamina;
            }
            int recovered = (int)((DateTime.Now - StaminaUpd).TotalSeconds / 180);
            return Math.Min(max, Stamina + Math.Max(0, recovered));
        }

        public void SetStamina(int value)
        {
            Stamina = Math.Max(0, value);
            StaminaUpd = DateTime.Now;
        }

        public Model LeaderModel()
        {
            Team main = Teams.FirstOrDefault(t => t.Type == 1 && t.Main != 0);
            int id = main == null ? 0 : J.Items(main.Equip).Select(e => J.Int(e, "model_id")).FirstOrDefault(x => x != 0);
            return Models.FirstOrDefault(m => m.Id == id) ?? Models.FirstOrDefault();
        }

        public JsonData DUser()
        {
            return J.Obj("user_id", UserId, "name", Name, "rank", Rank, "season", Season, "exp", Exp,
                "stamina_now", Stamina, "stamina_upd", Time(StaminaUpd), "exbattle_now", ExBattle, "exbattle_upd", Time(StaminaUpd),
                "boxmax_energy", BoxMax, "raid_now", RaidNow);
        }

        public JsonData DVmoney()
        {
            return J.Obj("free", Free, "purchased", Paid);
        }

        public JsonData DItem()
        {
            return J.Arr(Items.Select(kv => J.Obj("item_id", kv.Key, "item_cn", kv.Key, "num", kv.Value)));
        }

        public JsonData DEnergy()
        {
            return J.Arr(Energies.Select(e => J.Obj("energy_id", e.Id, "energy_cn", e.Cn, "level", e.Level, "exp", e.Exp,
                "skill_lv", e.SkillLv, "protect", e.Protect, "obtain_time", e.Obtained)));
        }

        public JsonData DModel()
        {
            return J.Arr(Models.Select(m => J.Obj("model_id", m.Id, "model_cn", m.Cn, "rarity", m.Rarity, "obtain_time", m.Obtained)));
        }

        public JsonData DChar()
        {
            return J.Arr(Chars.Select(c => J.Obj("char_id", c.Id, "char_cn", c.Cn, "active_pt", c.ActivePt, "level", c.Level,
                "relation", J.Arr(Chars.Where(o => o != c).Select(o => J.Obj("char_cn", o.Cn, "rank", c.Relation(o.Cn)[0], "relation_pt", c.Relation(o.Cn)[1]))))));
        }

        public JsonData DTeam()
        {
            return J.Arr(Teams.Select(t => J.Obj("team_id", t.Id, "type", t.Type, "team_no", t.No, "name", t.Name, "main", t.Main, "equip", t.Equip)));
        }

        public JsonData DTutorial()
        {
            return J.Arr(Tutorials.Select(n => J.Obj("tutorial_no", n)));
        }

        public JsonData DGasha(GameData data)
        {
            return J.Arr(data.Rows("m_gasha", "gasha").Select(g =>
            {
                int id = J.Int(g, "id");
                int n;
                string t;
                GashaTimes.TryGetValue(id, out t);
                return J.Obj("gasha_id", id, "draw_time", t, "draw_cnt", GashaDraws.TryGetValue(id, out n) ? n : 0);
            }));
        }

        // The last step drawn of each step-up gasha (category != 0), 0 before the first draw.
        public int GashaStep(int gashaCn)
        {
            int n;
            return GashaSteps.TryGetValue(gashaCn, out n) ? n : 0;
        }

        public JsonData DGashaStep(GameData data)
        {
            return J.Arr(data.Rows("m_gasha", "gasha").Where(g => J.Int(g, "category") != 0).Select(g => J.Int(g, "gasha_cn")).Distinct()
                .Select(cn => J.Obj("gasha_cn", cn, "step_no", GashaStep(cn), "reset_time", null)));
        }

        public JsonData DPresent()
        {
            return J.Arr(Presents.Select(p => J.Obj("present_id", p.Id, "message", p.Message, "receive_time", p.Time, "limit_time", p.Limit,
                "content_type", p.Type, "content_cn", p.Cn, "num", p.Num, "reason", p.Reason, "delete_time", null,
                "level", p.Level, "skill_lv", p.SkillLv)));
        }

        // One entry of a follow list as another player (viewer) sees this player.
        public JsonData FollowEntry(User viewer)
        {
            string mine, theirs;
            bool following = viewer.Follows.TryGetValue(UserId, out mine);
            bool follower = Follows.TryGetValue(viewer.UserId, out theirs);
            int status = following && follower ? 3 : following ? 1 : follower ? 2 : 0;
            string time = following ? mine : theirs;
            Model leader = LeaderModel();
            return J.Obj("follow_id", Number, "status", status, "user_id", UserId, "name", Name, "rank", Rank,
                "login_time", Time(LastLogin), "status_time", time ?? Time(LastLogin), "model_cn", leader == null ? 0 : leader.Cn);
        }
    }
}
