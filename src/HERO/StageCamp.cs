namespace HERO
{
	// 陣営(SyncData_Character.Team)。プレイヤー側は 1、敵は 30000
	public enum StageCamp
	{
		Leader = 1,
	}
}
