// Stand-in for the game's server: its own master data and settings, read from the Data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace HeroServer
{
    public class GameData
    {
        private readonly Dictionary<string, byte[]> m_raw = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, JsonData> m_tables = new Dictionary<string, JsonData>();

        public GameData(string dir)
        {
            foreach (string path in Directory.GetFiles(Path.Combine(dir, "Master"), "m_*.json"))
            {
                string name = Path.GetFileNameWithoutExtension(path);
                m_raw[name] = File.ReadAllBytes(path);
                m_tables[name] = JsonMapper.ToObject(File.ReadAllText(path));
            }
            Settings = JsonMapper.ToObject(File.ReadAllText(Path.Combine(dir, "server.json")));
            AssetPaths = File.ReadAllLines(Path.Combine(dir, "assets.txt")).Select(s => s.Trim()).Where(s => s.Length > 0 && s[0] != '#').ToList();
        }

        public JsonData Settings { get; private set; }

        public List<string> AssetPaths { get; private set; }

        public IEnumerable<string> TableNames
        {
            get { return m_tables.Keys; }
        }

        public byte[] Raw(string name)
        {
            byte[] b;
            return m_raw.TryGetValue(name, out b) ? b : null;
        }

        public string Ver(string name)
        {
            return J.Str(m_tables[name], "ver");
        }

        // Rows of a table: "data" itself when it is a list, else the named list inside "data".
        public IEnumerable<JsonData> Rows(string name, string list = null)
        {
            JsonData data = m_tables[name]["data"];
            return J.Items(list == null ? data : data[list]);
        }

        public JsonData Find(string name, string list, string key, int value)
        {
            return Rows(name, list).FirstOrDefault(r => J.Int(r, key) == value);
        }

        public JsonData Item(int cn)
        {
            return Find("m_item", null, "item_cn", cn);
        }

        public JsonData Price(int cn)
        {
            return Find("m_price", null, "price_cn", cn);
        }

        public JsonData Model(int cn)
        {
            return Find("m_model", "model", "model_cn", cn);
        }

        public JsonData ModelRarity(int cn, int rarity)
        {
            return Rows("m_model", "model_rarity").FirstOrDefault(r => J.Int(r, "model_cn") == cn && J.Int(r, "rarity") == rarity);
        }

        public JsonData Energy(int cn)
        {
            return Find("m_energy", "energy", "energy_cn", cn);
        }

        public JsonData EnergyGroup(int cn)
        {
            return Find("m_energy", "energy_group", "energy_group_cn", J.Int(Energy(cn), "energy_group_cn"));
        }

        public int EnergyRarity(int cn)
        {
            return J.Int(EnergyGroup(cn), "rarity", 1);
        }

        public JsonData EnergyLevel(int rarity, int level)
        {
            return Rows("m_energy", "energy_level").FirstOrDefault(r => J.Int(r, "rarity") == rarity && J.Int(r, "level") == level);
        }

        // The quest row of any quest type: main and weekly quests, EX battles and raids; a free battle (type 20) takes
        // its numbers from the element_b row of its m_quest_free row.
        public JsonData Quest(int type, int cn)
        {
            JsonData free = type != 20 ? null : Rows("m_quest_free", "quest_free").FirstOrDefault(r => J.Int(r, "quest_type") == type && J.Int(r, "quest_cn") == cn);
            JsonData numbers = free == null ? null : Rows("m_quest_free", "quest_free_element_b").FirstOrDefault(r => J.Int(r, "id") == J.Int(free, "id"));
            if (numbers != null)
            {
                JsonData q = JsonMapper.ToObject(numbers.ToJson());
                q["quest_cn"] = cn;
                return q;
            }
            foreach (string[] t in new[] { new[] { "m_quest", null }, new[] { "m_ex_battle", "ex_battle" }, new[] { "m_raid", null } })
            {
                JsonData q = Rows(t[0], t[1]).FirstOrDefault(r => J.Int(r, "quest_type") == type && J.Int(r, "quest_cn") == cn);
                if (q != null)
                {
                    return q;
                }
            }
            return null;
        }

        public IEnumerable<JsonData> Quests()
        {
            return Rows("m_quest").Concat(Rows("m_ex_battle", "ex_battle")).Concat(Rows("m_raid"));
        }

        // The step of a step-up gasha that follows the last one drawn, 0 when there is none.
        public int NextGashaStep(int gashaCn, int drawn)
        {
            List<JsonData> steps = Rows("m_gasha", "gasha").Where(g => J.Int(g, "gasha_cn") == gashaCn).ToList();
            if (steps.Any(g => J.Int(g, "step_no") == drawn + 1))
            {
                return drawn + 1;
            }
            return steps.Any(g => J.Int(g, "step_type") == 2) ? 1 : 0;
        }

        // One weighted draw from the reward lot rows of a lot number, or null when it has none.
        public JsonData DrawLot(int lotCn, Random random)
        {
            List<JsonData> rows = Rows("m_reward_lot").Where(r => J.Int(r, "reward_lot_cn") == lotCn).ToList();
            int total = rows.Sum(r => Math.Max(1, J.Int(r, "weight")));
            int pick = random.Next(Math.Max(1, total));
            foreach (JsonData r in rows)
            {
                pick -= Math.Max(1, J.Int(r, "weight"));
                if (pick < 0)
                {
                    return r;
                }
            }
            return null;
        }
    }
}
