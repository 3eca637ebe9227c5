/*
 * Holds help entries parsed from JSON and hands them out filtered and ordered for display. Parse
 * sorts the entries by end_time and sets Enable on each entry whose end has not passed by
 * NetworkManager.ServerTime; SetEnable switches single entries later. GetHelpList picks enabled,
 * unexpired entries, optionally narrowed by the receive settings in
 * LocalSaveDataManager.ConfigData, and returns them sorted. Each AcallHelp derives its times and
 * asset paths from its own string fields and the master data.
 */
using System;
using System.Collections.Generic;
using HERO.Net.Master;
using LitJson;

namespace HERO.Net
{
    public class ResDAcallHelp : ResponseBase
    {
        /// <summary>
        /// GetHelpList compares the raw int status with 1 and 3, which are the Following and Friend
        /// values of this enum.
        /// </summary>
        public enum Status
        {
            Others = 0,
            Following,
            Follower,
            Friend
        }
        public class AcallHelp
        {
            public string help_info_id;
            public string start_time;
            public string end_time;
            public int status;

            public string user_id; // 編成者ユーザID
            public string name; // ユーザ名
            public int rank; // ユーザランク
            public int model_cn; // モデルNo

            public int location_cn; // 場所
            public string detail; // 説明文
            // 残りポイントが取りやめポイントより少ない場合は書き換える
            public int point; // 取りやめ可能最低ポイント

            // Resの情報以外
            public bool Enable { get; set; }

            public string LocationName
            {
                get
                {
                    return MasterDataManager.Master.m_location.GetDataFromCN(location_cn).name;
                }
            }

            // 開催期限までの残り時間
            public TimeSpan CaseRestTime
            {
                get
                {
                    // Uses DateTime.Parse, so an unparseable end_time throws here instead of
                    // yielding DateTime.MinValue as in EndTime; the span turns negative once the
                    // server time passes the end.
                    return (DateTime.Parse(end_time) - NetworkManager.ServerTime);
                }
            }

            /// <summary>
            /// Each of the three asset-path getters returns String.Empty when the master, its
            /// m_model table or the row for model_cn is missing; otherwise icon_path "x" gives
            /// "UI/icon/chara_icon/x_256.png" here and "x_Assemble.png" in BigIconAssetPath, and
            /// ModelAssetPath uses model_path.
            /// </summary>
            public string IconAssetPath
            {
                get
                {
                    if (null == MasterDataManager.Master || null == MasterDataManager.Master.m_model)
                    {
                        return String.Empty;
                    }

                    var model = MasterDataManager.Master.m_model.GetDataFromCN(model_cn);
                    if (null == model)
                    {
                        return String.Empty;
                    }

                    return String.Format("UI/icon/chara_icon/{0}_256.png", model.icon_path);
                }
            }

            public string ModelAssetPath
            {
                get
                {
                    if (null == MasterDataManager.Master || null == MasterDataManager.Master.m_model)
                    {
                        return String.Empty;
                    }

                    var model = MasterDataManager.Master.m_model.GetDataFromCN(model_cn);
                    if (null == model)
                    {
                        return String.Empty;
                    }

                    return String.Format("Character/{0}.prefab", model.model_path);
                }
            }

            public string BigIconAssetPath
            {
                get
                {
                    if (null == MasterDataManager.Master || null == MasterDataManager.Master.m_model)
                    {
                        return String.Empty;
                    }

                    var model = MasterDataManager.Master.m_model.GetDataFromCN(model_cn);
                    if (null == model)
                    {
                        return String.Empty;
                    }

                    return String.Format("UI/icon/chara_icon/{0}_Assemble.png", model.icon_path);
                }
            }

            // 終了時刻
            public DateTime EndTime
            {
                get
                {
                    DateTime outDate;
                    // TryParse's result is ignored: on a bad or null end_time outDate stays
                    // DateTime.MinValue, so the entry counts as expired in every ServerTime <=
                    // EndTime test.
                    DateTime.TryParse(end_time, out outDate);
                    return outDate;
                }
            }

            // 開始時刻
            public DateTime StartTime
            {
                get
                {
                    DateTime outDate;
                    // A bad start_time likewise yields DateTime.MinValue, which always passes the
                    // inPeriod test because it is never later than the server time.
                    DateTime.TryParse(start_time, out outDate);
                    return outDate;
                }
            }
        }

        public String generate_time;
        public List<AcallHelp> help_info;

        /// <summary>
        /// Changes only the first entry with a matching help_info_id; an unknown id changes
        /// nothing.
        /// </summary>
        public void SetEnable(string help_info_id, bool value)
        {
            AcallHelp data = help_info.Find(x => x.help_info_id == help_info_id);
            if (data != null)
            {
                data.Enable = value;
            }
        }

        /// <summary>
        /// FindAll returns a new list, so callers may reorder the result without touching
        /// help_info.
        /// </summary>
        public List<AcallHelp> GetHelpList(bool inPeriod, bool filter)
        {
            if (false == LocalSaveDataManager.ConfigData.IsReceiveAssemble)
            {
                return new List<AcallHelp>();
            }

            bool anyRecieve = false;
            int minRank = 0;
            int maxRank = 0;

            // Settings are read only when filter is true; otherwise the ternary below yields true
            // and these defaults are never consulted.
            if (filter)
            {
                anyRecieve = LocalSaveDataManager.ConfigData.IsFollowRecieveAssemble;
                minRank = LocalSaveDataManager.ConfigData.ReceiveRankMin;
                maxRank = LocalSaveDataManager.ConfigData.ReceiveRankMax;
            }

            // Enable and the end time are always checked; with filter true, an entry also needs
            // status 1 or 3 unless any-status receiving is on, must meet rank bounds relative to
            // HERONetwork.UserData.Rank, and, when inPeriod, must have started. E.g. with player
            // rank 30 and maxRank 5, rank 35 passes and 36 is dropped.
            var result = help_info.FindAll(x => x.Enable
                                                && NetworkManager.ServerTime <= x.EndTime &&
                                                 (filter ?
                                                 (anyRecieve || x.status == 1 || x.status == 3)
                                                 && (minRank >= 0 || x.rank >= HERONetwork.UserData.Rank + minRank)
                                                 && (maxRank <= 0 || x.rank <= HERONetwork.UserData.Rank + maxRank)
                                                 && (!inPeriod || x.StartTime <= NetworkManager.ServerTime)
                                                 : true)
            );

            if (null == result)
            {
                result = new List<AcallHelp>();
            }

            // Orders by comparing the raw end_time strings, which matches time order only when
            // every value uses one fixed-width format.
            result.Sort((AcallHelp a, AcallHelp b) => {
                return (String.Compare(a.end_time, b.end_time));
            });

            return result;
        }
        public ResDAcallHelp()
        { }

        public override ResponseBase Parse(JsonReader json)
        {
            var result = JsonMapper.ToObject<ResDAcallHelp>(json);

            // エースヘルプくんはサーバー側でソートし忘れてるみたいなので...
            result.help_info.Sort((AcallHelp a, AcallHelp b) => {
                return (String.Compare(a.end_time, b.end_time));
            });

            // 表示可能か判定
            foreach (var value in result.help_info)
            {
                // Entries already past their end keep the default Enable of false, and because
                // GetHelpList rechecks the end time, an entry enabled here still drops out once
                // its end passes.
                if (NetworkManager.ServerTime <= value.EndTime)
                {
                    value.Enable = true;
                }
            }
            
            return result;
        }
    }
}
