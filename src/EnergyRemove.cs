/// <summary>
/// Three values numbered 0 to 2; NONE is zero and the default value.
/// </summary>
public enum EnergyRemove
{
	NONE,
	OTHER,
	COPY,
}
