// Stand-in for the game's server: free agent (dispatch) quests, type 21, and free battles, type 20, built from m_quest_free, and the help calls (Acall).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace HeroServer
{
    public partial class GameServer
    {
        private const int AgentType = 21;
        private const int FreeType = 20;

        // One dispatch per player and quest: status 0 open, 1 sent (2, finished, once End has passed), 3 reported
        // (kept with its model for the result screens, open again the next day).
        private class Agent
        {
            public int Status, ModelId;
            public DateTime Start, End;
            public User Helper;
        }

        // A help call posted with a dispatch (acall_help != 0): other players answer it for assemble points until it ends.
        private class Help
        {
            public string Id;
            public User Owner;
            public Agent Agent;
            public int Location;
            public string Detail;
            public readonly HashSet<User> Answered = new HashSet<User>();
        }

        private const int HelpPoint = 10;
        private readonly Dictionary<string, Agent> m_agents = new Dictionary<string, Agent>();
        private readonly List<Help> m_helps = new List<Help>();

        private Agent AgentOf(User u, int cn)
        {
            Agent a;
            if (!m_agents.TryGetValue(u.UserId + ":" + cn, out a))
            {
                a = new Agent();
                m_agents[u.UserId + ":" + cn] = a;
            }
            return a;
        }

        // Quest row i of m_quest_free takes its text and place from element_a row i and its numbers from element_b row i.
        private IEnumerable<JsonData[]> AgentRows(int type = AgentType)
        {
            List<JsonData> a = m_data.Rows("m_quest_free", "quest_free_element_a").ToList();
            List<JsonData> b = m_data.Rows("m_quest_free", "quest_free_element_b").ToList();
            foreach (JsonData q in m_data.Rows("m_quest_free", "quest_free").Where(x => J.Int(x, "quest_type") == type))
            {
                int id = J.Int(q, "id");
                JsonData ea = a.FirstOrDefault(x => J.Int(x, "id") == id);
                JsonData eb = b.FirstOrDefault(x => J.Int(x, "id") == id);
                if (eb != null)
                {
                    yield return new[] { q, ea, eb };
                }
            }
        }

        // The quest list entries of the agent quests or free battles (never sent, so always open), with quest_free_info as the client reads it.
        private IEnumerable<JsonData> AgentQuests(User u, int type)
        {
            DateTime today = DateTime.Today;
            foreach (JsonData[] r in AgentRows(type))
            {
                int cn = J.Int(r[0], "quest_cn");
                Agent a = AgentOf(u, cn);
                int[] state = u.Quest(type, cn);
                if (a.Status == 3 && a.End.Date < today)
                {
                    a.Status = 0;
                }
                bool open = a.Status == 0;
                JsonData info = J.Obj("detail", J.Str(r[1], "name") ?? string.Empty, "difficulty", J.Int(r[2], "difficulty"), "level", J.Int(r[2], "level"),
                    "generate_time", J.Str(r[0], "generate_time"), "limit_time", J.Str(r[0], "limit_time"),
                    "start_time", User.Time(open ? today : a.Start), "end_time", User.Time(open ? today.AddDays(1).AddSeconds(-1) : a.End),
                    "status", a.Status == 1 && DateTime.Now >= a.End ? 2 : a.Status, "only", J.Int(r[2], "only"), "acall", J.Int(r[2], "acall"), "prologue", 0,
                    "location_cn", J.Int(r[1], "value", 1), "who", 0, "what", 0, "group_cn", 1, "action", 0, "epilogue", 0, "team_cn", J.Int(r[2], "team_cn"),
                    "rarity", J.Int(r[2], "rarity"), "time_limit", null, "retry_cnt", J.Get(r[2], "retry_cnt"), "exp_user", J.Int(r[2], "exp_user"),
                    "reward_coin", J.Int(r[2], "reward_coin"), "reward_lot_cn1", J.Int(r[2], "reward_lot_cn1"), "reward_lot_cn2", J.Int(r[2], "reward_lot_cn2"),
                    "reward_lot_cn3", J.Int(r[2], "reward_lot_cn3"), "special_reward_lot_cn", J.Int(r[2], "special_reward_lot_cn"),
                    "send_time", J.Int(r[2], "send_time"), "price_cn", J.Int(r[2], "price_cn"), "send_model_id", open ? (int?)null : a.ModelId,
                    "gsuccess_rate", 0, "acall_answer", open ? null : HelperEntry(a.Helper));
                yield return J.Obj("quest_type", type, "quest_cn", cn, "quest_no", J.Int(r[0], "id"), "is_unlock", 1,
                    "execute_cnt", state[0], "clear_cnt", state[1], "quest_free_info", info);
            }
        }

        // Sends one of the player's models: pays the stamina price and starts the dispatch time.
        private void AgentStart(Call c)
        {
            User u = c.U;
            int cn = J.Int(c.P, "quest_cn");
            JsonData[] r = AgentRows().FirstOrDefault(x => J.Int(x[0], "quest_cn") == cn);
            Agent a = r == null ? null : AgentOf(u, cn);
            if (a == null || a.Status != 0)
            {
                throw new Warning("wrn_qst_007", "クエストが見つかりません。");
            }
            int model = J.Int(c.P, "send_model_id");
            if (u.Models.All(m => m.Id != model) || m_agents.Any(kv => kv.Key.StartsWith(u.UserId + ":", StringComparison.Ordinal) && kv.Value.Status == 1 && kv.Value.ModelId == model))
            {
                throw new Warning("wrn_com_001", "このキャラクターは派遣できません。");
            }
            int num = J.Int(m_data.Price(J.Int(r[2], "price_cn")), "num");
            int stamina = u.StaminaNow(m_data);
            if (stamina < num)
            {
                throw Short("スタミナ");
            }
            u.SetStamina(stamina - num);
            u.Quest(AgentType, cn)[0]++;
            a.Status = 1;
            a.ModelId = model;
            a.Start = DateTime.Now;
            a.End = a.Start.AddSeconds(J.Int(r[2], "send_time"));
            a.Helper = null;
            if (J.Int(c.P, "acall_help") != 0)
            {
                m_helps.Add(new Help { Id = NewCode(), Owner = u, Agent = a, Location = J.Int(r[1], "value", 1), Detail = J.Str(r[1], "name") ?? string.Empty });
            }
            c.Add("r_quest_list", QuestList(u));
            Sections(c, "d_user", "d_item");
        }

        // Ends every dispatch whose time is over: grants its exp, coins and reward lots.
        private void AgentEnd(Call c)
        {
            User u = c.U;
            List<JsonData> results = new List<JsonData>();
            foreach (JsonData[] r in AgentRows())
            {
                int cn = J.Int(r[0], "quest_cn");
                Agent a = AgentOf(u, cn);
                if (a.Status != 1 || DateTime.Now < a.End)
                {
                    continue;
                }
                List<JsonData> rewards = new List<JsonData>();
                AddExp(u, J.Int(r[2], "exp_user"));
                if (J.Int(r[2], "reward_coin") > 0)
                {
                    Grant(c, 30, 1, J.Int(r[2], "reward_coin"));
                    rewards.Add(J.Obj("reward_type", "reward_coin", "content_type", 30, "content_cn", 1, "num", J.Int(r[2], "reward_coin"), "campaign_rate", 1));
                }
                for (int i = 1; i <= 3; i++)
                {
                    JsonData lot = m_data.DrawLot(J.Int(r[2], "reward_lot_cn" + i), m_random);
                    if (lot != null)
                    {
                        Grant(c, J.Int(lot, "content_type"), J.Int(lot, "content_cn"), J.Int(lot, "num"));
                        rewards.Add(J.Obj("reward_type", "reward_lot_cn" + i, "content_type", J.Int(lot, "content_type"),
                            "content_cn", J.Int(lot, "content_cn"), "num", J.Int(lot, "num"), "campaign_rate", 1));
                    }
                }
                u.Quest(AgentType, cn)[1]++;
                a.Status = 3;
                results.Add(J.Obj("quest_type", AgentType, "quest_cn", cn, "result", 1, "quest_reward", J.Arr(rewards),
                    "ex_battle_ranking", null, "acall_answer", HelperEntry(a.Helper)));
            }
            c.Add("r_quest_result", J.Arr(results));
            c.Add("r_quest_list", QuestList(u));
            GrantSections(c);
        }

        private static JsonData HelperEntry(User helper)
        {
            Model leader = helper == null ? null : helper.LeaderModel();
            return helper == null ? null : J.Obj("status", 1, "user_id", helper.UserId, "name", helper.Name, "rank", helper.Rank, "model_cn", leader == null ? 0 : leader.Cn);
        }

        // The open help calls of other players, as the viewer sees their follow status.
        private void AcallInfo(Call c)
        {
            DateTime now = DateTime.Now;
            c.Add("d_acall_help", J.Obj("generate_time", User.Time(now), "help_info", J.Arr(m_helps
                .Where(h => h.Owner != c.U && h.Agent.Status == 1 && now < h.Agent.End && !h.Answered.Contains(c.U))
                .Select(h => J.Obj("help_info_id", h.Id, "start_time", User.Time(h.Agent.Start), "end_time", User.Time(h.Agent.End),
                    "status", J.Int(h.Owner.FollowEntry(c.U), "status"), "user_id", h.Owner.UserId, "name", h.Owner.Name, "rank", h.Owner.Rank,
                    "model_cn", h.Owner.LeaderModel() == null ? 0 : h.Owner.LeaderModel().Cn, "location_cn", h.Location, "detail", h.Detail,
                    "point", HelpPoint)))));
        }

        // Answering a running call gives the answerer its assemble points; the first answerer helps the dispatch.
        private void AcallAnswer(Call c)
        {
            string id = J.Str(c.P, "help_info_id");
            Help h = m_helps.FirstOrDefault(x => x.Id == id);
            if (h == null || h.Owner == c.U || h.Agent.Status != 1 || DateTime.Now >= h.Agent.End || !h.Answered.Add(c.U))
            {
                throw new Warning("wrn_asc_001", "この事件はすでに沈静化されました。");
            }
            if (h.Agent.Helper == null)
            {
                h.Agent.Helper = c.U;
            }
            Grant(c, 30, 3, HelpPoint);
            Sections(c, "d_item");
        }
    }
}
