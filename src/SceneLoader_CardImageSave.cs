/*
 * Loader that replaces the current scene with CardImageSave, with no setup step and no options.
 */
using System.Collections;
using System.Collections.Generic;

public class SceneLoader_CardImageSave : SceneLoader
{
    public static void Load()
    {
        SceneLoader.Load<SceneLoader_CardImageSave>();
    }

    public override IEnumerator IEInit()
	{
		yield break;
    }

	public override IEnumerator IEProc()
	{
		yield return LoadScene("CardImageSave");
    }
}
