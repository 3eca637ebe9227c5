using UnityEngine;

/// <summary>
/// Classが持つtransformの向きを常にカメラに向かせる。
/// </summary>
public class Billboard : MonoBehaviour
{

	// Update is called once per frame
	void Update ()
	{
		// Turns the forward (+Z) axis toward the main camera every frame. A camera tagged
		// MainCamera must exist.
		transform.LookAt( Camera.main.transform );
	}
}
