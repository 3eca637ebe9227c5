/*
 * Maps event bonus types to inclusive ranges of effect IDs and applies a percentage bonus to a
 * stat value. Each EffectTypeRange is fixed once constructed. The seven stat types from HP to LUK
 * each cover a single ID, while Stage and StateAbnormal cover spans.
 */
using System;
using System.Collections.Generic;

namespace HERO.Net.ServerDefine
{
    class MstSkillDefine
    {
        public class EffectTypeRange
        {
            /// <summary>
            /// Private so that a range can only be built with all three values given.
            /// </summary>
            private EffectTypeRange()
            {
            }
            public EffectTypeRange(EventBonusType type, int min, int max)
            {
                this.Type = type;
                this.Min = min;
                this.Max = max;
            }
            public EventBonusType Type
            {
                get; private set;
            }
            public int Min
            {
                get; private set;
            }
            public int Max
            {
                get; private set;
            }
        }

        public static readonly EffectTypeRange[] s_effectTypeRange = new[]
        {
            new EffectTypeRange(EventBonusType.HP,                1101,   1101),
            new EffectTypeRange(EventBonusType.SP,                1102,   1102),
            new EffectTypeRange(EventBonusType.ATK,               1103,   1103),
            new EffectTypeRange(EventBonusType.DEF,               1104,   1104),
            new EffectTypeRange(EventBonusType.HIT,               1105,   1105),
            new EffectTypeRange(EventBonusType.AVO,               1106,   1106),
            new EffectTypeRange(EventBonusType.LUK,               1107,   1107),
            new EffectTypeRange(EventBonusType.Point,             0,      0),
            new EffectTypeRange(EventBonusType.Stage,             6600,   6699),
            new EffectTypeRange(EventBonusType.StateAbnormal,     5000,   6499)
        };

        /// <summary>
        /// Returns param unchanged when the dictionary is null or lacks the type. Otherwise the
        /// stored number is treated as a percentage added to 100. Example: param 200 with bonus 25
        /// gives rate 125 and result 250, and a bonus of -10 gives 180.
        /// </summary>
        public static int GetParametorAfterCalcBonusRate(int param, Dictionary<EventBonusType, int> bonusRateDic, EventBonusType eventBonusType)
        {
            int result = param;

            if(bonusRateDic != null && bonusRateDic.ContainsKey(eventBonusType))
            {
                float resultRate = bonusRateDic[eventBonusType] + 100;
                // The float result is cast to int, which truncates toward zero: param 7 with bonus
                // 50 gives 10.5, stored as 10.
                result = (int)(result * resultRate / 100.0f);
            }

            return result;
        }
    }
}
