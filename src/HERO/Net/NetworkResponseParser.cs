/*
 * Parses a response body off the main thread and hands the result back on it. Create makes a host
 * object kept across scene loads, and Parse starts a thread running ThreadWork. ThreadWork splits
 * the JSON, builds one typed ResponseBase per known key and stores a NetworkResponse, or null on
 * failure. Update then raises OnFinishEvent on the main thread and clears IsExec; callers poll
 * IsExec and call Dispose afterwards, which destroys the object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using System.IO;
using System.Text;

namespace HERO.Net
{
    public class NetworkResponseParser : MonoBehaviour
    {
        private System.Threading.Thread thread;
        private System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// isProcessing is set by Parse and cleared only in Update; isNeedCallback is set by the
        /// worker thread to tell Update that a result is ready.
        /// </summary>
        private bool isProcessing = false;
        private bool isNeedCallback = false;

        public event System.Action<NetworkResponse> OnFinishEvent;

        private NetworkResponse resultData;

        public bool IsExec
        {
            get { return isProcessing; }
        }

        public static NetworkResponseParser Create()
        {
            GameObject obj = new GameObject("JsonParser");
            DontDestroyOnLoad(obj);
            return obj.AddComponent<NetworkResponseParser>();
        }

        public void Parse(byte[] json)
        {
            isProcessing = true;
            thread = new System.Threading.Thread(ThreadWork);
            thread.Start(json);
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Aborts a parse still in progress and drops any stored result.
        /// </summary>
        private void OnDestroy()
        {
            if (thread != null)
            {
                thread.Abort();
            }
            thread = null;
            resultData = null;
        }


        private void ThreadWork(object arg)
        {
            byte[] response = (byte[])arg;

            stopwatch.Start();
            try
            {
                Dictionary<string, ResponseBase> dicResponse = new Dictionary<string, ResponseBase>();

                //Rootの配列を取り出す.
                Dictionary<string, char[]> dicRoot = NetworkUtil.SplitJsonData(Encoding.UTF8.GetChars(response), true);

                //data内を取り出す.
                if (dicRoot.ContainsKey("data"))
                {
                    // A body wrapped in a data member is unpacked one level, so that member's
                    // children become the entries to type.
                    dicRoot = NetworkUtil.SplitJsonData(dicRoot["data"], false);
                }

                // The manager receives the raw split entries, on the worker thread, before any of
                // them is typed.
                NetworkManager.SharedInstance.OnPreParseResponseData(dicRoot);

                var dataResponseBase = typeof(ResponseData);

                //取り出した各データtypeを取得.
                foreach (var val in dicRoot)
                {
                    try
                    {
                        // Each key must name a property of ResponseData, and that property's type
                        // picks the ResponseBase subclass that parses the entry; unknown keys and
                        // null values are logged and skipped.
                        PropertyInfo info = dataResponseBase.GetProperty(val.Key);
                        string res_error = string.Empty;

                        if (info == null)
                        {
                            res_error = string.Format("--- original json ---\n" + "\"{0}\" : {1}\n", val.Key, new string(val.Value));
                            Debug.Log(string.Format("<color=red>ResponseError!! Not found type.</color> \n{0}", res_error));
                            continue;
                        }
                        if (val.Value == null)
                        {
                            Debug.Log(string.Format("Response!! Not Value. key:[{0}]", val.Key));
                            continue;
                        }

                        Type type = info.PropertyType;

                        ResponseBase responseClass = Activator.CreateInstance(type) as ResponseBase;

                        JsonReader reader = new JsonReader(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(val.Value))));

                        dicResponse.Add(val.Key, responseClass.Parse(reader));

                        reader.Close();

                        // Missing parameters are only logged; the parsed entry stays in the
                        // result.
                        if (dicResponse[val.Key].CheckError(out res_error))
                        {
                            res_error += string.Format("\n--- original json ---\n" + "\"{0}\" : {1}\n", val.Key, new string(val.Value));
                            Debug.Log(string.Format("<color=red>ResponseError!! Lack of parameters.</color> \n{0}", res_error));
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure in one entry drops only that entry, and the remaining entries
                        // are still parsed.
                        Debug.Log(string.Empty + e);
                        continue;
                    }
                }

                //解析結果を返す.
                resultData = new NetworkResponse(dicResponse);
            }
            catch (Exception)
            {
                // A failure outside the per-entry handling, such as root JSON that cannot be
                // split, leaves null, which Send answers with a reboot.
                resultData = null;
            }

            stopwatch.Stop();
            if (resultData != null)
            {
                long elapsedMs = stopwatch.ElapsedMilliseconds;
            }

            // Set after resultData is stored, so Update never delivers a half-built result.
            isNeedCallback = true;

            thread = null;
        }

        private void Update()
        {
            if (isNeedCallback)
            {
                if (OnFinishEvent != null)
                {
                    OnFinishEvent(resultData);
                    // Cleared after firing, so each parser delivers at most once.
                    OnFinishEvent = null;
                }

                isNeedCallback = false;
                isProcessing = false;
            }
        }
    }
}
