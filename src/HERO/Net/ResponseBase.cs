/*
 * Base type for parsed responses: each subclass supplies Parse, and the virtual hooks default to
 * no error, no local apply, no master handling and replace-on-merge. CheckError uses reflection
 * over the object's public properties to report null values, letting a property through when
 * NetworkUtil.CheckArrowNullAttribute returns true for it, and also fails when IsError is true.
 */
using System;
using System.Reflection;
using LitJson;

namespace HERO.Net
{
    public abstract class ResponseBase
    {
        #region -- メソッド --

        public abstract ResponseBase Parse(JsonReader json);

        #endregion

        public virtual ResponseBase Merge(ResponseBase external)
        {
            // The default merge keeps the incoming object and discards this one.
            return external;
        }

        public virtual ResponseBase Remove(ResponseBase external)
        {
            // The default Remove only logs a warning and returns this unchanged; a subclass that
            // supports removal must override it.
            UnityEngine.Debug.Log("<color=yellow>Called ResponseBase::Remove. Have you forgotten to make 'Remove' Method?</color>");
            return this;
        }

        /// <summary>エラーかどうかの判定</summary>
        public virtual bool IsError()
        {
            return false;
        }

		public virtual void OnError()
		{}

        /// <summary>ローカルにデータを反映する</summary>
        public virtual void ApplyToLocal()
        { }

        /// <summary>後始末</summary>
        public virtual void Dispose()
        { }

        /// <summary>デバッグ用のjsonを吐く</summary>
        public virtual string GetDebugJson()
        {
            return String.Empty;
        }

        // MasterInfo対応
        public virtual bool IsMaster()
        {
            return false;
        }

        /// <summary>recursive check point</summary>
        public virtual bool CheckError(out string errorStr)
        {
            bool hasError = false;
            
            errorStr = String.Empty;

            // GetProperties lists public properties only, so public fields such as arrays declared
            // as fields are never null-checked here.
            foreach (PropertyInfo info in GetType().GetProperties())
            {
                /// checking variable property public, and has getter
                var result = info.GetValue(this, null);

                if (NetworkUtil.CheckArrowNullAttribute(info) == false)
                {
                    if (result == null)
                    {
                        errorStr = errorStr + String.Format("  > {0} : null\n", info.Name);
                        hasError = true;
                    }
                }

            }

            if (IsError() == true)
            {
                errorStr = String.Format("  > {0} : isError Validation \n", GetType().Name);
                hasError = true;
            }

            if (errorStr != String.Empty)
            {
                // E.g. a null name property on a type named ResX yields "[ResX] Error   > name :
                // null" followed by a newline.
                errorStr = String.Format("[{0}] Error {1}", GetType().Name, errorStr);
            }

            return hasError;
        }
    }
}
