/*
 * Keeps per-stage logs on the single live instance registered in Awake: use counts per skill
 * number, the user ids recorded as leaving mid-stage, a list of user ids, and an Acall counter.
 * The static members forward to that instance. When no instance has awoken, the getters return
 * null or 0, and AddSkillInfo, AddDisconnectUser and the Acall setter do nothing. SkillInfo and
 * DisconnectUser copy the dictionaries into fresh SkillInfo and DisconnectUser arrays, one element
 * per key, each time they are read.
 */
using System.Collections.Generic;
using UnityEngine;
using HERO.Net.Classes;

public class StageLog : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so the most recently awoken StageLog receives every static call.
    /// </summary>
    public static StageLog m_instance;

    private int m_acall;

    /// <summary>
    /// Maps a skill number to the number of times AddSkillInfo was called with it.
    /// </summary>
    private Dictionary<int, int> m_skillList = new Dictionary<int, int>();
    /// <summary>
    /// Only the keys are read; the bool value just marks that the user id is present.
    /// </summary>
    private Dictionary<string, bool> m_disconnectUserList = new Dictionary<string, bool>();
    private List < string > m_user_id_list = new List<string>();

    public static SkillInfo[] SkillInfo
    {
        get
        {
            List<SkillInfo> skillList = new List<SkillInfo>();
            // The array follows the dictionary's enumeration order, so no ordering by skill number
            // is applied.
            foreach (KeyValuePair<int, int> skill in SkillList)
            {
                SkillInfo info = new SkillInfo();
                info.skill_cn = skill.Key;
                info.use_cnt = skill.Value;
                skillList.Add(info);
            }
            return skillList.ToArray();
        }
    }

    //アクティブスキル発動ログ
    //ステージに内包しているためstatic
    public static Dictionary<int, int> SkillList
    {
        get
        {
            if (null == m_instance)
            {
                return null;
            }
            return m_instance.m_skillList;
        }
    }

    public static void AddSkillInfo(int skill_cn)
    {
        if (null == SkillList)
        {
            return;
        }

        // The first use stores 1 and later ones increment; for example, three calls with 7 leave
        // the entry 7 → 3.
        if (!SkillList.ContainsKey(skill_cn))
        {
            SkillList[skill_cn] = 1;
        }
        else
        {
            SkillList[skill_cn]++;
        }
    }

    public static DisconnectUser[] DisconnectUser
    {
        get
        {
            List<DisconnectUser> disconnectUserList = new List<DisconnectUser>();
            foreach (KeyValuePair<string, bool> user_id in DisconnectUserList)
            {
                DisconnectUser info = new DisconnectUser();
                info.user_id = user_id.Key;
                disconnectUserList.Add(info);
            }
            return disconnectUserList.ToArray();
        }
    }

    //途中離脱ログ
    //ステージに内包しているためstatic
    public static Dictionary<string, bool> DisconnectUserList
    {
        get
        {
            if (null == m_instance)
            {
                return null;
            }
            return m_instance.m_disconnectUserList;
        }
    }

    public static void AddDisconnectUser(string user_id)
    {
        if (null == DisconnectUserList)
        {
            return;
        }

        // Repeated ids are ignored, so each user appears once in the DisconnectUser array.
        if (DisconnectUserList.ContainsKey(user_id))
        {
            return;
        }

        DisconnectUserList[user_id] = true;
    }

    //エナ開始招集活動回数
    public static int Acall
    {
        get
        {
            if (null == m_instance)
            {
                return 0;
            }
            return m_instance.m_acall;
        }

        set
        {
            if (null == m_instance)
            {
                return;
            }
            m_instance.m_acall = value;
        }
    }

    public static List<string> UserIDList
    {
        get
        {
            if (null == m_instance)
            {
                return null;
            }
            return m_instance.m_user_id_list;
        }
    }
    public static void AddUserID(string user_id)
    {
        m_instance.m_user_id_list.Add(user_id);
    }
    /// <summary>
    /// Registers this component as the target of all static accessors; before this runs they see no
    /// instance.
    /// </summary>
    private void Awake()
    {
        m_instance = this;
    }
}
