// Stand-in for MiniJSON: parsing through LitJson, writing plain JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LitJson;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                return ToPlain(JsonMapper.ToObject(json));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static object ToPlain(JsonData data)
        {
            if (data == null)
            {
                return null;
            }
            if (data.IsObject)
            {
                var dict = new Dictionary<string, object>();
                foreach (string key in data.Keys)
                {
                    dict[key] = ToPlain(data[key]);
                }
                return dict;
            }
            if (data.IsArray)
            {
                var list = new List<object>();
                for (int i = 0; i < data.Count; i++)
                {
                    list.Add(ToPlain(data[i]));
                }
                return list;
            }
            if (data.IsString)
            {
                return (string)data;
            }
            if (data.IsBoolean)
            {
                return (bool)data;
            }
            if (data.IsDouble)
            {
                return (double)data;
            }
            if (data.IsInt)
            {
                return (long)(int)data;
            }
            if (data.IsLong)
            {
                return (long)data;
            }
            return null;
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(sb, value.ToString());
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                var dict = (IDictionary)value;
                bool first = true;
                sb.Append('{');
                foreach (object key in dict.Keys)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    WriteString(sb, key.ToString());
                    sb.Append(':');
                    Write(sb, dict[key]);
                    first = false;
                }
                sb.Append('}');
            }
            else if (value is IList)
            {
                bool first = true;
                sb.Append('[');
                foreach (object item in (IList)value)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    Write(sb, item);
                    first = false;
                }
                sb.Append(']');
            }
            else if (value is float)
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is double || value is decimal)
            {
                sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is int || value is uint || value is long || value is ulong
                || value is short || value is ushort || value is byte || value is sbyte)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(sb, value.ToString());
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c >= 32 && c <= 126)
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
