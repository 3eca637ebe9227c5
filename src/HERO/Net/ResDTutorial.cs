/*
 * Holds the finished tutorial numbers: Parse maps a JSON array straight into TutorialList and
 * returns this same instance, and ApplyToLocal hands the whole object to HERONetwork.UpdateFrom.
 */
using LitJson;

namespace HERO.Net
{
    public class ResDTutorial : ResponseBase
    {
        public Tutorial[] TutorialList;

        // -- プロトコル定義 ↓ --

        public class Tutorial
        {
            public int tutorial_no { get; set; }
        }

        // -- プロトコル定義 ↑ --

        // -- メソッド --

        public ResDTutorial()
        { }

        /// <summary>指定のチュートリアルが終わっているかを取得</summary>
        /// <param name="tutorial">判別したいチュートリアルNo</param>
        public bool IsClear(int tutorial)
        {
            // Linear scan that stops at the first match; an empty list answers false for any
            // number.
            foreach (var info in TutorialList)
            {
                if (info.tutorial_no != tutorial) { continue; }
                return true;
            }

            return false;
        }

        /// <summary>結果をローカルに反映</summary>
        public override void ApplyToLocal()
        {
            HERONetwork.UpdateFrom(this);
        }

        public override ResponseBase Parse(JsonReader json)
        {
            TutorialList = JsonMapper.ToObject<Tutorial[]>(json);
            return this;
        }
    }
}
