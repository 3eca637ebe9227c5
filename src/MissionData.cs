using HERO.Net.Master;

/// <summary>
/// Pairs a master-data mission definition with its mission-list response entry.
/// </summary>
public class MissionData
{
	public HERO.Net.Master.MstMission.Mission m_mission;

	public HERO.Net.ResRMissionList.MissionList r_mission;
}
