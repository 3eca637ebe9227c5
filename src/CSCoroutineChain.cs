using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BradeRel.Unity;
using System;

public class CSCoroutineChain : MonoBehaviour
{
	private readonly List<IEnumerator> m_routines = new List<IEnumerator>();


	public virtual void Awake()
	{

	}

	public virtual void OnDestroy()
	{

	}
	
	public void Reset()
	{
		m_routines.Clear();
	}

	public void Push( IEnumerator routine )
	{
		m_routines.Push( routine );
	}

	public void Pop()
	{
		if( m_routines.Count > 0 ) {
			m_routines.Pop();
		}
	}

	public IEnumerator Run(Action didEnd = null)
	{
		// Waits one frame before the first routine starts.
		yield return null;
		// Runs routines in push order, each after the previous one finishes.
		foreach( var routine in m_routines ) {
			yield return StartCoroutine( routine );
		}

		if( didEnd != null ) {
			didEnd();
		}
	}
}
