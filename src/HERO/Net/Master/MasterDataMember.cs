/*
 * Base type for every master table: a subclass reads its own JSON in Parse, and
 * MasterData.SetValueFromJson stores the returned object and then calls CheckError on it.
 * CheckError uses reflection to report each public property left null without the allow-null mark
 * from NetworkUtil.CheckArrowNullAttribute, and checks each element of an array property named
 * data the same way.
 */
using System;
using LitJson;
using System.Reflection;

namespace HERO.Net.Master
{
    public abstract class MasterDataMember
    {
        /// <summary>
        /// MasterData stores whatever object this returns, so it may be this instance or a new one.
        /// </summary>
        public abstract MasterDataMember Parse(JsonReader json);

        public virtual bool CheckError(out string str)
        {
            bool isError = false;
            str = string.Empty;
            string errStr = string.Empty;

            Type originalType = GetType();

            var list = originalType.GetProperties();
            foreach (PropertyInfo p in list)
            {
                // エラーチェック
                var value = p.GetValue(this, null);
                if (!NetworkUtil.CheckArrowNullAttribute(p) && value == null)
                {
                    errStr += string.Format("  > {0} : null\n", p.Name);
                    isError = true;
                }
                if (p.Name == "data")
                {
                    Type type = p.PropertyType;

                    if (p.PropertyType.IsArray)
                    {
                        Array array = p.GetValue(this, null) as Array;
                        // The array != null test means a null data array adds no element lines.
                        for (int i = 0; array != null && i < array.Length; i++)
                        {
                            if (array.GetValue(i) == null)
                            {
                                errStr += string.Format("  data[{0}] : null\n", i);
                                isError = true;
                                continue;
                            }
                            var list2 = array.GetValue(i).GetType().GetProperties();
                            foreach (var p2 in list2)
                            {
                                // エラーチェック
                                var vlaue2 = p2.GetValue(array.GetValue(i), null);
                                if (!NetworkUtil.CheckArrowNullAttribute(p2) && vlaue2 == null)
                                {
                                    errStr += string.Format("  data[{0}]  > {1} : null\n", i, p2.Name);
                                    isError = true;
                                }
                            }
                        }
                    }
                }
            }

            // Findings get a header with the runtime type name, e.g. "[MstItem] Error\n  data[3] :
            // null\n" for a null fourth element.
            if (errStr != string.Empty)
            {
                str = string.Format("[{0}] Error\n{1}", GetType().Name, errStr);
            }

            return isError;
        }
    }
}
