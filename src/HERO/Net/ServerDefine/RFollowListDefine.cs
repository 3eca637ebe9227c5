namespace HERO.Net.ServerDefine
{
    class RFollowListDefine
    {
        /// <summary>
        /// 0=フォローしてない, 1=フォロー中, 2=フォロワー, 3=相互フォロー
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Zero, meaning not following, has no member here, so a cast from 0 yields an unnamed
            /// value.
            /// </summary>
            FOLLOW = 1,         // フォロー中
            FOLLOWER = 2,       // フォロワー
            MUTUAL_FOLLOW = 3   // 相互フォロー
        }
    }
}
