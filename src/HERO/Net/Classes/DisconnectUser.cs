namespace HERO.Net.Classes
{
    /// <summary>
    /// 接続を切ったユーザー情報
    /// </summary>
    public class DisconnectUser
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public string user_id;
    }
}
