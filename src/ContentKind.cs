/// <summary>
/// ミッション報酬の content_type
/// </summary>
public enum ContentKind
{
	energy = (int)HERO.ContentType.Energy,
}
