/*
 * Keeps one parsed master table per property, and each property is named exactly like a member of
 * the ID enum, so reflection can go from an ID to its property by name. SetValueFromJson turns a
 * JSON char array into a fresh instance of the property's type through that type's Parse, then
 * stores it. CheckError walks a table's public properties and its data array for nulls that are
 * not marked as allowed. Apply merges a response value into a named property, and for names ending
 * in _del it first removes that value from the table the name is based on.
 */
using System;
using System.Reflection;
using LitJson;
using System.IO;

using System.Text;

namespace HERO.Net.Master
{
    public class MasterData
    {
        /// <summary>
        /// Every member except MAX must match a property name below, because SetValueFromJson finds
        /// the property through Enum.GetName; the numeric value also names the cache file, so
        /// reordering members changes which file each table is read from.
        /// </summary>
        public enum ID
        {
            m_user,
            m_login_bonus,
            m_item,
            m_char,
            m_relation,
            m_model,
            m_energy,
            m_skill,
            m_gasha,
            m_price,
            m_sales,
            m_shop,
            m_season,
            m_quest,
            m_reward_lot,
            m_raid,
            m_enemy,
            m_mission,
            m_location,
            m_active,
            m_line,
            m_ranking,
            m_quest_free,
            m_ex_battle,
            m_campaign,
            m_tutorial,
            m_tips,
            m_quest_rank,
            // 新規追記はここから
            MAX
        };
        public MstUser m_user { get; set; }
        public MstLoginBonus m_login_bonus { get; set; }
        public MstItem m_item { get; set; }
        public MstChar m_char { get; set; }
        public MstRelation m_relation { get; set; }
        public MstModel m_model { get; set; }
        public MstEnergy m_energy { get; set; }
        public MstSkill m_skill { get; set; }
        public MstGasha m_gasha { get; set; }
        public MstPrice m_price { get; set; }
        public MstSales m_sales { get; set; }
        public MstShop m_shop { get; set; }
        public MstSeason m_season { get; set; }
        public MstQuest m_quest { get; set; }
        public MstRewardLot m_reward_lot { get; set; }
        public MstRaid m_raid { get; set; }
        public MstEnemy m_enemy { get; set; }
        public MstMission m_mission { get; set; }
        public MstLocation m_location { get; set; }
        public MstActive m_active { get; set; }
        public MstLine m_line { get; set; }
        public MstRanking m_ranking { get; set; }
        public MstQuestFree m_quest_free { get; set; }
        public MstExBattle m_ex_battle { get; set; }
        public MstCampaign m_campaign { get; set; }
        public MstTutorial m_tutorial { get; set; }
        public MstTips m_tips { get; set; }
        public MstQuestRank m_quest_rank { get; set; }

        /// <summary>
        /// Turns a member name such as "m_item" into its number (2 here); the match is
        /// case-sensitive and an unknown name makes Enum.Parse throw ArgumentException.
        /// </summary>
        public static int GetID(string memberName)
        {
            return (int)Enum.Parse(typeof(MasterData.ID), memberName);
        }

        /// <summary>
        /// The property type must be a MasterDataMember subclass with a parameterless constructor,
        /// since it is built by Activator.CreateInstance and cast with as; the chars are UTF-8
        /// encoded back into a stream so LitJson's JsonReader can read them.
        /// </summary>
        public void SetValueFromJson(MasterData.ID memberID, char[] json)
        {
            PropertyInfo p = GetType().GetProperty(Enum.GetName(typeof(MasterData.ID), memberID));
            Type originalType = p.PropertyType;

            MasterDataMember m = Activator.CreateInstance(originalType) as MasterDataMember;
            JsonReader jsonReader = new JsonReader(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(json))));

            var o = m.Parse(jsonReader);
            jsonReader.Close();

            // The parsed table is stored before the null check runs, so a table with missing
            // fields still replaces the previous one; an exception in Parse leaves the old value
            // in place.
            p.SetValue(this, o, null);

            string errStr = string.Empty;
            if (o.CheckError(out errStr))
            {
                errStr += string.Format("\n--- original json ---\n{0}\n", new string(json));
            }
        }

        /// <summary>
        /// Reports every public property of obj that is null and lacks the allow-null mark from
        /// NetworkUtil.CheckArrowNullAttribute, and for an array property named data checks each
        /// element and each element's properties the same way. For a null field foo in an MstItem,
        /// str becomes "[MstItem] Error\n  &gt; foo : null\n" and true is returned; with nothing
        /// found str stays empty.
        /// </summary>
        public bool CheckError(MasterDataMember obj, out string str)
        {
            bool isError = false;
            str = string.Empty;
            string errStr = string.Empty;

            Type originalType = obj.GetType();

            var list = originalType.GetProperties();
            foreach (PropertyInfo p in list)
            {
                // エラーチェック
                var value = p.GetValue(obj, null);
                if (!NetworkUtil.CheckArrowNullAttribute(p) && value == null)
                {
                    errStr += string.Format("  > {0} : null\n", p.Name);
                    isError = true;
                }
                if (p.Name == "data")
                {
                    Type type = p.PropertyType;

                    if (p.PropertyType.IsArray && value != null)
                    {
                        Array array = p.GetValue(obj, null) as Array;
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array.GetValue(i) == null)
                            {
                                errStr += string.Format("  data[{0}] : null\n", i);
                                isError = true;
                                // A null element has no properties to inspect, so only the element
                                // itself is reported.
                                continue;
                            }
                            var list2 = array.GetValue(i).GetType().GetProperties();
                            foreach (var p2 in list2)
                            {
                                // エラーチェック
                                var value2 = p2.GetValue(array.GetValue(i), null);
                                if (!NetworkUtil.CheckArrowNullAttribute(p2) && value2 == null)
                                {
                                    errStr += string.Format("  data[{0}]  > {1} : null\n", i, p2.Name);
                                    isError = true;
                                }
                            }
                        }
                    }
                }
            }

            if (errStr != string.Empty)
            {
                str = string.Format("[{0}] Error\n{1}", obj.GetType().Name, errStr);
            }

            return isError;
        }

        /// <summary>
        /// <para>指定したプロパティ名の値をリフレクションして、responseの値を反映させる</para>
        /// <para>＠＠＠リフレクション処理＠＠＠</para>
        /// </summary>
        public void Apply(string propertyName, ResponseBase resValue)
        {
            // The property named by propertyName ends up holding resValue merged into its current
            // value, or resValue itself when the current value is null.
            Type type = this.GetType();

            PropertyInfo memberInfo = type.GetProperty(propertyName);
            ResponseBase originalValue = memberInfo.GetValue(this, null) as ResponseBase;

            // 削除対象の削除処理
            string str_del = "_del";
            // A name ending in _del also removes resValue from the table it is based on: for
            // "m_item_del" the root is "m_item", and nothing is removed while that table is still
            // null.
            if (propertyName.EndsWith(str_del))
            {
                string rootName = propertyName.Substring(0, propertyName.Length - str_del.Length);
                PropertyInfo root = type.GetProperty(rootName);

                if (root == null)
                {

                }

                ResponseBase rootValue = root.GetValue(this, null) as ResponseBase;

                if (rootValue != null)
                {
                    rootValue.Remove(resValue);
                }
            }

            ResponseBase resultValue = null;
            // Merge returns the value to keep, so its result rather than originalValue is written
            // back.
            if (originalValue == null)
                resultValue = resValue;
            else
                resultValue = originalValue.Merge(resValue);

            memberInfo.SetValue(this, resultValue, null);
        }

    }
}
