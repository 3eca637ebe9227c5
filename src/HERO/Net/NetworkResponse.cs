using System.Collections.Generic;

namespace HERO.Net
{
    /// <summary>
    /// network response.
    /// </summary>
    public class NetworkResponse
    {
        /// <summary>
        /// Gets or sets the results.
        /// </summary>
        /// <value>The results.</value>
        private Dictionary<string, ResponseBase> results;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkResponse"/> class.
        /// </summary>
        /// <param name="updateMember">Update member.</param>
        public NetworkResponse(Dictionary<string, ResponseBase> updateMember)
        {
            results = updateMember;
        }

        /// <summary>
        /// Applies to local.
        /// </summary>
        public void ApplyToLocal(bool isCache)
        {
            // Master data goes to the master store only; other data goes to both response caches
            // before the entry applies itself.
            foreach (KeyValuePair<string, ResponseBase> res in results)
            {
                if (isCache)
                {
                    if (res.Value.IsMaster())
                    {
                        Net.Master.MasterDataManager.Master.Apply(res.Key, res.Value);
                    }
                    else
                    {
                        NetworkManager.RecentResponseCache.Apply(res.Key, res.Value);
                        NetworkManager.ResponseCache.Apply(res.Key, res.Value);
                    }
                }

                res.Value.ApplyToLocal();
            }
            // The response is unusable after this call, since results is cleared and set to null.
            Dispose();
        }

        /// <summary>
        /// Applies to local.
        /// </summary>
        public void ApplyToLocal(string dataName, bool isCache)
        {
            // Applies a single entry and removes it, so a later full ApplyToLocal does not apply
            // it twice.
            foreach (KeyValuePair<string, ResponseBase> res in results)
            {
                if (res.Key == dataName)
                {
                    if (isCache)
                    {
                        if (res.Value.IsMaster())
                        {
                            Net.Master.MasterDataManager.Master.Apply(dataName, res.Value);
                        }
                        else
                        {
                            NetworkManager.RecentResponseCache.Apply(dataName, res.Value);
                            NetworkManager.ResponseCache.Apply(dataName, res.Value);
                        }
                    }

                    res.Value.ApplyToLocal();

                    // Removing during foreach is allowed here only because the loop breaks
                    // straight after.
                    results.Remove(dataName);

                    break;
                }
            }
        }

        /// <summary>
        /// Checks whether is error.
        /// </summary>
        /// <returns><c>true</c>, if error was ised, <c>false</c> otherwise.</returns>
        public bool IsError(bool isIgnoreSession)
        {
            // A null entry counts as an error whatever isIgnoreSession says.
            foreach (var val in results)
            {
                if (val.Value == null)
                {
                    return true;
                }
                if (val.Value.IsError())
                {
                    // Only a failing "SESSION" entry can be skipped; any other failing key still
                    // reports an error.
                    if (val.Key == "SESSION" && isIgnoreSession == true) continue;
                    return true;
                }
            }
            return false;
        }
        

        /// <summary>
        /// サーバーでレスポンスエラーの時の処理.
        /// </summary>
        public void OnDataError()
        {
            //エラーの場合
            foreach (var val in results)
            {
                if (val.Value != null)
                {
                    val.Value.OnError();
                }
            }
        }


        /// <summary>
        /// データからありかチェック.
        /// 取り出さないことに注意.
        /// </summary>
        /// <returns><c>true</c>, if data was containsed, <c>false</c> otherwise.</returns>
        /// <param name="dataName">Data name.</param>
        public bool ContainsData(string dataName)
        {
            return results.ContainsKey(dataName);
        }

        /// <summary>
        /// 指定したデータを取り除く.
        /// </summary>
        /// <param name="dataName"></param>
        public void RemoveFromResult(string dataName)
        {
            results.Remove(dataName);
        }
        
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <returns>The data.</returns>
        /// <param name="name">Name.</param>
        public ResponseBase GetData(string name)
        {
            // Returns null for a missing key rather than throwing.
            if (ContainsData(name))
            {
                return results[name];
            }
            return null;
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            // Safe to call more than once; later calls see results already null.
            if (results != null)
            {
                results.Clear();
            }
            results = null;
        }
    }
}
