/*
 * Holds room-wide synchronized state as keyed values: a remaining time, sortie and Plus Ultra
 * flags, and a chain time and count. A bonus multiplier is derived from the chain count rather
 * than stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class SyncData_Room : PhotonSyncData
{
//======================================================================
// プロパティ

public float RemainingTime
{
    get { return GetFloat("a0"); }
    // Negative values are clamped before storing, so assigning -1.5 stores 0.
    set{ SetData("a0", Mathf.Max(value, 0f)); }
}

public bool IsSortie
{
    get { return GetBool("b0"); }
    set{ SetData("b0", value); }
}

public bool IsPlusUltra
{
    get { return GetBool("b1"); }
    set{ SetData("b1", value); }
}

public float PlusUltraChainTime
{
    get { return GetFloat("u0"); }
    set{ SetData("u0", value); }
}

public int PlusUltraChainCount
{
    get { return GetInt("u1"); }
    set{ SetData("u1", value); }
}

public float PlusUltraChainBonus
{
    // Grows linearly with the chain count; for example, a count of 3 gives 1.0 + 0.2 × 3 = 1.6,
    // and a count of 0 gives 1.0.
    get {return 1.0f + 0.2f * PlusUltraChainCount;}
}


//======================================================================
// コンストラクタ
	
public SyncData_Room(Dictionary<string, object> obj)
{
	UpdateFromDictionary(obj);
}

public SyncData_Room()
{
    // Uses the setter, so a new room starts with 30 seconds stored as a keyed value.
    RemainingTime = 30.0f;
}

}
