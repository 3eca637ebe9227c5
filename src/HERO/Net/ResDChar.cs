/*
 * Holds the player's costume records, keyed by costume number, each with its level, sync rate and
 * relation list to other costumes. Parse builds the dictionary and ApplyToLocal passes the object
 * to HERONetwork.UpdateFrom. GetRelations reads the cached copy kept by NetworkManager rather than
 * the instance it is called on.
 */
using System.Collections.Generic;
using LitJson;

namespace HERO.Net
{
	public class ResDChar : ResponseBase
	{
		public ResDChar()
		{
		}

        public class Char
        {
            public Char()
            {}
            public int char_id { get; set; }        //charID

            public int char_cn { get; set; }        //衣装番号

            public int active_pt { get; set; }        //同調率

            public int level { get; set; }        //衣装レベル

            public Relations[] relation { get; set; }
        }

        public class Relations
        {
            public Relations()
            {}
            public int char_cn { get; set; }        //相手のcharcn

            public int rank { get; set; }                //英雄度ランク

            public int relation_pt { get; set; }        //英雄度数値
        }


        /// <summary>
        /// Stays null until Parse runs; afterwards the key of every entry equals its char_cn.
        /// </summary>
        public Dictionary<int, Char> Chares { get; set; } = null;

        public override void ApplyToLocal()
        {
			HERONetwork.UpdateFrom(this);
        }
		
		public override ResponseBase Parse(JsonReader json)
        {
            var list = JsonMapper.ToObject<Char[]>(json);
            Chares = new Dictionary<int, Char>();
            
            foreach (var obj in list)
            {
                // Dictionary.Add throws ArgumentException if two records share a char_cn, so the
                // server list must have unique costume numbers.
                Chares.Add(obj.char_cn, obj);
            }
            return this;
        }

        /// <summary>
        /// Scans NetworkManager.ResponseCache.d_char, which must already be parsed; returns the
        /// relation array of the first costume whose char_cn matches, or null when none does.
        /// </summary>
        public static Relations[] GetRelations(int char_cn)
        {
            foreach (var c in NetworkManager.ResponseCache.d_char.Chares)
            {
                if (c.Value.char_cn == char_cn)
                {
                    return c.Value.relation;
                }
            }

            return null;
        }
	}
}
