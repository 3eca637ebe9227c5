/*
 * Maps the client-info JSON into connection settings; ApplyToLocal then pushes them into
 * NetworkManager's current URLs and the Photon server settings.
 */
using LitJson;

namespace HERO.Net
{
    public class ResClient : ResponseBase
    {
        // -- プロトコル定義 ↓ --

        /// <summary>リビジョン</summary>
        public int client_version { get; set; }
        /// <summary>API呼び出し先URL</summary>
        public string api_url { get; set; }

        public string takeover_url { get; set; }
        /// <summary>ダウンロード先URL</summary>
        public string assets_url { get; set; }
        /// <summary>photon接続情報</summary>
        public string photon_app_id { get; set; }
        public string photon_server_address { get; set; }

        // -- プロトコル定義 ↑ --

        // -- メソッド --

        public ResClient()
        { }

        /// <summary>
        /// Builds a new ResClient from the JSON instead of filling this one, so callers must use
        /// the returned object.
        /// </summary>
        public override ResponseBase Parse(JsonReader json)
        {
            return JsonMapper.ToObject<ResClient>(json);
        }

        /// <summary>結果をローカルに反映</summary>
        public override void ApplyToLocal()
        {
            NetworkManager.CurrentServerURL = api_url;
            NetworkManager.CurrentTakeoverURL = takeover_url;
            NetworkManager.CurrentAssetURL = assets_url;
            // The master URL is the asset URL with "Master/" appended and no separator added, so
            // "base/" gives "base/Master/"; this line must come after CurrentAssetURL is assigned.
            NetworkManager.CurrentMasterURL = NetworkManager.CurrentAssetURL + "Master/";
            PhotonNetwork.PhotonServerSettings.ServerAddress = photon_server_address;
            PhotonNetwork.PhotonServerSettings.AppID = photon_app_id;
        }
    }
}
