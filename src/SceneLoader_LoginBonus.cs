/*
 * Loads the LoginBonus scene with no data, request, fade or loading indicator, and returns the
 * loader instance.
 */
using System.Collections;

public class SceneLoader_LoginBonus : SceneLoader
{
    public static SceneLoader_LoginBonus Load()
    {
        return Load<SceneLoader_LoginBonus>(null);
    }

	public override IEnumerator IEInit()
	{
		yield break;
	}

    public override IEnumerator IEProc()
    {
        //シーン読み込み
        yield return LoadScene("LoginBonus", true);
    }
}
