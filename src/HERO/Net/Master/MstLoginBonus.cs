/*
 * Holds login bonus master data parsed from JSON, keeping bonus definitions and their reward rows
 * as two lists under data, joined by login_bonus_cn. The single-row lookups return the first match
 * or null, while GetDataFromLoginBonusRewardListCN returns every reward of one bonus, or an empty
 * list. All lookups read data's lists directly, so they throw if Parse has not filled them.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstLoginBonus : MasterDataMember
    {
        private class Obj
        {
            public string ver { get; set; }

            public Data data { get; set; }
        }

        public class Data
        {
            public List<LoginBonus> login_bonus { get; set; }

            public List<LoginBonusReward> login_bonus_reward { get; set; }
        }

        public class LoginBonus
        {
            public int id { get; set; }
            public int login_bonus_cn { get; set; }
            public int type { get; set; }
            public string title { get; set; }

            [NetworkUtil.ArrowNullAttribute]
            public string start_time { get; set; }

            [NetworkUtil.ArrowNullAttribute]
            public string end_time { get; set; }

            public int display_order { get; set; }
        }

        public class LoginBonusReward
        {
            public int id { get; set; }
            public int login_bonus_cn { get; set; }
            public int pattern { get; set; }
            public int no { get; set; }
            public int content_type { get; set; }
            public int content_cn { get; set; }
            public int num { get; set; }
        }

        public string ver { get; set; }

        public Data data { get; set; }

        public MstLoginBonus()
        {
        }

        /// <summary>
        /// Matches on the row id, not on login_bonus_cn.
        /// </summary>
        public LoginBonus GetDataFromLoginBonusID(int id)
        {
            return data.login_bonus.Find(i => i.id == id);
        }

        public LoginBonus GetDataFromLoginBonusCN(int login_bonus_cn)
        {
            return data.login_bonus.Find(i => i.login_bonus_cn == login_bonus_cn);
        }

        public LoginBonusReward GetDataFromLoginBonusRewardID(int id)
        {
            return data.login_bonus_reward.Find(i => i.id == id);
        }

        /// <summary>
        /// Returns only the first reward row for the bonus even when it has several; the list
        /// lookup below returns them all.
        /// </summary>
        public LoginBonusReward GetDataFromLoginBonusRewardCN(int login_bonus_cn)
        {
            return data.login_bonus_reward.Find(i => i.login_bonus_cn == login_bonus_cn);
        }

        public List<LoginBonusReward> GetDataFromLoginBonusRewardListCN(int login_bonus_cn)
        {
            return data.login_bonus_reward.FindAll(i => i.login_bonus_cn == login_bonus_cn);
        }

        /// <summary>
        /// JsonMapper maps JSON keys to these property names, so the nested data object must carry
        /// login_bonus and login_bonus_reward arrays.
        /// </summary>
        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstLoginBonus>(json);
        }
    }
}
