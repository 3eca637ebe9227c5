/*
 * Holds the player rank each quest category needs before it unlocks, parsed from JSON, and maps
 * category enum values to display names. Lookups match the enum's numeric value against each row's
 * type field. When no row matches, they fall back to 0 or skip the category.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstQuestRank : MasterDataMember
    {
        /// <summary>
        /// The explicit numbers must equal the type values in the master rows, since lookups cast
        /// the enum to int.
        /// </summary>
        public enum Type
        {
            None,
            MainBattle = 10,
            FreeBattle = 20,
            FreeAgent = 21,
            WeekBattle = 30,
            EXBattle = 40,
            SportsFestival = 41,
            RaidBattle = 100,
        }
        private static readonly Dictionary<Type, string> s_typeName = new Dictionary<Type, string>
        {
            { Type.MainBattle, "ストーリークエスト" },
            { Type.FreeBattle, "HELPバトルクエスト" },
            { Type.FreeAgent, "HELP派遣クエスト" },
            { Type.WeekBattle, "トレーニング" },
            { Type.EXBattle, "EXBATTLE" },
            { Type.SportsFestival, "ランキングイベント" },
            { Type.RaidBattle, "Xクライシス" },
        };

        public class Data
        {
            public int id { get; set; }
            public int type { get; set; }
            public int unlock_rank { get; set; }
        }

        public string ver { get; set; }

        public List<Data> data { get; set; }

        public MstQuestRank()
        {
        }
        
        /// <summary>
        /// Returns 0 both when data is not loaded and when the type has no row, so a result of 0
        /// cannot tell a missing row from a rank of 0.
        /// </summary>
        public int GetUnlockRankFromType(Type type)
        {
            if (null == data)
            {
                return 0;
            }
            Data value = data.Find(x => x.type == (int)type);
            if (null == value)
            {
                return 0;
            }

            return value.unlock_rank;
        }

        /// <summary>
        /// Types without a row are left out; with a row only for MainBattle at rank 5, {MainBattle,
        /// RaidBattle} yields {MainBattle: 5}. A type listed twice makes Dictionary.Add throw an
        /// ArgumentException.
        /// </summary>
        public Dictionary<Type, int> GetUnlockRankFromType(List<Type> typeList)
        {
            Dictionary<Type, int> dict = new Dictionary<Type, int>();
            if (null != data)
            {
                foreach (Type type in typeList)
                {
                    Data value = data.Find(x => x.type == (int)type);
                    if (null == value)
                    {
                        continue;
                    }
                    dict.Add(type, value.unlock_rank);
                }
            }

            return dict;
        }
        
        /// <summary>
        /// None and any value without an entry give an empty string.
        /// </summary>
        public static string GetTypeName(Type type)
        {
            return s_typeName.ContainsKey(type) ? s_typeName[type] : string.Empty;
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstQuestRank>(json);
        }
    }
}
