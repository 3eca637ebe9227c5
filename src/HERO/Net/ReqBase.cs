using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

namespace HERO.Net
{
    /// <summary>
    /// api base.
    /// </summary>
    public abstract class ReqBase
    {
        //外部呼び出二使用
        NetworkResult m_result_data;

        /// <summary>
        /// Path appended to the server URL, e.g. "Team/build" gives CurrentServerURL +
        /// "/Team/build".
        /// </summary>
        public abstract string ApiName();


        /// <summary>
        /// コンストラクタ.
        /// </summary>
        protected ReqBase()
        {
        }

        /// <summary>
        /// sessionエラーを無視するかどうか
        /// </summary>
        /// <returns>The ignore session.</returns>
        public virtual bool IsIgnoreSession()
        {
            return false;
        }

        /// <summary>
        /// 特別なURLから読み込むかどうか
        /// </summary>
        /// <returns></returns>
        public virtual bool IsTakeoverUrl()
        {
            return false;
        }
        

        /// <summary>
        /// 現在のクライアント状態を確認するかどうか.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValid()
        {
            //色々が発行できるのでtrue;
            return true;
        }
        
        #region underbuild api

        /// <summary>
        /// ストリングが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="bRequired">必須項目かどうか trueなら値の設定必須、falseなら空文字もOKにする</param>
        /// <returns></returns>
        protected static bool IsValid_string(string str, bool bRequired)
        {
            // An optional string always passes; a required one must be non-null and non-empty.
            if (!bRequired)
            {
                return true;
            }

            return (!string.IsNullOrEmpty(str));
        }

        /// <summary>
        /// sbyteが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_sbyte(sbyte value, bool bRequired, sbyte min = System.SByte.MinValue, sbyte max = System.SByte.MaxValue)
        {
            // bRequired is not used by this or the other numeric checks; only the range is tested.
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// ubyteが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_byte(byte value, bool bRequired, byte min = System.Byte.MinValue, byte max = System.Byte.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        protected static bool IsValid_char(char value, bool bRequired, char min = System.Char.MinValue, char max = System.Char.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// Shortが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_short(short value, bool bRequired, short min = System.Int16.MinValue, short max = System.Int16.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// Ushortが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_ushort(ushort value, bool bRequired, ushort min = System.UInt16.MinValue, ushort max = System.UInt16.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// Intが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_int(int value, bool bRequired, int min = System.Int32.MinValue, int max = System.Int32.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// Uintが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_uint(uint value, bool bRequired, uint min = System.UInt32.MinValue, uint max = System.UInt32.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// Longが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_long(long value, bool bRequired, long min = System.Int64.MinValue, long max = System.Int64.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// Ulongが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_ulong(ulong value, bool bRequired, ulong min = System.UInt64.MinValue, ulong max = System.UInt64.MaxValue)
        {
            return (value >= min && value <= max) ? true : false;
        }

        /// <summary>
        /// floatが有効な値かどうかをチェックする関数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bRequired"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected static bool IsValid_float(float value, bool bRequired, float min = System.Single.MinValue, float max = System.Single.MaxValue)
        {
            // NaN fails both comparisons, so it is never reported valid.
            return (value >= min && value <= max) ? true : false;
        }
        #endregion

        /// <summary>
        /// 値を得る処理.
        /// </summary>
        /// <returns></returns>
        public NetworkResult GetResultData()
        {
            return m_result_data;
        }

        /// <summary>
        /// 結果取得.
        /// </summary>
        /// <param name="result_data">Result data.</param>
        public void SetResultData(NetworkResult result_data)
        {
            m_result_data = result_data;
        }

        public event System.Action<bool> OnFinishEvent;

        private Dictionary<string, object> debugParams;

        /// <summary>
        /// Set while building JSON so it is serialized with the request fields.
        /// </summary>
        private string session_id;

        ///////////////////////////////////////////////////

        // API
        //------------------------------------------------

        /// <summary>
        /// json文字列リクエスト生成処理.
        /// </summary>
        /// <returns>The json.</returns>
        public virtual string GetRequestJson()
        {
            // The session id is read before serializing so the JSON carries the current value.
            session_id = NetworkManager.SharedInstance.GetSessionID();

            return JsonMapper.ToJson(this);
        }

        /// <summary>
        /// デバッグ用文字列リクエスト生成処理.
        /// </summary>
        /// <returns>The json.</returns>
        public virtual string GetDebugJson()
        {
            // Returns an empty string, not "{}", when no debug params were added.
            return (debugParams != null) ? JsonMapper.ToJson(debugParams) : string.Empty;
        }


        public void AddDebugParam(string paramName, int value)
        {
            if (debugParams == null)
            {
                debugParams = new Dictionary<string, object>();
            }

            // Dictionary.Add throws if the same name is added twice.
            debugParams.Add(paramName, value);
        }

        public void AddDebugParam(string paramName, string value)
        {
            if (debugParams == null)
            {
                debugParams = new Dictionary<string, object>();
            }

            debugParams.Add(paramName, value);
        }



        /// <summary>
        /// Debugs the action.
        /// </summary>
        public virtual void DebugAction()
        {

        }

        /// <summary>
        /// Result data、Local data反映の前の処理.
        /// </summary>
        /// <param name="res">Response.</param>
        public virtual IEnumerator OnPreApplyResponseDataToLocal(NetworkResponse res)
        {
            // The default waits one frame before local data is applied.
            yield return null;
        }

        /// <summary>
        /// Result data、Local data反映の後の処理.
        /// </summary>
        /// <param name="isErr">If set to <c>true</c> is error.</param>
        public virtual void OnFinish(bool isErr)
        {
            // Raised by the sender after result data is set, so listeners can read GetResultData.
            if (OnFinishEvent != null)
            {
                OnFinishEvent(isErr);
            }
        }

        /// <summary>
        /// エラーを受け取るためのベースメソッド
        /// </summary>
        /// <param name="iserror"></param>
        public virtual void ErrorCheckBase(bool iserror)
        {
            // Does nothing on success; on error shows the retry popup, whose last handler returns
            // to the title scene.
            if (iserror)
            {
                WarningData.ShowRetryRequestPopup(this, null, () =>
                {
                    PopupManager.Create<PopupOK>("PopupOK").Init
                    (
                        "タイトルに戻ります。",
                        () =>
                        {
                            SceneLoader_Title.Load();
                        }
                    );
                });
                return;
            }
        }
    }
}
