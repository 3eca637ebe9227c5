/*
 * Wraps the code and message from a response's warning or info entry and maps the code to the
 * flags Send branches on. Every flag is false for an empty code. IsUpdateApp and IsMaintenance
 * each match one code, while IsError, IsPopup and IsReboot are true for any non-empty code outside
 * their lists. For example inf_usr_001 is in all three lists, so Send treats it as a success with
 * no popup; wrn_usr_002 is an error with neither popup nor reboot, so Send just reports failure.
 */
namespace HERO.Net
{
    /// <summary>
    /// API実行結果クラス.
    /// </summary>
    public class NetworkResult
    {
        /// <summary>
        /// エラーハンドリング情報(ResWarningから取得される).
        /// </summary>
        string m_errorCode;

        /// <summary>
        /// エラーハンドリングメッセージ(ResWarningから取得される).
        /// </summary>
        string m_errorMessage;

        /// <summary>
        /// Resから初期化.
        /// </summary>
        public NetworkResult(ResInfo res)
        {
            this.m_errorCode = res.code;
            this.m_errorMessage = res.message;
        }

        /// <summary>
        /// Resから初期化.
        /// </summary>
        public NetworkResult(ResWarning res)
        {
            this.m_errorCode = res.code;
            this.m_errorMessage = res.message;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public NetworkResult()
        {
            // An empty code turns every flag off, which is how a response with neither warning nor
            // info counts as a plain success.
            this.m_errorCode = string.Empty;
            this.m_errorMessage = string.Empty;
        }

        public string ErrorCode
        {
            get { return m_errorCode; }
        }

        public string ErrorMessage
        {
            get
            {
                // A localization entry keyed by the code wins over the server's message; otherwise
                // the server text is shown as it came.
                if (Localization.ContainsKey(m_errorCode))
                {
                    return Localization.Get(m_errorCode);
                }

                return m_errorMessage;
            }
        }

        /// <summary>
        /// アプリバージョンが変更されたかどうか.
        /// </summary>
        public bool IsUpdateApp
        {
            get
            {
                if (string.IsNullOrEmpty(m_errorCode))
                {
                    return false;
                }

                switch (m_errorCode)
                {
                    // Send checks this before any other flag and returns, so this code never
                    // reaches the popup or reboot handling.
                    case "wrn_usr_005":
                        return true;
                    default:
                        break;
                }

                return false;
            }
        }

        /// <summary>
        /// メンテナンスかどうか.
        /// </summary>
        public bool IsMaintenance
        {
            get
            {
                if (string.IsNullOrEmpty(m_errorCode))
                {
                    return false;
                }

                switch (m_errorCode)
                {
                    // Maintenance code; it is also excluded from IsError and IsPopup (IsReboot still holds).
                    case "wrn_api_002":
                        return true;
                    default:
                        break;
                }

                return false;
            }
        }

        /// <summary>
        /// エラーかどうか.
        /// </summary>
        public bool IsError
        {
            get
            {
                if (string.IsNullOrEmpty(m_errorCode))
                {
                    return false;
                }

                // Codes listed here let Send go on to apply the response data even though a code
                // came back. For example wrn_shp_002 is not an error, needs a popup and is not a
                // reboot, so the user sees the message and the data is still applied.
                switch (m_errorCode)
                {
                    case "wrn_shp_002":
                    case "wrn_shp_003":
                    case "wrn_cpr_003":
                    case "wrn_api_002":
                    case "wrn_rnk_003":
                    case "inf_usr_001":
                    case "war_tak_008":
                        return false;
                }

                return true;
            }
        }

        // 通常ポップアップ
        public bool IsPopup
        {
            get
            {
                if (string.IsNullOrEmpty(m_errorCode))
                {
                    return false;
                }

                // Listed codes get no popup in Send. wrn_qst_007 and wrn_asc_001 are errors that
                // are also in the reboot list, so such a request fails with no message and no
                // reboot.
                switch (m_errorCode)
                {
                    case "wrn_usr_002":
                    case "inf_usr_001":
                    case "wrn_api_002":
                    case "wrn_rnk_003":
                    case "wrn_qst_007":
                    case "wrn_gsh_002":
                    case "wrn_asc_001":
                    case "war_tak_008":
                        return false;
                }

                return true;
            }
        }
        
        // 再起動
        public bool IsReboot
        {
            get
            {
                if (string.IsNullOrEmpty(m_errorCode))
                {
                    return false;
                }

                // Any non-empty code not listed makes Send reboot after its popup, so that request
                // never reaches OnFinish.
                switch (m_errorCode)
                {
                    case "wrn_com_001":
                    case "wrn_inp_001":
                    case "wrn_inp_002":
                    case "wrn_inp_003":
                    case "wrn_inp_004":
                    case "wrn_inp_005":
                    case "wrn_inp_006":
                    case "wrn_inp_007":
                    case "wrn_inp_008":
                    case "wrn_shp_002":
                    case "wrn_shp_003":
                    case "wrn_cpr_003":
                    case "wrn_ngw_001":
                    case "wrn_rnk_003":
                    case "wrn_usr_002":
                    case "war_tak_005":
                    case "war_tak_008":
                    case "war_tak_003":
                    case "inf_usr_001":
                    case "wrn_flw_001":
                    case "wrn_flw_002":
                    case "wrn_flw_003":
                    case "wrn_flw_004":
                    case "wrn_flw_005":
                    case "wrn_flw_006":
                    case "wrn_flw_007":
                    case "wrn_itm_004":
                    case "wrn_qst_007":
                    case "wrn_asc_001":
                    case "wrn_com_006":
                    case "wrn_itm_009":
                    case "wrn_gsh_002":
                        return false;
                }

                return true;
            }
        }
    }
}
