/*
 * Holds the result code of starting an ID takeover; the comments above the result property list
 * its values.
 */
using HERO.Net;
using LitJson;

namespace HERO.Net
{
    // ID引継ぎを開始
    //
    // POST/startTakeover
    public class ResRStartTakeover : ResponseBase
    {
        public ResRStartTakeover() { }

        // 0: 現引継ぎ対象が多すぎます
        // 1: 正しく変更成功
        // -1: 引継ぎ対象がいません
        // -2: 引継ぎ対象の引継ぎ先が設定されていません
        // -3: 引継ぎ先が変更されています
        public int result { get; set; }                          

        /// <summary>
        /// Returns a new mapped object, so the caller keeps the returned value.
        /// </summary>
        public override ResponseBase Parse(LitJson.JsonReader json) {
            return LitJson.JsonMapper.ToObject<ResRStartTakeover>(json);
        }
    }
}
