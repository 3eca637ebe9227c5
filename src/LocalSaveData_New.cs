/*
 * Keeps a saved set of ids marked as new. SetNew stores true or deletes the key and saves at once,
 * and IsNew reads false for any id never marked.
 */
using UnityEngine;

public class LocalSaveData_New : LocalSaveData
{
    public LocalSaveData_New(string url) : base(url)
    {
        Load();
    }

    public bool IsNew(int id)
    {
        return GetBool(id.ToString());
    }

    public void SetNew(int id, bool bNew = true)
    {
        if (bNew == true)
            Set(id.ToString(), true);
        else
            DeleteKey(id.ToString());

        Save();
    }
}
