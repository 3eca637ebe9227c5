namespace HERO
{
	// フォロー状態 (follow_data.status)
	public enum UserStatus
	{
		NONE = 0,
		FOLLOW = 1,		// フォロー中
		FOLLOWER = 2,	// フォロワー
		MUTUAL = 3,		// 相互フォロー
	}
}
