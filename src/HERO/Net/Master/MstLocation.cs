/*
 * Holds location master rows parsed from JSON and finds one by location_cn. Parse builds a fresh
 * instance from the reader instead of filling this one, and GetDataFromCN returns the first match
 * or null when none fits.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HERO.Net.Master
{
    public class MstLocation : MasterDataMember
    {
        public class Location
        {
            public int id { get; set; }
            public int location_cn { get; set; }
            public int grouping_id { get; set; }
            public string name { get; set; }
        }

        public string ver { get; set; }

        public List<Location> data { get; set; }

        public MstLocation()
        {
        }

        public Location GetDataFromCN(int location_cn)
        {
            return data.Find(i => i.location_cn == location_cn);
        }

        public override MasterDataMember Parse(JsonReader json)
        {
            return JsonMapper.ToObject<MstLocation>(json);
        }
    }
}
