/*
 * Builds and reorders the rows of a mission list screen from MissionData records, keeping its own
 * ordered copy in list_data. Init sorts the records by mission_cn and groups them as achieved, in
 * progress, not started and received. It then sets the period label from the first record's
 * mission type and instantiates one row prefab per record under @MissionContent. ReLoad marks one
 * record as received, destroys the rows and calls Init again on list_data. UpdateListRow instead
 * regroups the data already bound to the rows and rebinds the existing rows in place, without
 * creating new ones.
 */
using HERO;
using HERO.Net;

using System;
using System.Collections.Generic;

using HERO.Net.Master;

using UnityEngine;
using UnityEngine.UI;

public class CreateMissionItem : UIBase
{
    public static string[] MissionType_name = new string[]
                                              {
                                                  "dummy",
                                                  "@Daily",
                                                  "@Weekly",
                                                  "@Continue",
                                                  "@Limited"
                                              };

    /// <summary>
    /// Records in display order, as last arranged by Init or UpdateListRow; ReLoad looks up and
    /// rewrites entries here.
    /// </summary>
    private List<MissionData> list_data = new List<MissionData>();

    public void ReLoad(int id)
    {
        // Scans from the end, so if the id appears more than once the last match is taken; index
        // stays -1 when nothing matches, and the method then does nothing.
        int index     = -1;
        int arrayNum  = this.list_data.Count - 1;
        for (var i = arrayNum; i >= 0; i--)
        {
            if (this.list_data[i].m_mission.id == id)
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            //mission_list更新
            ResRMissionList.MissionList res = new ResRMissionList.MissionList();
            // The new r_mission copies count number, progress and limit time but sets status 2,
            // the value MissionItemManager uses for Received, so the record moves to the received
            // group on the next Init.
            res.mission_cn  = this.list_data[index].r_mission.mission_cn;
            res.status      = 2;
            res.progress    = this.list_data[index].r_mission.progress;
            res.limit_time  = this.list_data[index].r_mission.limit_time;

            MissionData data = new MissionData();
            data.m_mission = this.list_data[index].m_mission;
            data.r_mission = res;

            // Removing and re-adding puts the record last, but Init re-sorts and regroups anyway,
            // so its final position comes from the grouping and not from this append.
            this.list_data.RemoveAt(index);
            this.list_data.Add(data);

            // Old rows are destroyed before Init instantiates a fresh row for every record;
            // without this the content would hold each mission twice.
            foreach (var child in this.GetComponentFromName<RectTransform>("@MissionContent").GetComponentsInChildren<MissionItemManager>())
            {
                Destroy(child.gameObject);
            }

            // list_data itself is passed as the input, which works because Init copies the records
            // into its group lists before it clears list_data.
            Init(this.list_data);
        }
    }

    public void Init(List<MissionData> mission_list)
    {
        List<MissionData> complete   = new List<MissionData>();
        List<MissionData> receive    = new List<MissionData>();
        List<MissionData> inprogress = new List<MissionData>();
        List<MissionData> notyet     = new List<MissionData>();
        
        // Sorting first means each group keeps ascending mission_cn order, since the loop appends
        // to the groups in sorted order.
        mission_list.Sort(CompareCN);

        foreach (var data in mission_list)
        {
            if (data.r_mission.status == MissionItemManager.Achieved)
            {
                complete.Add(data);
            }
            else if (data.r_mission.status == MissionItemManager.Received)
            {
                receive.Add(data);
            }
            else
            {
                // Any status other than Achieved or Received lands here and is split by progress:
                // progress 3 goes to inprogress, progress 0 to notyet.
                if (0 < data.r_mission.progress) //未達成　進捗あり
                {
                    inprogress.Add(data);
                }
                else
                {
                    notyet.Add(data);
                }
            }
        }

        // Final order is achieved, in progress, not started, then received: records with status 2,
        // status 0 and progress 5, status 1, and status 0 with progress 0 come out as the status 1
        // one, the progress 5 one, the progress 0 one, then the status 2 one.
        this.list_data.Clear();
        this.list_data.AddRange(complete);
        this.list_data.AddRange(inprogress);
        this.list_data.AddRange(notyet);
        this.list_data.AddRange(receive);

        // Only the first record after regrouping decides the period text, so list_data must hold
        // at least one record here.
        var type = this.list_data[0].m_mission.type;
        switch(type)
        {
        //デイリーミッション && ウィークリーミッション && 継続ミッション
        case (int) MissionConst.Type.Daily:
        case (int) MissionConst.Type.Weekly:
        case (int) MissionConst.Type.Continue:
            System.DateTime date;
            // An unparseable limit_time leaves @PeriodText unchanged; one second is subtracted so
            // a limit at exactly midnight shows as 23:59 of the previous day.
            if (DateTime.TryParse(this.list_data[0].r_mission.limit_time, out date))
            {
                date = date.Subtract(new TimeSpan(0,0,1));
                var time_str = $"{date.ToString("yyyy/MM/dd HH:mm")} まで";
                this.GetComponentFromName<Text>("@PeriodText").text = time_str;
            }
            
            break;
        //期間限定ミッション
        case (int) MissionConst.Type.Limited:
            // Starts from a far-future value and keeps the earliest parseable limit_time across
            // all records; if none parse, that starting value minus one second is what gets shown.
            System.DateTime toDay = new System.DateTime(9999,1,1);
            foreach( var data in this.list_data)
            {
                System.DateTime date2;
                if (DateTime.TryParse(data.r_mission.limit_time, out date2) && toDay > date2)
                {
                    toDay = date2;
                }
            }
            toDay = toDay.Subtract(new TimeSpan(0,0,1));
            var time_str2 = $"{toDay.ToString("yyyy/MM/dd HH:mm")} まで";
            this.GetComponentFromName<Text>("@PeriodText").text = time_str2;

            // @AttentionText is hidden only for Limited missions; the other branch leaves it as it
            // is.
            this.GetComponentFromName<RectTransform>("@AttentionText").gameObject.SetActive(false);

            break;
        }

        for (var i = 0; i < this.list_data.Count; i++)
        {
            // Rows are created in list_data order, so row i displays entry i.
            var channe = this.InstantiatePrefab(this.GetComponentFromName<RectTransform>("@MissionContent").gameObject, "@BaseMissionItem");
            channe.GetComponent<MissionItemManager>().Init(list_data[i]);
        }
    }

    public void UpdateListRow()
    {
        List<MissionData> copy_list = new List<MissionData>();

        // Gathers the record bound to each active MissionItemManager below this object, so status
        // changes made by the rows themselves are picked up by the regrouping.
        foreach(var obj in gameObject.GetComponentsInChildren<MissionItemManager>())
        {
            copy_list.Add(obj.GetComponent<MissionItemManager>().data);
        }

        List<MissionData> complete   = new List<MissionData>();
        List<MissionData> receive    = new List<MissionData>();
        List<MissionData> inprogress = new List<MissionData>();
        List<MissionData> notyet     = new List<MissionData>();
        
        copy_list.Sort(CompareCN);

        //受取　達成済み　未達成
        foreach (var data in copy_list)
        {
            if (data.r_mission.status == MissionItemManager.Achieved)
            {
                complete.Add(data);
            }
            else if (data.r_mission.status == MissionItemManager.Received)
            {
                receive.Add(data);
            }
            else
            {
                if (0 < data.r_mission.progress)
                {
                    inprogress.Add(data);
                }
                else
                {
                    notyet.Add(data);
                }
            }
        }

        this.list_data.Clear();
        this.list_data.AddRange(complete);
        this.list_data.AddRange(inprogress);
        this.list_data.AddRange(notyet);
        this.list_data.AddRange(receive);

        // Rebinds the existing row at child index i to entry i instead of recreating rows, which
        // relies on @MissionContent having at least as many children as list_data has records.
        for (var i = 0; i < this.list_data.Count; i++)
        {
            GetComponentFromName<RectTransform>("@MissionContent").transform.GetChild(i).GetComponent<MissionItemManager>().Init(list_data[i]);
        }
    }

    /// <summary>
    /// Ascending comparison on mission_cn, shared by Init and UpdateListRow.
    /// </summary>
    private int CompareCN(MissionData data1, MissionData data2)
    {
        return data1.r_mission.mission_cn.CompareTo(data2.r_mission.mission_cn);
    }

    private string Orderliness(string text)
    {
        string set_text = string.Empty;
        string format_text = string.Empty;
        if (text.Substring(0,1)=="0")
        {
            if (text.Substring(3,1)=="0")//(2018-05-08)
            {
                format_text = text.Substring(1,2) + text.Substring(4,7);
            } else {
                format_text = text.Substring(1,text.Length - 1);
            }

        } else if (text.Substring(3,1)=="0") {
            format_text = text.Substring(0,3) + text.Substring(4,7);

        } else {
            format_text = text;
        }

        foreach(char moji in format_text)
        {
            if (moji=='-')//途中ハイフンあら
            {
                set_text += '/';
            }
            else
            {
                set_text += moji;
            }
        }
            return set_text;
    }
}
