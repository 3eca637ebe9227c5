/*
 * Reads the reply about one player who answered a call: their status, ID, name, rank, colour
 * value, the energy cards they lend and their model. Parse fills AcallAnswers on this instance and
 * returns it, so the object is both parser and result.
 */
using System.Collections.Generic;
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    public class ResDAcallAnswer : ResponseBase
    {

        // 貸し出しエナジー情報
        public ResDAcallAnswer()
        {}
        
        public AcallAnswer AcallAnswers { get; set; }//aコール相手情報


        public class AcallAnswer
        {
            public AcallAnswer()
            {}

            public int status;//回答状態  1:正常 4:期限切れ  21:自分自身に回答 等

            public string user_id;//ユーザーID

            public string name;//ユーザー名

            public int rank;//リミット開放

            public int attr;//塗り絵

            public List<Energy> energy;//エナジーオブジェクト

            public Model model;

        }

        public class Model
        {
            public Model()
            {}
            public int model_cn { get; set; }//モデル

            public int rarity { get; set; }//張り付ける衣装にたいしたアルカナ   
        }

        public class Energy
        {
            public Energy()
            {}
            public int energy_cn { get; set; }//エナジー番号

            public int level { get; set; }//エナジーレベル

            public int skill_lv { get; set; }//スキルレベル
        }



        public override ResponseBase Parse(JsonReader json)
        {
            // The JSON is mapped as one AcallAnswer object, not an array, so the reply must be a
            // single JSON object.
            AcallAnswers = JsonMapper.ToObject<AcallAnswer>(json);
            return this;
        }
    }
}
