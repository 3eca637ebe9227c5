// Stand-in for the game's server: JSON helpers over LitJson's JsonData.
using System.Collections.Generic;
using LitJson;

namespace HeroServer
{
    public static class J
    {
        public static JsonData Obj(params object[] kv)
        {
            JsonData d = new JsonData();
            d.SetJsonType(JsonType.Object);
            for (int i = 0; i + 1 < kv.Length; i += 2)
            {
                d[(string)kv[i]] = Val(kv[i + 1]);
            }
            return d;
        }

        public static JsonData Arr(IEnumerable<JsonData> items = null)
        {
            JsonData d = new JsonData();
            d.SetJsonType(JsonType.Array);
            if (items != null)
            {
                foreach (JsonData x in items)
                {
                    d.Add(x);
                }
            }
            return d;
        }

        public static JsonData Val(object v)
        {
            if (v == null || v is JsonData)
            {
                return (JsonData)v;
            }
            if (v is int)
            {
                return new JsonData((int)v);
            }
            if (v is long)
            {
                return new JsonData((long)v);
            }
            if (v is bool)
            {
                return new JsonData((bool)v);
            }
            if (v is double)
            {
                return new JsonData((double)v);
            }
            return new JsonData(v.ToString());
        }

        public static bool Has(JsonData d, string key)
        {
            return d != null && d.IsObject && d.ContainsKey(key) && d[key] != null;
        }

        public static JsonData Get(JsonData d, string key)
        {
            return Has(d, key) ? d[key] : null;
        }

        public static int Int(JsonData d, string key, int def = 0)
        {
            if (!Has(d, key))
            {
                return def;
            }
            JsonData v = d[key];
            if (v.IsInt)
            {
                return (int)v;
            }
            if (v.IsLong)
            {
                return (int)(long)v;
            }
            int n;
            return v.IsString && int.TryParse((string)v, out n) ? n : def;
        }

        public static string Str(JsonData d, string key)
        {
            if (!Has(d, key))
            {
                return null;
            }
            JsonData v = d[key];
            return v.IsString ? (string)v : v.ToJson();
        }

        public static IEnumerable<JsonData> Items(JsonData d)
        {
            if (d != null && d.IsArray)
            {
                for (int i = 0; i < d.Count; i++)
                {
                    yield return d[i];
                }
            }
        }
    }
}
