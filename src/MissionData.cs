/*
 * Holds a mission's master record alongside its matching response mission-list entry.
 */
using HERO.Net.Master;

public class MissionData
{
	// 受取状態 (r_mission.status)
	public enum Type
	{
		ClearEnd = 2,	// 受取済み
	}

	public HERO.Net.Master.MstMission.Mission m_mission;

	public HERO.Net.ResRMissionList.MissionList r_mission;
}
