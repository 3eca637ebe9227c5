/// <summary>
/// Concrete result screen type that adds nothing to ResultScreenBase.
/// </summary>
public class ResultScreen : ResultScreenBase
{
}
