/*
 * Loads the ItemList scene with no data, no request, no fade and no loading indicator.
 */
using System.Collections;

public class SceneLoader_ItemList : SceneLoader
{
    public static void Load()
    {
        Load<SceneLoader_ItemList>(null);
    }

    public override IEnumerator IEInit()
    {
        yield break;
    }

    public override IEnumerator IEProc()
    {
        //シーン読み込み
        yield return LoadScene("ItemList", true);
    }
}
