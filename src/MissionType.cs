/// <summary>
/// ミッション種別 (MstMission.Mission.type)。CreateMissionItem.MissionType_name の添字
/// </summary>
public enum MissionType
{
	Daily = 1,
	Weekly = 2,
	Continue = 3,		// 達成
	Limited = 4,
}
