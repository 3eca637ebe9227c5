/// <summary>
/// Four int-backed debug menu modes, numbered 0 to 3; Default is zero and the default value.
/// </summary>
public enum DebugMenuMode : int
{
	Default,
	Stage,
	CinemaViewer,
	CharacterViewer,
}
