/*
 * Tracks the passive skills that share one state icon and drives that icon's stack count and
 * animations. HPGauge calls Add for a skill whose icon already exists. Add records the skill once
 * by Key, counts listed skills with the same icon path, and shows that count on "@StateCount" when
 * it exceeds 1. It also plays the pulse animation when the recorded count rises, and starts or
 * stops flashing based on the last listed matching skill. SkillDataCount and Remove let HPGauge
 * decide when the icon can be destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///////////////////////////////////////////////////////////////////////////////////
//
//	PassiveIcon
//	パッシブアイコン
//
///////////////////////////////////////////////////////////////////////////////////

public class PassiveIcon
{
    List<SyncData_PassiveSkill> m_skillDataList = new List<SyncData_PassiveSkill>();
    Dictionary<string, int> m_skillTypeCount = new Dictionary<string, int>();
    float animSpeed;

    private const string ANIM_ICON_FLASHING = "Stage_StateIcon_Flashing";
    private const string ANIM_STATE_ICON = "Stage_StateIcon";

    /// <summary>
    /// パッシブを追加
    /// </summary>
    public void Add(SyncData_PassiveSkill skillData, GameObject obj)
    {
        // The count covers already listed skills with the same path, so it includes skillData only
        // when skillData was listed before this call.
        int count = 0;
        bool isSkillData = true;

        //リストを作る
        if (m_skillDataList == null) { m_skillDataList = new List<SyncData_PassiveSkill>(); }
        if (m_skillTypeCount == null) { m_skillTypeCount = new Dictionary<string, int>(); }

        //同じデータがはいってないかを調べる
        foreach (var i in m_skillDataList)
        {
            if (i.Key == skillData.Key)
            {
                //既に登録済み
                isSkillData = false;
            }
            if (i.IconPath == skillData.IconPath)
            {
                count += 1;
            }
        }

        //未登録なら追加
        if (isSkillData)
        {
            m_skillDataList.Add(skillData);
            // A new skill stores the count from before it was added. The next call counts it too,
            // sees a larger number, and CheckAnim triggers the pulse.
            m_skillTypeCount[skillData.IconPath] = count;
        }
        else
        {
            // Only a repeat call for an already listed skill refreshes the "@StateCount" label.
            IsActiveCount(obj, count);
        }
        //個数が増えていたら
        if (CheckAnim(skillData.IconPath, count))
        {
            Animation obj_animation = obj.GetComponent<Animation>();
            if (obj_animation[ANIM_STATE_ICON] != null)
            {
                obj_animation.Play(ANIM_STATE_ICON);
            }
        }

        //残り時間が少ないと点滅
        FlashAnimPlay(skillData, obj);
    }

    private bool CheckAnim(string iconPath,int count)
    {
        // Returns true only when a stored count exists for the path and is lower than count, and
        // in that case it stores the new count. A falling count leaves the stored value unchanged.
        if (m_skillTypeCount.ContainsKey(iconPath) && m_skillTypeCount[iconPath] != count) //追加されている場合
        {
            if (m_skillTypeCount[iconPath] < count)
            {
                m_skillTypeCount[iconPath] = count;
                return true;
            }
        }
        return false;
    }

    private void FlashAnimPlay(SyncData_PassiveSkill skillData, GameObject obj)
    {
        if (skillData.CountTime != 0)
        {
            //1番スキルが時間的終わり
            SyncData_PassiveSkill Data = m_skillDataList.FindLast(i => (i.IconPath == skillData.IconPath));

            // For example, EffectTime 30 and CountTime 27 give 3, which flashes at normal speed.
            // CountTime 29.5 gives 0.5, which doubles the speed. Any result over 5 stops the
            // flash.
            float elapsedTime = Data.EffectTime - Data.CountTime;
            if (elapsedTime <= 5)
            {
                Animation obj_animation = obj.GetComponent<Animation>();
                if (obj_animation[ANIM_ICON_FLASHING] != null)
                {
                    if (!obj_animation.IsPlaying(ANIM_ICON_FLASHING) && !obj_animation.IsPlaying(ANIM_STATE_ICON))
                    {
                        obj_animation.Play(ANIM_ICON_FLASHING);
                        // The speed is stored only when flashing starts here, so AnimStop can
                        // restore it later. The flash does not start while the pulse is playing.
                        animSpeed = obj_animation[ANIM_ICON_FLASHING].speed;
                    }

                    if (elapsedTime <= 1)
                    {
                        // The doubling uses the stored speed, not the current one, so repeated
                        // calls keep it at twice the speed without compounding.
                        obj_animation[ANIM_ICON_FLASHING].speed = animSpeed * 2;
                    }
                }
            }
            else
            {
                AnimStop(obj);
            }
        }
        else
        {
            AnimStop(obj);
        }
    }

    private void AnimStop(GameObject obj)
    {
        Animation obj_animation = obj.GetComponent<Animation>();
        if (obj_animation != null)
        {
            if (obj_animation.IsPlaying(ANIM_ICON_FLASHING))
            {
                // Restores the normal speed, rewinds the flash to its first frame and stops it.
                obj_animation[ANIM_ICON_FLASHING].speed = animSpeed;
                obj_animation[ANIM_ICON_FLASHING].time = 0;
                obj_animation.Sample();
                obj_animation.Stop(ANIM_ICON_FLASHING);
            }
        }
    }

    /// <summary>
    /// ステータスの数を確認する
    /// </summary>
    public int SkillDataCount(string iconPath, GameObject obj)
    {
        //個数を数える
        int count = 0;

        foreach (var i in m_skillDataList)
        {
            if (i.IconPath == iconPath)
            {
                count += 1;
            }
        }

        return count;
    }

    private void IsActiveCount(GameObject obj, int count)
    {
        // A count of 1 or less hides the label, so a single skill shows no number.
        if (count > 1)
        {
            DrawCount(obj, count, true);
        }
        else
        {
            DrawCount(obj, count, false);
        }
    }

    private void DrawCount(GameObject obj, int count, bool active)
    {  //オブジェクト内のCountTextをとってくる
        Text stateCount = AppUtil.FindObjectFromName<Text>(obj, "@StateCount");
        stateCount.gameObject.SetActive(active);
        if(active)
        {
            stateCount.text = count.ToString();
        }
    }

    /// <summary>
    /// スキルから一つ消す
    /// </summary>
    public void Remove(string key)
    {
        foreach (var i in m_skillDataList)
        {
            if (i.Key == key)
            {
                //キーが同じならそのデータを消す
                m_skillDataList.Remove(i);
                // Only the first skill with the key is removed, and the loop ends at once so the
                // list is not enumerated after it changes.
                break;
            }
        }
    }
}
