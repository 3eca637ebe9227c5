namespace HERO.Net
{
	// NetworkDefine.PlatformID とマスタの platform の値
	public enum Platform
	{
		iOSID = 1,
		AndroidID = 2,
	}
}
