/// <summary>
/// ミッションの定義
/// </summary>
public static class MissionConst
{
	// ミッション種別 (MstMission.Mission.type)
	public enum Type
	{
		/// <summary>
		/// Each value is cast from MissionType, so both enums stay 1 to 4.
		/// </summary>
		Daily = (int)MissionType.Daily,
		Weekly = (int)MissionType.Weekly,
		Continue = (int)MissionType.Continue,
		Limited = (int)MissionType.Limited,
	}
}
