/*
 * Holds a static table with the maximum value for each event bonus type; Stage and StateAbnormal
 * are both capped at 100.
 */
using System.Collections.Generic;

namespace HERO
{
    public static class EventBonusParam
    {
        /// <summary>
        /// イベント効果別の最大値定義
        /// </summary>
        public static readonly Dictionary<EventBonusType, int> MaxRate = new Dictionary<EventBonusType, int>()
        {
            { EventBonusType.Stage,         100 },
            { EventBonusType.StateAbnormal, 100 }
        };
    }
}
