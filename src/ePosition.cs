/// <summary>
/// 編成内の位置 (1 がリーダー)
/// </summary>
public enum ePosition
{
	FIRST = 1,
}
