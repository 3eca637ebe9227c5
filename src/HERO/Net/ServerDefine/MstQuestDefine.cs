/*
 * Holds quest constants: the quest type number, difficulty levels numbered 0 to 7, and a lookup
 * from each difficulty number to its display label.
 */
using System.Collections.Generic;

namespace HERO.Net.ServerDefine
{
    class MstQuestDefine
    {
        // クエスト種別(quest_type)
        public enum Type
        {
            /// <summary>
            /// MAIN takes the same number as the main quest content ID, so a quest type and a
            /// content ID compare directly.
            /// </summary>
            MAIN = (int)NetworkDefine.ContentID.MAIN_QUEST,
        };

        public enum Difficult
        {
            NONE,       //0

            LOW,        //1

            MIDDLE,     //2

            MIDDLE2,    //3

            HIGH,       //4

            HIGH2,      //5

            GREAT,      //6
           
            PLUS_ULTRA  //7

        };

        /// <summary>
        /// Keyed by int rather than Difficult, so callers cast the enum or pass a raw number; a
        /// number outside 0 to 7 is not a key.
        /// </summary>
        public static readonly Dictionary<int, string> DifficultNameStr = new Dictionary<int, string>()
        {
            {(int)MstQuestDefine.Difficult.NONE, "不明"},
            {(int)MstQuestDefine.Difficult.LOW, "初級"},
            {(int)MstQuestDefine.Difficult.MIDDLE, "中級"},
            {(int)MstQuestDefine.Difficult.MIDDLE2, "中級Ⅱ"},
            {(int)MstQuestDefine.Difficult.HIGH, "上級"},
            {(int)MstQuestDefine.Difficult.HIGH2, "上級Ⅱ"},
            {(int)MstQuestDefine.Difficult.GREAT, "グレート"},
            {(int)MstQuestDefine.Difficult.PLUS_ULTRA, "プルスウルトラ"}
        };
    }
}
