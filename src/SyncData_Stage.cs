/*
 * Holds stage-wide wave state: command line, wave point and wave count are keyed entries in the
 * PhotonSyncData base. WaveNow and IsDuringWave are plain fields kept outside those entries.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SyncData_Stage : PhotonSyncData
{
	public int		WaveNow			= 0;
	public bool		IsDuringWave	= false;

	public SyncData_Stage( Dictionary<string, object> obj )
	{
		UpdateFromDictionary( obj );
	}

	public SyncData_Stage()
	{

	}

	public int CommandLine
	{
		set { SetData( "a1", (int)value ); }
		get { return GetInt( "a1" ); }
	}

	public int WavePoint
	{
		set { SetData( "a2", (int)value ); }
		get { return GetInt( "a2" ); }
	}

	public int WaveCount
	{
		set { SetData( "a3", (int)value ); }
		get { return GetInt( "a3" ); }
	}
}
