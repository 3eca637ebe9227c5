/*
 * Keeps one static stage camera instance and exposes its Camera, CinemachineBrain and Transform, a
 * screen-shake effect and an input-direction helper. Awake registers the first component as the
 * instance; most static members return null or do nothing until then.
 */
using Cinemachine;
using UnityEngine.EventSystems;
using UnityEngine;

public class StageCameraManager : MonoBehaviour {
	#region static
	private static StageCameraManager instance;

	public static Camera Camera{
		get {
			if (instance == null)return null;
			return instance.m_camera;
		}
	}

	public static CinemachineBrain CinemachineBrain {
		get {
			if(instance == null)return null;
			return instance.m_cinemacineBrain;
		}
	}

	public static Transform Transform {
		get{
			return instance.transform;
		}
	}

	public static void ShakeStart(float speed = 15f, float x = 0.008f, float y = 0.008f){
		if(instance == null)return;
		// The earthquake filter is added on first use and reused afterwards, so later shakes only
		// change its settings and re-enable it.
		if(instance.m_earthQuake == null){
			instance.m_earthQuake = instance.gameObject.AddComponent<CameraFilterPack_FX_EarthQuake>();
		}
		instance.m_earthQuake.Speed = speed;
		instance.m_earthQuake.X = x;
		instance.m_earthQuake.Y = y;
		instance.m_earthQuake.enabled = true;
	}
	public static void ShakeEnd(){
		if(instance == null)return;
		if(instance.m_earthQuake == null)return;
		instance.m_earthQuake.enabled = false;
	}
	public static void Shake(float time, float speed = 15f, float x = 0.008f, float y = 0.008f){
		if(instance == null)return;
		// The timed shake runs as a coroutine on the instance, enabling the filter, waiting the
		// given seconds and disabling it.
		instance.StartCoroutine(instance.IEShake(time, speed, x, y));
	}

	public static void AddPhysicsRaycaster(){
		if(instance == null)return;
		instance.gameObject.AddComponent<PhysicsRaycaster>();
	}
	/// <summary>
	/// Turns stick input into a world direction on the XZ plane using only the camera's local yaw;
	/// at yaw 90, axis (0,1) becomes (1,0,0).
	/// </summary>
	public static Vector3 GetAxisToVector(Vector2 axis){
		if (instance == null)return Vector3.zero;
		Matrix4x4 rotMtx = new Matrix4x4();
		rotMtx.SetTRS(Vector3.zero, Quaternion.Euler(0f, instance.transform.localEulerAngles.y, 0f), Vector3.one );
		return rotMtx.MultiplyVector(new Vector3(axis.x, 0, axis.y));
	}
	#endregion
	private Camera m_camera;
	private CinemachineBrain m_cinemacineBrain;


	private CameraFilterPack_FX_EarthQuake m_earthQuake;

	private void Awake () {
		if(instance != null){
			// A later duplicate removes only this component, not its GameObject, and the first
			// instance stays registered.
			Destroy(this);
			return;
		}
		instance = this;
		m_camera = gameObject.GetComponent<Camera>();
		m_cinemacineBrain = gameObject.GetComponent<CinemachineBrain>();
	}
	private System.Collections.IEnumerator IEShake(float time, float speed, float x, float y){
		ShakeStart(speed, x, y);
		yield return new WaitForSeconds(time);
		ShakeEnd();
	}
}
