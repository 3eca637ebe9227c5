using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CSCoroutineObject : MonoBehaviour, IDisposable
{
	private static GameObject _ParentObject;
	private const string CONTAINER_GO_NAME = "CSCoroutineContainer";
	

	public CSCoroutineObject()
	{
		DestroyAutomatically = true;
	}

	/// <summary>
	/// Finds or creates one shared container that survives scene loads; every instance is a
	/// component on it.
	/// </summary>
	private static GameObject ParentGameObject
	{
		get {
			if( _ParentObject == null ) {
				_ParentObject = GameObject.Find( CONTAINER_GO_NAME );
				if( _ParentObject == null ) {
					_ParentObject = new GameObject();
					_ParentObject.name = CONTAINER_GO_NAME;
					_ParentObject.transform.position = Vector3.zero;
					GameObject.DontDestroyOnLoad( _ParentObject );
				}
			}
			return _ParentObject;
		}
	}
	public static CSCoroutineObject Create()
	{
		// Each call adds a new component to the shared container, so several routines can run side
		// by side.
		return ParentGameObject.AddComponent<CSCoroutineObject>();
	}

	public static void ExecCoroutine( IEnumerator routine )
	{
		var c = CSCoroutineObject.Create();
		c.Exec( routine );
	}

	public static void StopAll()
	{
		// Disposes every instance on the container, including components on its children.
		foreach( var c in ParentGameObject.GetComponentsInChildren<CSCoroutineObject>() ) {
			c.Dispose();
		}
	}

	

	// プロパティ -----------------------------------------------------------

	public bool IsEnd{ get; set; }
	public bool DestroyAutomatically{ get; set; }	//!< コルーチン終了時に自動でDestroyするか



	// 初期化＆破棄 -----------------------------------------------------------

	public void Exec( IEnumerator main )
	{
		StartCoroutine( ExecProc( main ) );
	}
	public IEnumerator ExecProc( IEnumerator main )
	{
		if( IsEnd == true ) {
			yield break;
		}
		IsEnd = false;
		yield return StartCoroutine( main );
		IsEnd = true;

		// With DestroyAutomatically left true, the component removes itself once main finishes.
		if( DestroyAutomatically == true ) {
			Dispose();
		}
	}

	public void Stop()
	{
		StopAllCoroutines();
		IsEnd = false;
	}

	public void Awake()
	{
		name = "CSCoroutineObject";
	}

	public void Dispose()
	{
		Stop();
		Destroy( this );
	}
}
